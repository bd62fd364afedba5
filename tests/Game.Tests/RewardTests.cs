using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Messages;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using NPBinding = VoxelBusters.NativePlugins.NPBinding;
using Xunit;

namespace Game.Tests
{
	// Issue 11's jobs: the daily reward, the video reward, rating the app, the in-app store.
	public class RewardTests
	{
		/// <summary>
		/// Path prefix of the generic popup, joined with m_ConfirmButton and m_PopupTitle in the
		/// store test.
		/// </summary>
		const string k_Popup = "UIManager/m_PopupController/m_PopupScreenType1/";
		const string k_Video = "UIManager/m_VideoRewardButton/";

		/// <summary>
		/// The client's current user; tests compare it with stored to show the client took the
		/// server's reply.
		/// </summary>
		static User local { get { return GameManager.instance.localUser; } }

		/// <summary>
		/// Looks the local id up in the server's players dictionary, so it throws if the local user
		/// is not a stored player.
		/// </summary>
		static User stored { get { return GameWorld.server.players[local.id]; } }

		/// <summary>
		/// Year, month and day digits in UTC as one integer, in the same form as lastDailyReward;
		/// the invariant culture keeps the digits independent of the machine's locale.
		/// </summary>
		static int today { get { return int.Parse(DateTime.UtcNow.ToString("yyyyMMdd", CultureInfo.InvariantCulture)); } }

		static void Click(string path)
		{
			// The object may only appear or turn interactable after an animation, so Find runs
			// again after the wait rather than being cached.
			GameWorld.Require(() => GameObject.Find(path) != null && GameObject.Find(path).GetComponent<Button>().interactable, 10);
			GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
		}

		static string Text(string path)
		{
			// GameObject.Find returns null for missing or inactive objects, so this throws unless
			// the path is active.
			return GameObject.Find(path).GetComponent<Text>().text;
		}

		// The daily reward from the wheel: the padlocks, today's key opens one (/rewards/daily), the
		// next key's notification; the fifth day's key fills the strong box, which opens (/rewards/special).
		[Fact]
		public void TodaysKeyOpensAPadlockAndTheFifthDayTheStrongBox()
		{
			// With four keys already counted, the key used today is the one that fills the strong
			// box.
			GameWorld.ReturningPlayer(u => u.specialRewardCount = 4);
			var daily = GameReferences.instance.dailyRewardManager;
			var padlocks = daily.GetComponentsInChildren<PadlockHover>();

			Click("UIManager/m_MainMenuScreen/m_LotteryButton");
			GameWorld.Require(() => CameraController.instance.currentState == "DailyReward", 10);
			GameWorld.Tap(daily.GetComponentInChildren<GeneralPadlockHover>());
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.DRP, 10);
			GameWorld.Tap(padlocks[0]);
			// Waiting on lastDailyReward shows the padlock's reward round trip finished before the
			// server copy is checked.
			GameWorld.Require(() => local.lastDailyReward == today, 10);

			Assert.Equal(today, stored.lastDailyReward);
			Assert.Equal(stored.coins, local.coins);
			GameWorld.Require(() => NPBinding.NotificationService.scheduledNotifications.Any(n => n.AlertBody == Language.Get("DAILY_REWARD_KEY_NOTIFICATION")), 5);

			GameWorld.Require(() => padlocks[0].transform.Find("m_Lock").gameObject.activeSelf, 10);
			Click("UIManager/m_DailyRewardScreen/m_BackButton");
			var safeBox = daily.GetComponentInChildren<SafeBoxHover>();
			// The first tap brings up the strong box screen (DRSBox); the second opens the box,
			// which resets specialRewardCount to 0.
			GameWorld.Tap(safeBox);
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.DRSBox, 10);
			GameWorld.Tap(safeBox);
			GameWorld.Require(() => local.specialRewardCount == 0, 10);

