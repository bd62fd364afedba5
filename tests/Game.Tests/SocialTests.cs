using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Messages;
using UI;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// Issue 12's jobs: Facebook login and linking, disconnect, refresh after a pause, leaderboards,
	// visiting a town, inviting friends, news.
	public class SocialTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test and disposes it afterwards, so these hold the
		/// values from before that test.
		/// </summary>
		readonly string m_User = Environment.GetEnvironmentVariable("FB_STANDIN_USER");
		readonly string m_Friends = Environment.GetEnvironmentVariable("FB_STANDIN_FRIENDS");

		/// <summary>
		/// Writes back both captured values; a null one removes the variable. It also logs out of
		/// Facebook so the next test starts signed out.
		/// </summary>
		public void Dispose()
		{
			Environment.SetEnvironmentVariable("FB_STANDIN_USER", m_User);
			Environment.SetEnvironmentVariable("FB_STANDIN_FRIENDS", m_Friends);
			global::Facebook.Unity.FB.LogOut();
		}

		static PopupScreen Popup()
		{
			// The popup controller's first popup screen, taken from its private field; the retry
			// and disconnect tests read its title and confirm button.
			return GameWorld.Field<PopupScreen>(UIManager.instance.PopupController, "m_PopupScreenType1");
		}

		static User Stored()
		{
			// The server's record for the local player, keyed by the id the client logged in with;
			// tests edit it to change what the game receives next.
			return GameWorld.server.players[GameManager.instance.localUser.id];
		}

		[Fact]
		public void FacebookLoginLogsInWithTheSocialIdAndKeepsIt()
		{
			// The id SignIn returns is the social id expected after FacebookPlayer logs in.
			string fbId = GameWorld.SignIn();
			GameWorld.FacebookPlayer();

			Assert.Equal(fbId, GameManager.instance.localUser.socialId);
			Assert.True(Stored().isSocialUser);
			Assert.Equal(fbId, Utils.PreferenceManager.instance.data.socialId);
		}

		[Fact]
		public void CancelledFacebookLoginShowsTheRetryPopup()
		{
			Environment.SetEnvironmentVariable("FB_STANDIN_USER", "");
			GameWorld.OpenNewGame();
			// Counted before the attempt so the end of the test can show that the failed login
			// created no player.
			int players = GameWorld.server.players.Count;

			UIManager.instance.newGameScreen.ConnectToFBButtonPressed();
			GameWorld.Require(() => Popup().gameObject.activeInHierarchy && GameWorld.Field<Text>(Popup(), "m_PopupTitle").text == Language.Get("POPUP_FB_CONNECT_ERROR_TITLE"), 5);
			// While the error popup is up, the new-game screen is hidden.
			Assert.False(UIManager.instance.newGameScreen.gameObject.activeSelf);

			// Try again: the login choice runs anew and the new-game screen is back.
			GameWorld.Field<Button>(Popup(), "m_ConfirmButton").onClick.Invoke();
			GameWorld.Require(() => UIManager.instance.newGameScreen.gameObject.activeSelf, 5);
			Assert.Equal(players, GameWorld.server.players.Count);
		}

		[Fact]
		public void LinkingAPlayerToFacebookKeepsTheAccountAndSavesTheSocialId()
		{
			var user = GameWorld.NewPlayer();
			string fbId = GameWorld.SignIn();

			// This links the already logged-in guest, instead of starting from the login screen.
			GameManager.instance.ConnectToFB();
			GameWorld.Require(() => Utils.PreferenceManager.instance.data.socialId == fbId && GameWorld.LoggedIn(), 30);

			// The guest account's id stays the same everywhere; only the social id is added to it.
			Assert.Equal(user.id, GameManager.instance.localUser.id);
			Assert.Equal(fbId, GameWorld.server.players[user.id].socialId);
			Assert.Equal(user.id, Utils.PreferenceManager.instance.data.lastId);
		}

		[Fact]
		public void DisconnectingOffersToContinueAsTheLastName()
		{
			GameWorld.NewPlayer();
			string fbId = GameWorld.SignIn();
			GameManager.instance.ConnectToFB();
			GameWorld.Require(() => Utils.PreferenceManager.instance.data.socialId == fbId && GameWorld.LoggedIn(), 30);

			// Disconnect asks first; confirming its popup logs out and goes back to the new-game
			// screen.
			SettingsManager.instance.FacebookDisconnectClicked();
			GameWorld.Field<Button>(Popup(), "m_ConfirmButton").onClick.Invoke();
			GameWorld.Require(() => UIManager.instance.newGameScreen.gameObject.activeSelf, 5);

			Assert.False(Utils.FacebookHelper.IsLoggedIn);
			var label = GameWorld.Field<Text>(UIManager.instance.newGameScreen, "m_OldUserNameText");
			Assert.True(label.gameObject.activeSelf);
			// The label is the localized format filled with the lastName kept in the preferences.
			Assert.Equal(string.Format(Language.Get("NEW_GAME_CONTINUE_AS_TEXT"), Utils.PreferenceManager.instance.data.lastName), label.text);
		}

		[Fact]
		public void RegainingFocusAfterThirtyMinutesLogsInAgain()
		{
			GameWorld.NewPlayer();
			// The server's copy changed while the game was paused for 31 minutes.
			Stored().coins = 777777;
			// The same text form lastActivity carries, set 31 minutes back; at 12:00 UTC it reads
			// 11:29:00 GMT+0000 (UTC).
			string paused = DateTime.UtcNow.AddMinutes(-31).ToString("ddd MMM dd yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " GMT+0000 (UTC)";
			GameManager.instance.localUser.lastActivity = paused;

			Engine.SendFocus(true);
			// The value 777777 exists only on the server, so seeing it locally shows that a new
			// login ran.
			GameWorld.Require(() => GameManager.instance.localUser.coins == 777777, 10);

			// The HUD's coins follow the new login.
			var coins = GameWorld.Field<TMPro.TextMeshProUGUI>(GameWorld.Field<MainMenuPanel>(UIManager.instance, "m_MainMenuScreen"), "m_UserCoinsText");
			GameWorld.Require(() => coins.text == Utils.Formater.ToCurrency(777777), 10);

			// The new login replaces the stale timestamp.
			Assert.NotEqual(paused, GameManager.instance.localUser.lastActivity);
		}

		[Fact]
		public void LeaderboardListsThePlayerAmongTheRivalsByXp()
		{
			GameWorld.NewPlayer();
			// The player has bought more than anyone else (one xp per buy).
			int xp = GameWorld.server.players.Values.Max(p => p.xp) + 1;
			Stored().xp = xp;
			// The scene's first-rank badge; opened twice before the ranking arrives, the rows are set twice.
			typeof(LeaderboardManager).GetField("m_RankBadges", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(LeaderboardManager.instance, new[] { new GameObject("badge1") });

			// Opening twice checks that the rows are not doubled when the ranking arrives.
			LeaderboardManager.instance.Open();
			LeaderboardManager.instance.Open();
			GameWorld.Require(() => LeaderboardManager.instance.grid.GetComponentsInChildren<LeaderboardItem>().Length > 1, 10);
			Engine.RunFor(1);

			var rows = LeaderboardManager.instance.grid.GetComponentsInChildren<LeaderboardItem>();
			// The count is capped at c_MaxNumberOfItems; for example, 3 players and 10 generated
			// under a cap of 50 give 13 rows.
			Assert.Equal(Math.Min(LeaderboardManager.c_MaxNumberOfItems, GameWorld.server.players.Count + GameWorld.server.generated.Count), rows.Length);
			Assert.Equal("1", GameWorld.Field<TMPro.TextMeshProUGUI>(rows[0], "m_Rank").text);
			Assert.Equal(Utils.Formater.ToCurrency(xp), GameWorld.Field<TMPro.TextMeshProUGUI>(rows[0], "m_Points").text);
			Assert.Single(rows[0].transform.Cast<Transform>(), t => t.name == "badge1(Clone)");
			// The player's own row is the one that cannot be visited.
			Assert.False(rows[0].GetComponent<Button>().interactable);
			Assert.True(rows.Skip(1).All(r => r.GetComponent<Button>().interactable));
		}

		[Fact]
		public void FriendsBoardListsTheFacebookFriendsWhoPlayAndThePlayer()
		{
			// The first sign-in makes a Facebook player; its id then becomes the friend list of
			// the second sign-in, and that second player is the local one.
			string friendId = GameWorld.SignIn();
			string friend = GameWorld.FacebookPlayer().id;
			GameWorld.SignIn(friendId);
			GameWorld.FacebookPlayer();

			LeaderboardManager.instance.Open();
			GameWorld.Require(() => LeaderboardManager.instance.friendGrid.GetComponentsInChildren<LeaderboardItem>().Length > 0, 10);

			var rows = LeaderboardManager.instance.friendGrid.GetComponentsInChildren<LeaderboardItem>();
			// Two rows: the friend and the player. Only the friend's row can be clicked.
			Assert.Equal(2, rows.Length);
			Assert.Single(rows, r => r.GetComponent<Button>().interactable);
			Assert.Equal(3, LeaderboardManager.instance.friendGrid.GetComponentsInChildren<AttackInviteItem>().Length);
			Assert.NotEqual(friend, GameManager.instance.localUser.id);
		}

		[Fact]
		public void VisitingARivalFromTheLeaderboardShowsTheTownAndComesBack()
		{
			// A player past the tutorial (the owner's panel stays shut during it).
			GameWorld.ReturningPlayer(u => u.isTutorialFinished = true);
			LeaderboardManager.instance.Open();
			GameWorld.Require(() => LeaderboardManager.instance.grid.GetComponentsInChildren<LeaderboardItem>().Length > 1, 10);

			// The first clickable row is a rival, because the player's own row cannot be clicked.
			var row = LeaderboardManager.instance.grid.GetComponentsInChildren<LeaderboardItem>().First(r => r.GetComponent<Button>().interactable);
			string name = GameWorld.Field<Text>(row, "m_UserName").text;
			row.GetComponent<Button>().onClick.Invoke();
			GameWorld.Require(() => VisitManager.instance.@return.gameObject.activeSelf, 30);

			Assert.Equal(name, GameManager.instance.userToVisit.name);
			GameWorld.Require(() => GameWorld.Field<Text>(GameWorld.Field<TownInfo>(UIManager.instance, "m_TownInfoPanel"), "m_NameText").text == name, 5);
			Assert.Equal(UIManager.Screen.VisitTown, UIManager.instance.CurrentScreen);

			// Back: the world moves home and drops the visited town's tiles.
			var world = Town.TownManager.instance.WorldManager;
			// The tile count before going home; it must drop once the world stops moving.
			int tiles = world.WorldTiles.Count;
			VisitManager.instance.@return.onClick.Invoke();
			GameWorld.Require(() => world.WorldTiles.Count < tiles && !world.WorldIsMoving, 30);
			Assert.Equal(UIManager.Screen.Wheel, UIManager.instance.CurrentScreen);
			Assert.False(VisitManager.instance.@return.gameObject.activeSelf);
		}

		[Fact]
		public void InvitingFriendsSendsThemAndKeepsTodaysList()
		{
			GameWorld.SignIn("f1,f2,f3");
			GameWorld.FacebookPlayer();

			UIManager.instance.SetActiveInviteFriendsUI(true);
			var panel = GameWorld.Field<InvitePanel>(UIManager.instance, "m_InviteFriendsPanel");
			var grid = GameWorld.Field<GridLayoutGroup>(panel, "m_GridLayout");
			// Sorting the ids makes the comparison independent of the grid's order.
			Func<IEnumerable<string>> rows = () => grid.GetComponentsInChildren<InviteItem>().Select(r => r.FriendInviteId).OrderBy(id => id);
			Assert.Equal(new[] { "f1", "f2", "f3" }, rows());
			// f3 is left out of this batch.
			GameWorld.Field<Button>(grid.GetComponentsInChildren<InviteItem>().First(r => r.FriendInviteId == "f3"), "m_SelectButton").onClick.Invoke();
			GameWorld.Field<Button>(panel, "m_InviteButton").onClick.Invoke();
			// Two were invited, because f3 was unselected.
			GameWorld.Require(() => Utils.SocialDataManager.instance.NumberOfFriendsInvitedToday() == 2, 10);

			var invite = GameWorld.server.invites.Last();
			Assert.Equal(new[] { "f1", "f2" }, invite.targets.Select(t => t.socialId));
			// The invite does not go to all friends, since one was left out.
			Assert.False(invite.all);
			// Today's invited list is saved under the player's id followed by
			// "friendspreferences".
			Assert.True(PlayerPrefs.HasKey(GameManager.instance.localUser.id + "friendspreferences"));

			// Reopened, the panel lists the friend not yet invited once.
			GameWorld.Require(() => !panel.gameObject.activeSelf, 5);
			UIManager.instance.SetActiveInviteFriendsUI(true);
			// Only the friend left out of the batch is offered again.
			Assert.Equal(new[] { "f3" }, rows());
		}

		[Fact]
		public void NewsFromTheBattleLogOpenOnLoginAndLaterOnesShowTheBanner()
		{
			// A rival stole from the player while away (the server's own steal entry: type 0, result = coins).
			var user = GameWorld.ReturningPlayer(u => u.battleLog = new List<BattleLog> { new BattleLog { id = 9001, type = 0, result = 5000, userId = "rival", userName = "Robber", time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() } });
			// Taken now, so the entry inserted below lands in the server's copy.
			var stored = Stored();

			Assert.True(NewsManager.instance.IsOpened);
			var item = NewsManager.instance.grid.GetComponentsInChildren<NewItem>()[0];
			Assert.Equal("Robber", GameWorld.Field<Text>(item, "m_UserName").text);
			// The battle logger's saved ids record the entry as seen.
			Assert.Contains(9001, BattleLogger.instance.Load(user).ids);

			// A later entry arrives with another reply: only the unread one shows in the banner.
			stored.battleLog.Insert(0, new BattleLog { id = 9002, type = 2, userId = "rival", userName = "Raider", time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
			// The test relies on opening the leaderboard to bring in the new entry, then waits
			// until it is logged.
			LeaderboardManager.instance.Open();
			GameWorld.Require(() => BattleLogger.instance.Load(user).ids.Contains(9002), 10);
			// The banner uses the text for type 2 and names the new entry's user.
			Assert.Equal(string.Format(Language.Get("BANNER_TEXT_2"), "Raider"), GameWorld.Field<Text>(BannerManager.instance, "m_Text").text);
		}
	}
}
