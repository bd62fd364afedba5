using System;
using System.Linq;
using User = Messages.User;
using UnityEngine;
using UnityEngine.StandIn;
using VoxelBusters.NativePlugins;
using Utils;
using Xunit;

namespace Game.Tests
{
	// Issue 14's jobs: push and local notifications, game services, analytics, attribution and
	// campaigns.
	public class ServicesTests
	{
		// The player past the tutorial (set in the server's store), logged in again on the same data.
		static User PastTheTutorial(User user)
		{
			return GameWorld.ReturningPlayer(u => { u.tutorialStep = 8; u.isTutorialFinished = true; }, user);
		}

		[Fact]
		public void PushTokenIsSentWithTheDeviceAndAnErrorTurnsPushOff()
		{
			var user = GameWorld.NewPlayer();
			GameWorld.Require(() => GameWorld.server.devices.Any(d => d.user.id == user.id), 5);

			var device = GameWorld.server.devices.Last(d => d.user.id == user.id);
			Assert.Equal(NPBinding.NotificationService.remoteNotificationToken, device.token);
			Assert.Equal(Utils.NetUtil.GetDeviceId(), device.deviceId);
			Assert.Equal("android", device.type);

			NPBinding.NotificationService.remoteRegistrationError = "no network";
			UI.SettingsManager.instance.EnablePush(true);
			GameWorld.Require(() => PlayerPrefs.GetInt("Push") == 0, 2);
		}

		[Fact]
		public void LocalNotificationsAreScheduledReplacedAndTurnedOff()
		{
			var user = GameWorld.NewPlayer();
			// The day's last video was just watched: its cool-down has begun.
			PlayerPrefs.SetString("vrSysNow", DateTime.Now.ToBinary().ToString());
			PlayerPrefs.Save();
			PastTheTutorial(user);
			var kept = NPBinding.NotificationService.scheduledNotifications;
			Func<string, CrossPlatformNotification> find = key => kept.Single(n => n.AlertBody == Language.Get(key));
			// The come-back reminder at boot, the video cool-down, and energy full since it is below the cap.
			Assert.Equal(3, kept.Count);
			Assert.Equal(DateTime.Now.AddDays(1), find("NOTIFICATION_COME_BACK").FireDate, TimeSpan.FromMinutes(1));
			Assert.Equal(DateTime.Now.AddHours(14), find("VIDEO_REWARD_NOTIFICATION").FireDate, TimeSpan.FromMinutes(1));
			string energyId = find("NOTIFICATION_SPINS").GetNotificationID();

			// A refresh replaces the energy one; the cool-down one is not scheduled twice.
			Network.Client.instance.SuperRefresh();
			VideoRewardManager.instance.ReScheduleNotification();
			Assert.Equal(3, kept.Count);
			Assert.NotEqual(energyId, find("NOTIFICATION_SPINS").GetNotificationID());

			UI.SettingsManager.instance.EnableLocals(false);
			Network.Client.instance.SuperRefresh();
			Assert.Empty(kept);
		}

		[Fact]
		public void LoginSignsInToGameServicesAndTheServicesButtonSignsOut()
		{
			var user = GameWorld.NewPlayer();
			Assert.Equal(user.xp, NPBinding.GameServices.reportedScores["TopPlayers"]);
			Assert.NotNull(GameObject.Find("UIManager/m_MainMenuScreen/m_GameServicePanel/m_GoogleCenterOn"));

			UnityEngine.Object.FindObjectOfType<UI.GameServicesPanel>().GameServicesClicked();
			Assert.False(NPBinding.GameServices.LocalUser.IsAuthenticated);
			Assert.NotNull(GameObject.Find("UIManager/m_MainMenuScreen/m_GameServicePanel/m_GoogleCenterOff"));
			// Signed out by the player: the next login does not sign in again.
			Assert.Equal(1, PlayerPrefs.GetInt("gs_autoLog"));
		}

		// A steal from the richest reports TopRaider and TopCatJudge. (The buy's PetCollector wants
		// level 0 and the town's Pioneer level 1 after completion; players start at 1, so neither fires.)
		[Fact]
		public void AStealFromTheRichestReportsItsAchievements()
		{
			GameWorld.Raider();
			GameWorld.ResultAnimationEnded(GameWorld.SpinUntil(7));
			GameWorld.RichestStealButton(UnityEngine.Object.FindObjectOfType<UI.StealPanel>()).onClick.Invoke();

			var reported = NPBinding.GameServices.reportedProgress;
			GameWorld.Require(() => reported.ContainsKey("TopCatJudge"), 30);
			Assert.Equal(100, reported["TopRaider"]);
			Assert.Equal(100, reported["TopCatJudge"]);
		}

		[Fact]
		public void OnlyOnboardingEventsReachTheServerUntilTheTutorialEnds()
		{
			var user = GameWorld.NewPlayer();
			GameObject.Find("UIManager/m_MainMenuScreen/m_MyLandButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			Engine.RunFor(1);
			Assert.All(GameWorld.server.events.Where(e => e.user.id == user.id), e => Assert.StartsWith("OB_", e.type));

			PastTheTutorial(user);
			GameObject.Find("UIManager/m_MainMenuScreen/m_MyLandButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			GameWorld.Require(() => GameWorld.server.events.Any(e => e.user.id == user.id && e.type == "Town"), 5);
			var town = GameWorld.server.events.Last(e => e.user.id == user.id && e.type == "Town");
			Assert.Equal("Wheel", town.origin);
			Assert.Equal(new[] { "", "", "", "" }, town.parameters);
		}

		[Fact]
		public void CampaignLinkAndConversionDataAreSentAsCampaigns()
		{
			Environment.SetEnvironmentVariable("FB_STANDIN_USER", "1508014");
			Environment.SetEnvironmentVariable("FB_STANDIN_APPLINK", "https://fb.me/cats?campaign=spring&ad_set=cats&ad_names=banner&fb_source=feed");
			try
			{
				string id = GameWorld.FacebookPlayer().id;
				GameWorld.Require(() => GameWorld.server.campaigns.Count(c => c.user.id == id) == 2, 5);

				var sent = GameWorld.server.campaigns.Where(c => c.user.id == id).Select(c => string.Join(",", c.parameters));
				// The deep link's campaign, ad set, ad name and source; the organic install's conversion has none.
				Assert.Equal(new[] { "spring,cats,banner,feed", ",,," }, sent.OrderByDescending(p => p));
			}
			finally
			{
				Environment.SetEnvironmentVariable("FB_STANDIN_USER", null);
				Environment.SetEnvironmentVariable("FB_STANDIN_APPLINK", null);
				Facebook.Unity.FB.LogOut();
			}
		}
	}
}