			Assert.Equal(0, stored.specialRewardCount);
			Assert.Equal(stored.coins, local.coins);
		}

		// Today's key used and no tickets: the padlock shakes and nothing is asked; buying keys
		// offers the keys pack.
		[Fact]
		public void WithoutAKeyThePadlockShakesAndBuyKeysOffersKeys()
		{
			// The daily key is already spent today, so a padlock tap has nothing to open.
			GameWorld.ReturningPlayer(u => u.lastDailyReward = today);
			var daily = GameReferences.instance.dailyRewardManager;
			var padlock = daily.GetComponentsInChildren<PadlockHover>()[1];
			int coins = stored.coins;

			Click("UIManager/m_MainMenuScreen/m_LotteryButton");
			GameWorld.Require(() => CameraController.instance.currentState == "DailyReward", 10);
			GameWorld.Tap(daily.GetComponentInChildren<GeneralPadlockHover>());
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.DRP, 10);
			GameWorld.Tap(padlock);

			Assert.True(padlock.GetComponent<ObjectShake>().shakeIt);
			// Lets any request run its course; unchanged stored coins show that none rewarded the
			// player.
			Engine.RunFor(3);
			Assert.Equal(coins, stored.coins);

			Click("UIManager/m_DailyRewardScreen/m_BuyMoreKeysButton");
			var title = GameObject.Find("UIManager/m_PurchasePopup/m_TitlePopup").GetComponent<TMPro.TextMeshProUGUI>();
			// The title is filled after the popup opens, so an empty text means it is not ready
			// yet.
			GameWorld.Require(() => title.text != "", 10);
			Assert.Equal(Language.Get("IAP_KEYS_POPUP_TITLE"), title.text);

			// Buy tapped again while the popup closes: the store is asked once (and declines).
			var output = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try
			{
				Click("UIManager/m_PurchasePopup/m_BuyButton");
				Click("UIManager/m_PurchasePopup/m_BuyButton");
				Engine.RunFor(2);
			}
			finally
			{
				Console.SetOut(output);
			}
			// Exactly one line ending in " declined" means the second Buy tap made no second
			// purchase request.
			Assert.Single(log.ToString().Split('\n'), line => line.EndsWith(" declined"));
		}

		// Low on energy after the tutorial: three videos a day give energy (/rewards/video); the
		// fourth is refused by the popup until the cool-down ends.
		[Fact]
		public void VideosGiveEnergyUpToTheDaysLimit()
		{
			GameWorld.ReturningPlayer(u => { u.isTutorialFinished = true; u.tutorialStep = 9; u.energy = 5; });
			GameWorld.Require(() => !CamPathController.running, 20);

			for (int view = 1; view <= Utils.Constants.VideoRewardAmountPerDay; view++)
			{
				Click(k_Video + "m_VideoRwardButton");
				Click(k_Video + "m_VideoRewardPopupPanel/m_GetVideoButton");
				// Each view adds one energy to the starting 5; after the second view, for example,
				// energy must be 7.
				GameWorld.Require(() => local.energy == 5 + view, 10);
			}

			Assert.Equal(local.energy, stored.energy);
			// vrSysNow holds the cool-down start as a DateTime.ToBinary value.
			Assert.True(PlayerPrefs.HasKey("vrSysNow"));
			Click(k_Video + "m_VideoRwardButton");
			Assert.Equal(Language.Get("VIDEO_REWARD_POPUP_NOSPINS_TEXT"), Text(k_Video + "m_VideoRewardPopupPanel/m_DescriptionText"));
			Assert.Equal(Language.Get("OK_BUTTON"), Text(k_Video + "m_VideoRewardPopupPanel/m_GetVideoButton/label"));

			// A cool-down that ends while the popup is open; a later one counts down again.
			var popup = GameObject.Find(k_Video + "m_VideoRewardPopupPanel");
			Click(k_Video + "m_VideoRewardPopupPanel/m_CloseButton");
			GameWorld.Require(() => !popup.activeSelf, 5);
			// Start is set to now + 1000 ms − cooldown, so start + cooldown lands 1000 ms from
			// now; the 1500 ms sleep passes that point in wall time.
			PlayerPrefs.SetString("vrSysNow", DateTime.Now.AddMilliseconds(1000 - Utils.Constants.VideoRewardCooldownMiliSeconds).ToBinary().ToString());
			Click(k_Video + "m_VideoRwardButton");
			System.Threading.Thread.Sleep(1500);
			GameWorld.Require(() => Text(k_Video + "m_VideoRewardPopupPanel/m_GetVideoButton/label") == Language.Get("VIDEO_REWARD_POPUP_BUTTON"), 5);
			string ended = popup.transform.Find("m_CooldownText").GetComponent<Text>().text;
			Click(k_Video + "m_VideoRewardPopupPanel/m_CloseButton");
			GameWorld.Require(() => !popup.activeSelf, 5);
			// A fresh start gives a full cool-down, so after two seconds its text must differ from
			// the ended one.
			PlayerPrefs.SetString("vrSysNow", DateTime.Now.ToBinary().ToString());
			Click(k_Video + "m_VideoRwardButton");
			Engine.RunFor(2);
			Assert.NotEqual(ended, Text(k_Video + "m_VideoRewardPopupPanel/m_CooldownText"));
		}

		// A completed town, with the server's rate prompt on: four stars reward the rating
		// (/rewards/rate), keep the prompt away and open the store page.
		[Fact]
		public void FourStarsAfterACompletedTownRewardTheRating()
		{
			// Four items are already at 5 and the fifth at 4, with enough coins, so buying the
			// remaining item completes the town.
			GameWorld.ReturningPlayer(u => { u.coins = 1000000; u.item0 = u.item1 = u.item2 = u.item3 = 5; u.item4 = 4; });
			Click("UIManager/m_MainMenuScreen/m_CollectionsButton");
			GameWorld.Require(() => UI.UIManager.instance.InventoryState(), 10);
			UI.UIManager.instance.inventoryPanel.GetInventoryItem(4, 4).button.onClick.Invoke();
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.TownCompleted, 20);
			UnityEngine.Object.FindObjectOfType<UI.TownCompletePanel>().OnTownCompleteClick();
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.RateMyApp, 30);
			int coins = local.coins;

			// The test treats the star3 button as four stars.
			Click("UIManager/m_RateAppPanel/m_StarsContainer/star3");
			Click("UIManager/m_RateAppPanel/m_OkButton");
			var output = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try
			{
				Click("UIManager/m_RateAppPanel/m_RateButton");
				// The NeveAskRate key (spelt as the game stores it) set to 1 keeps the prompt from
				// showing again.
				GameWorld.Require(() => PlayerPrefs.GetInt("NeveAskRate", 0) == 1, 10);
			}
			finally
			{
				Console.SetOut(output);
			}

			Assert.Equal(coins + Utils.Constants.RateAwardAmount, local.coins);
			Assert.Equal(stored.coins, local.coins);
			// The captured output must hold the OpenURL line for the store page.
			Assert.Contains("OpenURL: " + Utils.Constants.AppStoreGamesPage, log.ToString());
		}

		// "No" on the rate prompt: it is never shown again.
		[Fact]
		public void NoOnTheRatePromptIsNeverAskedAgain()
		{
			GameWorld.NewPlayer();
			var panel = UnityEngine.Object.FindObjectOfType<UI.RateAppPanel>();
			// Opens the prompt directly rather than through a completed town.
			UI.UIManager.instance.ShowRateAppPanel();
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.RateMyApp, 5);
			Click("UIManager/m_RateAppPanel/m_NoButton");
			GameWorld.Require(() => !panel.gameObject.activeSelf, 5);

			UI.UIManager.instance.ShowRateAppPanel();
			// Gives a second prompt time to open if the flag did not stop it.
			Engine.RunFor(2);

			Assert.Equal(1, PlayerPrefs.GetInt("NeveAskRate", 0));
			Assert.False(panel.gameObject.activeSelf);
		}

		// The store from the HUD's coins: the billing stand-in declines (the cancel popup); paid (set
		// here), the receipt goes to /payment/validate and the server's refusal shows the error popup.
		[Fact]
		public void TheStoreShowsTheStoresAnswerAndValidatesAPaidReceipt()
		{
			GameWorld.ReturningPlayer(u => { u.isTutorialFinished = true; u.tutorialStep = 9; });
			var title = UI.UIManager.instance.transform.Find("m_PopupController/m_PopupScreenType1/m_PopupTitle").GetComponent<Text>();
			Click("UIManager/m_HudScreen/m_UserCoinsButton");
			GameWorld.Require(() => GameObject.Find("StoreManager/m_CoinsGrid").transform.childCount > 0, 10);
			string buy = "StoreManager/m_CoinsGrid/m_StoreItemPrefab(Clone)/m_BuyButton";
			// Counts taken before buying show that the declined purchase sends no receipt and
			// changes no coins.
			int coins = stored.coins, validations = GameWorld.server.validations.Count;

			Click(buy);
			GameWorld.Require(() => title.text != "", 10);
			Assert.Equal(Language.Get("IAP_CANCEL_TITLE"), title.text);
			Assert.Equal(validations, GameWorld.server.validations.Count);

			Click(k_Popup + "m_ConfirmButton");
			// Unity's null check on Find: the popup title is gone once the popup closes.
			GameWorld.Require(() => !GameObject.Find(k_Popup + "m_PopupTitle"), 5);
			Billing.PayNextPurchase();
			Click(buy);
			GameWorld.Require(() => GameObject.Find(k_Popup + "m_PopupTitle"), 10);

			Assert.Equal(Language.Get("IAP_ERROR_TITLE"), title.text);
			Assert.Equal("android", GameWorld.server.validations.Last().origin);
			Assert.Contains("coins_1", GameWorld.server.validations.Last().payload);
			Assert.Equal(coins, stored.coins);
		}
	}
}
