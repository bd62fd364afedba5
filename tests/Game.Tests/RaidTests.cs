using System.Linq;
using Messages;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	// Issue 9's jobs: attack, revenge, steal, resume an interrupted raid.
	public class RaidTests
	{
		// The raid markers of the current attack town.
		static HoverChangeScale Marker()
		{
			var town = GameWorld.Field<Town.Town>(Town.TownManager.instance, "m_AttackTown");
			return town == null ? null : town.GetComponentsInChildren<HoverChangeScale>().FirstOrDefault(m => m.gameObject.activeInHierarchy);
		}

		// The stored player or generated rival with the given id.
		static User Stored(string id)
		{
			return GameWorld.server.generated.Values.Concat(GameWorld.server.players.Values).First(u => u.id == id);
		}

		// Opens a list of the attack HUD with its button and returns the target's attack button.
		static UnityEngine.UI.Button ListButton(string listButton, User target)
		{
			GameWorld.Field<UnityEngine.UI.Button>(Object.FindObjectOfType<UI.AttackPanel>(), listButton).onClick.Invoke();
			var row = Object.FindObjectsOfType<UI.AttackListItem>().First(r => r.gameObject.activeInHierarchy && GameWorld.Field<string>(r, "m_AttackerId") == target.id);
			return GameWorld.Field<UnityEngine.UI.Button>(row, "m_RedButton");
		}

		// Opens a list of the attack HUD with its button, attacks the target's row once its town is up,
		// and returns the result popup's text.
		static string AttackFromList(string listButton, User target)
		{
			var panel = Object.FindObjectOfType<UI.AttackPanel>();
			ListButton(listButton, target).onClick.Invoke();
			// The target's town is up when the attack HUD names it.
			GameWorld.Require(() => GameWorld.Field<UnityEngine.UI.Text>(panel, "m_OpponentUserName").text == target.Name(), 20);
			GameWorld.Tap(Marker());
			return AttackResult();
		}

		// The result HUD (the screen may already be the Facebook pop-up that the tutorial's end opens).
		static string AttackResult()
		{
			var panel = Object.FindObjectOfType<UI.AttackPanel>();
			GameWorld.Require(() => GameWorld.Field<Animator>(panel, "m_AttackResultAnimator").GetBool("ShowHud"), 30);
			return GameWorld.Field<UnityEngine.UI.Text>(panel, "m_AttackResultText").text;
		}

		[Fact]
		public void AttackHitsTheSpunTargetAndShowsTheCoinsWon()
		{
			var user = GameWorld.Raider();
			var spin = GameWorld.SpinUntil(6);
			GameWorld.ResultAnimationEnded(spin);
			GameWorld.Require(() => Marker() != null && CameraController.instance.currentState == "Attack", 20);
			// The attack HUD opens when the world stops at the attack town.
			GameWorld.Require(() => GameWorld.Field<Animator>(Object.FindObjectOfType<UI.AttackPanel>(), "m_AttackHudAnimator").GetBool("ShowHud"), 20);
			GameWorld.Tap(Marker());

			string text = AttackResult();
			var stored = GameWorld.server.players[user.id];
			Assert.Equal(0, GameManager.instance.localUser.state);
			Assert.Equal(stored.coins, GameManager.instance.localUser.coins);
			Assert.Contains(Utils.Formater.ToSignedCurrency(Utils.Constants.AttackSuccess), text);
			Assert.Equal(user.id, Stored(spin.targets[0].id).battleLog[0].userId);
		}

		// Another player, with a built town, attacked a new raider first (logged as the server's
		// attack rule logs it); the spin lands on someone else and its attack town is up.
		static User RevengeReady(out SpinPayload spin)
		{
			var server = GameWorld.server;
			var rival = server.players[GameWorld.NewPlayer().id];
			rival.item0 = rival.item1 = 3;
			var user = GameWorld.Raider();
			server.players[user.id].battleLog = new System.Collections.Generic.List<BattleLog>
			{
				new BattleLog { id = 900, userId = rival.id, userName = rival.Name(), target = user.id, type = 2, canRevenge = true },
			};
			spin = GameWorld.SpinUntil(6, t => t.id != rival.id);
			GameWorld.ResultAnimationEnded(spin);
			GameWorld.Require(() => Marker() != null && CameraController.instance.currentState == "Attack", 20);
			return rival;
		}

		[Fact]
		public void RevengeFromTheAttackHudHitsTheAttacker()
		{
			var rival = RevengeReady(out _);
			var user = GameManager.instance.localUser;

			Assert.Contains(rival.Name(), AttackFromList("m_RevengeButton", rival));
			Assert.Equal(user.id, rival.battleLog[0].userId);
			Assert.Contains(rival.battleLog[0].type, new[] { 4, 5, 6 });
			Assert.False(GameManager.instance.localUser.battleLog.First(l => l.id == 900).canRevenge);
		}

		[Fact]
		public void AttackingAFriendFromTheAttackHudHitsTheFriend()
		{
			string fbUser = System.Environment.GetEnvironmentVariable("FB_STANDIN_USER");
			string fbFriends = System.Environment.GetEnvironmentVariable("FB_STANDIN_FRIENDS");
			try
			{
				// The friend is another stored player, with a built town.
				string friendSocialId = GameWorld.SignIn();
				var friend = GameWorld.server.players[GameWorld.FacebookPlayer().id];
				friend.item0 = friend.item1 = 3;
				GameWorld.SignIn(friendSocialId);
				var user = GameWorld.Raider(GameWorld.FacebookPlayer());
				var spin = GameWorld.SpinUntil(6, t => t.id != friend.id);
				GameWorld.ResultAnimationEnded(spin);
				GameWorld.Require(() => Marker() != null && CameraController.instance.currentState == "Attack" && Manager.AttackManager.instance.FriendsInfo != null, 20);

				Assert.Contains(friend.Name(), AttackFromList("m_FriendsButton", friend));
				Assert.Equal(GameWorld.server.players[user.id].coins, GameManager.instance.localUser.coins);
				Assert.Equal(0, GameManager.instance.localUser.state);
				Assert.Equal(user.id, friend.battleLog[0].userId);
				Assert.Contains(friend.battleLog[0].type, new[] { 1, 2, 3 });
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("FB_STANDIN_USER", fbUser);
				System.Environment.SetEnvironmentVariable("FB_STANDIN_FRIENDS", fbFriends);
				global::Facebook.Unity.FB.LogOut();
			}
		}

		[Fact]
		public void StealFromTheRichestTakesItsLootAndShowsIt()
		{
			var user = GameWorld.Raider();
			var spin = GameWorld.SpinUntil(7);
			int before = GameManager.instance.localUser.coins;
			GameWorld.ResultAnimationEnded(spin);
			var panel = Object.FindObjectOfType<UI.StealPanel>();
			// The steal HUD is up when it names the richest target.
			GameWorld.Require(() => GameWorld.Field<UnityEngine.UI.Text>(panel, "m_LordName").text == spin.targets[0].Name(), 20);
			var button = GameWorld.RichestStealButton(panel);
			User fatCat = null;
			UI.UIManager.OnNewFatCatReceived += u => fatCat = u;
			button.onClick.Invoke();

			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.StealResult, 30);
			int stolen = GameManager.instance.localUser.coins - before;
			Assert.Equal(spin.targets[0].coins, stolen);
			Assert.Equal(GameWorld.server.players[user.id].coins, GameManager.instance.localUser.coins);
			Assert.Contains(Utils.Formater.ToSignedCurrency(stolen), GameWorld.Field<UnityEngine.UI.Text>(panel, "m_StealText").text);
			Assert.NotNull(fatCat);
		}

		// A failed visit of the picked revenge target leaves the spun opponent's attack as it was.
		[Fact]
		public void AFailedRevengeVisitKeepsTheSpunAttack()
		{
			SpinPayload spin;
			var rival = RevengeReady(out spin);
			var user = GameManager.instance.localUser;
			var revenge = GameWorld.Field<UnityEngine.UI.Button>(Object.FindObjectOfType<UI.AttackPanel>(), "m_RevengeButton");
			var rivalsButton = ListButton("m_RevengeButton", rival);

			GameWorld.server.maintenance = true;
			rivalsButton.onClick.Invoke();
			GameWorld.Require(() => revenge.interactable, 10);
			GameWorld.server.maintenance = false;
			GameWorld.Tap(Marker());

			AttackResult();
			var target = Stored(spin.targets[0].id);
			Assert.Equal(user.id, target.battleLog[0].userId);
			Assert.Contains(target.battleLog[0].type, new[] { 1, 2, 3 });
		}

		// A login whose stored state is an attack with no target left: input comes back.
		[Fact]
		public void AnAttackStateWithoutTargetsAtLoginGivesInputBack()
		{
			GameWorld.ReturningPlayer(u => { u.isTutorialFinished = true; u.state = 1; });
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.Attack, 10);

			GameWorld.Require(() => UnityEngine.EventSystems.EventSystem.current.enabled, 5);
		}

		// The attack town is built again for each attack: a destroyed item (-100) gets no marker, and
		// a raidable one keeps a single marker.
		[Fact]
		public void ARebuiltAttackTownMarksEachRaidableItemOnce()
		{
			GameWorld.Raider();
			var spin = GameWorld.SpinUntil(6);
			var target = Stored(spin.targets[0].id);
			target.item0 = -100;
			target.item1 = 3;
			// The game is closed before the spin's animation ends; the player comes back.
			GameWorld.Start(GameWorld.dataDir);
			GameWorld.Require(() => GameWorld.LoggedIn() && Marker() != null && CameraController.instance.currentState == "Attack", 30);
			var town = GameWorld.Field<Town.Town>(Town.TownManager.instance, "m_AttackTown");
			Assert.Empty(town.GetItem(0).GetComponentsInChildren<HoverChangeScale>());

			GameWorld.ResultAnimationEnded(GameWorld.SpinUntil(6, t => t.id != target.id && t.item1 > 0 && t.item1 != 100));
			GameWorld.Require(() => Manager.AttackManager.instance.CurrentOpponent.id != target.id && Marker() != null, 20);
			Assert.Single(town.GetItem(1).GetComponentsInChildren<HoverChangeScale>(true));
		}

		[Fact]
		public void InterruptedAttackResumesAtLogin()
		{
			var user = GameWorld.Raider();
			var spin = GameWorld.SpinUntil(6);
			// The game is closed before the spin's animation ends; the player comes back.
			GameWorld.Start(GameWorld.dataDir);
			GameWorld.Require(() => GameWorld.LoggedIn() && Marker() != null && CameraController.instance.currentState == "Attack", 30);

			Assert.Equal(1, GameManager.instance.localUser.state);
			Assert.Equal(spin.targets[0].id, Manager.AttackManager.instance.CurrentOpponent.id);
			Assert.Equal(UI.UIManager.Screen.Attack, UI.UIManager.instance.CurrentScreen);
		}
	}
}
