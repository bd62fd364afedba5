using System;
using System.IO;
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
				typeof(InApp.MobilePurchase).GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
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

		public static void Require(Func<bool> condition, float seconds)
		{
			if (!Engine.RunUntil(condition, seconds))
				throw new TimeoutException("the game did not get there in " + seconds + " s of game time");
		}
	}
}
