using System.Linq;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// Issue 10's jobs: buy or upgrade a town item, repair, complete a town and move on, the town's art.
	public class TownTests
	{
		// The collection (main menu's button) and the button of row item, column column.
		static void ClickCollectionItem(int item, int column)
		{
			GameObject.Find("UIManager/m_MainMenuScreen/m_CollectionsButton").GetComponent<Button>().onClick.Invoke();
			GameWorld.Require(() => UI.UIManager.instance.InventoryState(), 10);
			UI.UIManager.instance.inventoryPanel.GetInventoryItem(item, column).button.onClick.Invoke();
		}

		static User local { get { return GameManager.instance.localUser; } }

		static bool BuildDone()
		{
			return !Town.TownManager.instance.processing && CatPickup.pickups.Count == 0 && Town.TownItem.upgrading.Count == 0;
		}

		[Fact]
		public void BuyingAnItemSpendsItsPriceAndRaisesItsLevel()
		{
			GameWorld.NewPlayer();
			int price = Town.TownManager.instance.PriceForItem(1, 1);

			ClickCollectionItem(1, 0);
			GameWorld.Require(() => local.item1 == 1 && BuildDone(), 20);

			Assert.Equal(10000 - price, local.coins);
			Assert.Equal(local.coins, GameWorld.server.players[local.id].coins);
		}

		// Coins spent elsewhere: the server refuses the buy (405), the game shows its popup and takes
		// the player that the refusal carries.
		[Fact]
		public void ABuyRefusedForCoinsShowsItsPopup()
		{
			GameWorld.NewPlayer();
			GameWorld.server.players[local.id].coins = 0;

			ClickCollectionItem(1, 0);
			var title = UI.UIManager.instance.transform.Find("m_PopupController/m_PopupScreenType1/m_PopupTitle").GetComponent<Text>();
			GameWorld.Require(() => title.gameObject.activeInHierarchy, 10);

			Assert.Equal(Language.Get("POPUP_NOMONEY_ERROR_TITLE"), title.text);
			Assert.Equal(0, local.coins);
			Assert.Equal(0, local.item1);
		}

		[Fact]
		public void RepairingADamagedItemRestoresItsLevel()
		{
			// An attack while away damaged the first item.
			GameWorld.ReturningPlayer(u => { u.coins = 10000; u.item0 = -2; });
			int price = Town.TownManager.instance.PriceForItem(0, -2);

			ClickCollectionItem(0, 1);
			GameWorld.Require(() => local.item0 == 2 && BuildDone(), 20);

			Assert.Equal(10000 - price, local.coins);
		}

		// An item destroyed with the negative marker (-100) is rebuilt at the first tier's price: the
		// collection's badge counts it with the other affordable items.
		[Fact]
		public void ADestroyedItemCountsAsARebuildOnTheBadge()
		{
			GameWorld.ReturningPlayer(u => { u.coins = 1000000; u.item0 = -100; });

			var badge = GameWorld.Field<TMPro.TextMeshProUGUI>(GameWorld.Field<UI.MainMenuPanel>(UI.UIManager.instance, "m_MainMenuScreen"), "m_BadgeText");
			GameWorld.Require(() => badge.text == Town.Town.ItemsInTown.ToString(), 10);
		}

		[Fact]
		public void CompletingATownMovesToTheNextEraWithItsPrices()
		{
			// The town's last buy is left.
			GameWorld.ReturningPlayer(u => { u.coins = 1000000; u.item0 = u.item1 = u.item2 = u.item3 = 5; u.item4 = 4; });

			ClickCollectionItem(4, 4);
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.TownCompleted, 20);
			Object.FindObjectOfType<UI.TownCompletePanel>().OnTownCompleteClick();
			// The next era's town takes the reply's prices when the flight there ends.
			int price = GameServer.Server.PricesFor(2)[0].prices[0];
			GameWorld.Require(() => Town.TownManager.instance.PriceForItem(0, 1) == price, 30);

			Assert.Equal(2, local.level);
			Assert.Equal(2, GameWorld.server.players[local.id].level);
		}

		// The town's and the wheel's art of the player's level, by the paths ResourcesManager builds
		// (blank placeholders here), on the wheel and the town's platform.
		[Fact]
		public void TheTownsArtIsLoadedForItsLevel()
		{
			GameWorld.NewPlayer();
			var resources = GameManager.instance.ResourcesManager;

			Assert.Equal("w01_fatcat_frame", resources.WheelResources.WheelUIResources.FatCatFrameSprite.name);
			Texture platform = resources.GetTownPlatformTexure(1);
			Assert.Equal("town_platform", platform.name);
			Assert.Contains(platform, Object.FindObjectsOfType<Town.Town>().Select(t => t.transform.Find("platform").GetComponent<MeshRenderer>().material.mainTexture));
			// A later era's art, loaded as the move to a new era loads it (the tutorial's towns are of
			// eras 1 to 3).
			GameManager.instance.StartCoroutine(resources.LoadCurrentUserResources(4));
			GameWorld.Require(() => resources.IsTownResourcesLoaded(4), 5);
		}

		// A sprite turned to the camera that moves, as a label following a character, stays
		// parallel to the camera's view plane.
		[Fact]
		public void AMovingSpriteStaysTurnedToTheCamera()
		{
			GameWorld.OpenNewGame();
			var sprite = Object.FindObjectOfType<LookAtCamera>();
			sprite.transform.position += new Vector3(10f, 5f, 0f);
			UnityEngine.StandIn.Engine.Step(1f / 30f);

			Assert.InRange(Vector3.Angle(sprite.transform.forward, Camera.main.transform.rotation * Vector3.back), 0f, 0.1f);
		}
	}
}
