using System;
using System.IO;
using System.Reflection;
using Messages;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Game.Tests
{
	// The shared fixture: a fresh engine world with the start's scenes, a player data folder and the
	// game-server stand-in on 1508 in this process (started once for the run).
	public static class GameWorld
	{
		const BindingFlags c_Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static GameServer.Server s_Server;

		public static GameServer.Server server
		{
			get
			{
				if (s_Server == null)
				{
					s_Server = new GameServer.Server(1508);
					s_Server.Start();
				}
				return s_Server;
			}
		}

		// The data folder of the current world (GAME_DATA_DIR).
		public static string dataDir { get; private set; }

		// A fresh world on the given data folder (a new temporary one when null), scene 0 loaded.
		public static void Start(string dir = null)
		{
			server.maintenance = false;
			server.forceInvalidVersion = false;
			Engine.Reset();
			// The game's statics as a new process starts with them: a previous world may end mid-path,
			// and MobilePurchase keeps its store controller (the offers wait for its products).
			CamPathController.running = false;
			foreach (string name in new[] { "m_StoreController", "m_StoreExtensionProvider" })
			{
				typeof(InApp.MobilePurchase).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			}
			dataDir = dir ?? Directory.CreateTempSubdirectory("game-").FullName;
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
			Host.GameScenes.Register();
			SceneManager.LoadScene(0);
		}

		// A fresh world on a fresh data folder, run until the loader opens the new-game screen (it ends
		// its loading with no payload then).
		public static void OpenNewGame(string dir = null)
		{
			bool opened = false;
			Action<LoginPayload> onEnded = payload => opened |= payload == null;
			Loader.OnLoadingEnded += onEnded;
			try
			{
				Start(dir);
				Require(() => opened, 20);
			}
			finally
			{
				Loader.OnLoadingEnded -= onEnded;
			}
		}

		// Opens the new-game screen, presses its button and runs until the player is logged in with
		// the town and HUD set up.
		public static User NewPlayer(string dir = null)
		{
			OpenNewGame(dir);
			UI.UIManager.instance.newGameScreen.NewGameButtonPressed();
			Require(LoggedIn, 30);
			return GameManager.instance.localUser;
		}

		// A player who has played before (a new one, or the given one): the server holds what change
		// makes of them; logged in again.
		public static User ReturningPlayer(Action<User> change, User user = null)
		{
			change(server.players[(user ?? NewPlayer()).id]);
			Start(dataDir);
			Require(LoggedIn, 30);
			return GameManager.instance.localUser;
		}

		// A new Facebook account for the stand-in (FB_STANDIN_USER, its friends in FB_STANDIN_FRIENDS); returns its id.
		public static string SignIn(string friends = null)
		{
			string id = "fb" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Environment.SetEnvironmentVariable("FB_STANDIN_USER", id);
			Environment.SetEnvironmentVariable("FB_STANDIN_FRIENDS", friends);
			// The stand-in's session outlives a world, as a device's does: another account signs out first.
			global::Facebook.Unity.FB.LogOut();
			return id;
		}

		// A fresh world whose new-game screen's Facebook button logs the signed-in account in.
		public static User FacebookPlayer()
		{
			OpenNewGame();
			UI.UIManager.instance.newGameScreen.ConnectToFBButtonPressed();
			Require(LoggedIn, 30);
			return GameManager.instance.localUser;
		}

		// The login has ended: the user town is built and the loading screen gone.
		public static bool LoggedIn()
		{
			return GameManager.instance != null && !string.IsNullOrEmpty(GameManager.instance.localUser.id)
				&& UnityEngine.Object.FindObjectOfType<Town.Town>() != null
				&& !UI.UIManager.instance.loadingScreen.gameObject.activeSelf;
		}

		// A new player (or the given one) whose stored state has finished the tutorial (so spins reach
		// every slot), with the energy for them (as the server's energy cheat sets it).
		public static User Raider(User user = null)
		{
			user = user ?? NewPlayer();
			server.players[user.id].isTutorialFinished = true;
			server.players[user.id].energy = 500;
			return user;
		}

		// Spins through the client until the server answers the given result (on the given target);
		// its raid stays pending.
		public static SpinPayload SpinUntil(int result, Func<User, bool> target = null)
		{
			SpinPayload spin = null;
			while (spin == null || spin.result != result || (target != null && !target(spin.targets[0])))
			{
				// Another raid is left undone: the stored state goes back to none, as a raid's end sets it.
				server.players[GameManager.instance.localUser.id].state = 0;
				bool done = false;
				GameManager.instance.StartCoroutine(Network.Client.instance.Spin(GameManager.instance.localUser.id, (q, r) => { spin = r; done = true; }, "test"));
				Require(() => done, 10);
				Xunit.Assert.NotNull(spin);
			}
			return spin;
		}

		// What the game does when the spin's result animation has ended.
		public static void ResultAnimationEnded(SpinPayload spin)
		{
			typeof(GameManager).GetMethod("OnSpinResultAnimationEnded", c_Any).Invoke(GameManager.instance, new object[] { spin });
		}

		// The steal HUD's button whose town holds target 0, the richest, once its buttons are up (when
		// the world stops at the steal towns).
		public static UnityEngine.UI.Button RichestStealButton(UI.StealPanel panel)
		{
			Require(() => Field<Animator>(panel, "m_StealHudAnimator").GetBool("ShowHud"), 20);
			return Field<UnityEngine.UI.Button>(panel, "m_Target" + (Array.IndexOf(UI.StealPanel.places, 0) + 1));
		}

		// A finger down on the object (what a touch sends to a tappable town object).
		public static void Tap(Component target)
		{
			target.SendMessage("OnFingerDown", new FingerDownEvent(), SendMessageOptions.DontRequireReceiver);
		}

		// A field of the object or of one of its base classes, public or not.
		public static T Field<T>(object target, string name)
		{
			for (Type type = target.GetType(); ; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, c_Any);
				if (field != null)
					return (T)field.GetValue(target);
			}
		}

		public static void Require(Func<bool> condition, float seconds)
		{
			if (!Engine.RunUntil(condition, seconds))
				throw new TimeoutException("the game did not get there in " + seconds + " s of game time");
		}
	}
}
