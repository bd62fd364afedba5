using System;
using System.IO;
using System.Reflection;
using Messages;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// Issue 13's jobs: settings, support mail, name and avatar, onboarding, navigation and quitting,
	// debug tools.
	public class PlayerTests
	{
		/// <summary>
		/// Presses the spinner button and waits until the tutorial step changes (or the tutorial is
		/// finished) and the wheel has stopped, so the next press never lands on a spinning wheel.
		/// </summary>
		static void Spin()
		{
			var pointer = new PointerEventData(EventSystem.current);
			GameObject button = GameReferences.instance.spinnerButton.gameObject;
			// Records the step before pressing, because the step changes only once the server's
			// answer has arrived.
			int step = GameManager.instance.localUser.tutorialStep;
			// A pointer down followed by a pointer up makes a full press of the button.
			ExecuteEvents.Execute(button, pointer, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(button, pointer, ExecuteEvents.pointerUpHandler);
			GameWorld.Require(() => GameManager.instance.localUser.tutorialStep != step || GameManager.instance.localUser.isTutorialFinished, 20);
			GameWorld.Require(() => !GameReferences.instance.wheelManager.spinning, 20);
		}

		[Fact]
		public void SettingsTogglesSetTheVolumesAndPreferences()
		{
			GameWorld.NewPlayer();
			var settings = UI.SettingsManager.instance;
			settings.Open();
			Assert.Equal("v " + Config.CurrentBundleVersion.platformVersion, GameWorld.Field<Text>(settings, "m_VersionText").text);

			settings.EnableMusic(false);
			settings.EnableSFX(false);
			settings.EnablePush(false);
			settings.EnableLocals(false);
			// Opened again so the checks below see the panel as it is shown after the changes.
			settings.Open();

			Assert.Equal(0f, AudioController.categoryVolumes["Music"]);
			Assert.Equal(0f, AudioController.categoryVolumes["SFX"]);
			Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { PlayerPrefs.GetInt("Music"), PlayerPrefs.GetInt("SFX"), PlayerPrefs.GetInt("Push"), PlayerPrefs.GetInt("Locals") });
			Assert.False(GameWorld.Field<Toggle>(settings, "musicToggle").isOn);
			Assert.False(GameWorld.Field<Toggle>(settings, "localsToggle").isOn);
			// With push and local notifications turned off, nothing stays scheduled and no remote
			// token is kept.
			Assert.Empty(VoxelBusters.NativePlugins.NPBinding.NotificationService.scheduledNotifications);
			Assert.Null(VoxelBusters.NativePlugins.NPBinding.NotificationService.remoteNotificationToken);
		}

		[Fact]
		public void SupportMailCarriesThePlayersDataAndDump()
		{
			User user = GameWorld.NewPlayer();
			var output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try
			{
				UI.SettingsManager.instance.GoSupport();
			}
			finally
			{
				// The console is restored in finally, so a throw cannot leave later tests writing
				// into this buffer.
				Console.SetOut(console);
			}

			string url = output.ToString().Trim();
			Assert.StartsWith("OpenURL: mailto:" + Language.Get("SETTINGS_FACEBOOK_SUPPORT_EMAIL") + "?subject=", url);
			// The 6 skips the length of "&body=".
			string body = Uri.UnescapeDataString(url.Substring(url.IndexOf("&body=") + 6));
			Assert.Contains("User ID: " + user.id + "\n", body);
			// The dump follows the ">>>\n" marker and is a base64 User message; its token must
			// match the player's.
			string dump = body.Split(">>>\n")[1].Trim();
			using (var stream = new MemoryStream(Convert.FromBase64String(dump)))
			{
				var sent = (User)Serialization.Serializer.instance.typeModel.Deserialize(stream, null, typeof(User));
				Assert.Equal(user.token, sent.token);
			}
		}

		[Fact]
		public void NameScreenRefusesABadNameAndSendsAGoodOneWithTheAvatar()
		{
			User user = GameWorld.NewPlayer();
			var names = UnityEngine.Object.FindObjectOfType<NameScreen>();
			names.Open();
			// Lets one second of game time pass so the screen has opened before it is used.
			Engine.RunFor(1);

			// A name with a leading space leaves submit disabled.
			names.Validate(" Ada");
			Assert.False(names.submit.interactable);
			// The field holds the name that is submitted, and Validate is given the same text.
			GameWorld.Field<InputField>(names, "m_NameField").text = "Ada";
			names.Validate("Ada");
			Assert.True(names.submit.interactable);
			names.Submit();

			GameWorld.Require(() => GameManager.instance.localUser.name == "Ada", 10);
			User stored = GameWorld.server.players[user.id];
			Assert.Equal("Ada", stored.name);
			// The avatar the screen sends is a 1-based index into the avatar list.
			Assert.InRange(stored.avatar, 1, GameManager.instance.avatarList.avatars.Count);
		}

		// A new player's tutorial as the player plays it: three spins, to the town, the collection
		// and its first item, the name popup (skipped), back to the wheel and two spins.
		static void PlayTutorial()
		{
			GameWorld.NewPlayer();
			Spin();
			Spin();
			Spin();
			// Swiping left moves the camera to the town, the tutorial's next stop.
			Swiper.instance.SendMessage("DoSwipe", MoveDirection.Left);
			GameWorld.Require(() => CameraController.instance.currentState == "Island", 10);
			UI.UIManager.instance.ToggleInventory(true);
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.Collection, 10);
			UI.UIManager.instance.inventoryPanel.GetInventoryItem(2, 0).button.onClick.Invoke();
			var names = UnityEngine.Object.FindObjectOfType<NameScreen>();
			GameWorld.Require(() => names.GetComponent<Animator>().GetBool("Open"), 30);
			names.Skip();
			// Skipping the name popup must bring the tutorial to step 7 before the swipe back to
			// the wheel.
			GameWorld.Require(() => GameManager.instance.localUser.tutorialStep == 7, 10);
			Swiper.instance.SendMessage("DoSwipe", MoveDirection.Right);
			GameWorld.Require(() => CameraController.instance.currentState == "Wheel", 10);
			Spin();
			Spin();
		}

		[Fact]
		public void TutorialRunsToItsEndAsTheServerAdvancesIt()
		{
			PlayTutorial();

			Assert.True(GameManager.instance.localUser.isTutorialFinished);
			// Once the tutorial ends, the raycast filter is off and accepts any point.
			Assert.False(Whitelist.instance.use);
			Assert.True(Whitelist.instance.IsRaycastLocationValid(Vector2.zero, null));
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.FBPerks, 10);
		}

		// The tutorial's first step lets the UI take a touch on the spin button only (the canvas
		// filter that the UI raycaster asks).
		[Fact]
		public void TutorialsFirstStepTakesTouchesOnlyOnTheSpinButton()
		{
			GameWorld.NewPlayer();
			Vector2 spin = GameReferences.instance.spinnerButton.position;

			Assert.True(Whitelist.instance.use);
			Assert.True(Whitelist.instance.IsRaycastLocationValid(spin, null));
			// A point 300 units to the right of the button is refused.
			Assert.False(Whitelist.instance.IsRaycastLocationValid(spin + new Vector2(300f, 0f), null));
		}

		[Fact]
		public void NavigationMovesTheCameraAndTheBackKeyQuits()
		{
			PlayTutorial();
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.FBPerks, 10);
			// The first back key closes the Facebook perks screen.
			Keys.Release(KeyCode.Escape);
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen != UI.UIManager.Screen.FBPerks, 2);
			var menu = GameWorld.Field<UI.MainMenuPanel>(UI.UIManager.instance, "m_MainMenuScreen");

			GameWorld.Field<Button>(menu, "m_MyLandButton").onClick.Invoke();
			GameWorld.Require(() => CameraController.instance.currentState == "Island", 10);
			GameWorld.Field<Button>(menu, "m_LotteryButton").onClick.Invoke();
			GameWorld.Require(() => CameraController.instance.currentState == "DailyReward", 10);
			GameWorld.Field<Button>(menu, "m_PlayButton").onClick.Invoke();
			GameWorld.Require(() => CameraController.instance.currentState == "Wheel", 10);
			// Hidden and shown again on the way, the menu's coins label is still fed once.
			var coins = (Delegate)typeof(UI.UIManager).GetField("OnUserCoinsChanged", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			Assert.Single(coins.GetInvocationList(), d => d.Target == (object)menu && d.Method.Name == "UpdateUserCoins");
			Keys.Release(KeyCode.Escape);
			// The second back key opens a confirmation popup, and its confirm button asks the
			// engine to quit.
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.PopUp, 2);
			GameWorld.Field<Button>(UnityEngine.Object.FindObjectOfType<UI.PopupScreen>(), "m_ConfirmButton").onClick.Invoke();

			GameWorld.Require(() => Engine.quitRequested, 2);
		}

		[Fact]
		public void CheatScreenSetsThePlayersCoinsOnTheServer()
		{
			User user = GameWorld.NewPlayer();
			var cheats = UnityEngine.Object.FindObjectOfType<UI.CheatScreen>();
			// The amount typed into the field is what the server must end up storing.
			GameWorld.Field<InputField>(cheats, "m_CoinsTextfield").text = "123456";
			cheats.CheatCoinsButtonPressed();

			GameWorld.Require(() => GameWorld.server.players[user.id].coins == 123456, 10);
		}
	}
}
