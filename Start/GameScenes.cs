using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace Host
{
	/// <summary>
	/// The game's two scenes as the scene stand-in builds them: the root component types of each,
	/// in order, and the few scene values that a job cannot run without. The tests use these too.
	/// </summary>
	public static class GameScenes
	{
		/// <summary>Scene 0, the splash: Client first, then the other singletons, then SplashLoader.</summary>
		public static readonly Type[] splash =
		{
			typeof(Network.Client),
			typeof(Serialization.Serializer),
			typeof(Utils.PreferenceManager),
			typeof(Metrics.AnalyticsHelper),
			typeof(NotificationsManager),
			typeof(Utils.SocialDataManager),
			typeof(Utils.VideoRewardManager),
			typeof(GameServicesManager),
			typeof(GameReferences),
			typeof(GameManager),
			typeof(UI.UIManager),
			typeof(UI.EventManager),
			typeof(UI.DisableStack),
			typeof(UI.SettingsManager),
			typeof(UI.StoreManager),
			typeof(UI.NewsManager),
			typeof(UI.LeaderboardManager),
			typeof(CameraController),
			typeof(OnboardingManager),
			typeof(Town.TownManager),
			// Asks the world tiles to stop each frame while they move (nothing references it).
			typeof(WorldTiles.WorldCollider),
			typeof(Manager.EnergyManager),
			typeof(Manager.AttackManager),
			typeof(Manager.StealManager),
			typeof(FXManager),
			typeof(BannerManager),
			typeof(BattleLogger),
			typeof(ProfileManager),
			typeof(VisitManager),
			typeof(Swiper),
			typeof(Whitelist),
			typeof(Cheetah),
			// Internal to the game; its OnLoad looks for it before falling back to the prefab.
			typeof(Core.BaseBehaviour).Assembly.GetType("Core.SingletonObject"),
			// The attribution plug-in sends its conversion data to the object of this name.
			typeof(AppsFlyerTrackerCallbacks),
			typeof(AppFlyerStartUp),
			typeof(SplashLoader),
		};

		/// <summary>Scene 1, the game: Loader and the rest.</summary>
		public static readonly Type[] game =
		{
			typeof(Loader),
			typeof(EventSystem),
			typeof(RefreshGameManager),
			typeof(WorldResources.ResourcesManager),
			// The world's ambient scripts, which nothing references (the sky, clouds, sprites turned
			// to the camera, an animated texture), and the debug panels (CheatScreen, DebugInterface).
			typeof(DayNightCycleController),
			typeof(CloudSystem),
			typeof(LookAtCamera),
			typeof(TextureSwapAnimator),
			typeof(UI.CheatScreen),
			typeof(DebugInterface),
		};

		/// <summary>
		/// Components that the scenes' objects carry, which the game reads with GetComponent: (the
		/// game component, the field holding the object or null for its own object, what that
		/// object also carries).
		/// </summary>
		static readonly object[][] s_Carried =
		{
			new object[] { typeof(Metrics.AnalyticsHelper), null, typeof(GoogleAnalyticsV4) },
			new object[] { typeof(UI.ProgressBarController), null, typeof(UnityEngine.UI.Image) },
			new object[] { typeof(UI.UIManager), null, typeof(Animator) },
			new object[] { typeof(WorldTiles.WorldTilesManager), "m_TransitionPrefab", typeof(MeshRenderer) },
			// SpriteSwapAnimator.Start reads the Image it swaps sprites on.
			new object[] { typeof(SpriteSwapAnimator), null, typeof(UnityEngine.UI.Image) },
			// InvitePanel swaps the select-all button's sprite; LeaderboardItem's row is its own button.
			new object[] { typeof(UI.InvitePanel), "m_SelectAllButton", typeof(UnityEngine.UI.Image) },
			new object[] { typeof(UI.LeaderboardManager), "m_Prefab", typeof(UnityEngine.UI.Button) },
			// The daily reward's key, padlocks and strong box are tapped through their colliders
			// (Activate* enable them); the strong box shakes when it cannot open.
			new object[] { typeof(KeyHover), null, typeof(BoxCollider) },
			new object[] { typeof(GeneralPadlockHover), null, typeof(BoxCollider) },
			new object[] { typeof(SafeBoxHover), null, typeof(BoxCollider) },
			new object[] { typeof(SafeBoxHover), null, typeof(ObjectShake) },
			// The attack HUD's revenge and friends buttons show their selection on their Image.
			new object[] { typeof(UI.AttackPanel), "m_RevengeButton", typeof(UnityEngine.UI.Image) },
			new object[] { typeof(UI.AttackPanel), "m_FriendsButton", typeof(UnityEngine.UI.Image) },
			// The town info popup opens and closes through the Animator its Awake reads.
			new object[] { typeof(TownInfo), null, typeof(Animator) },
			// The main camera (Camera.main: FXManager, UIManager.GetCatPos, WorldTilesManager's stops)
			// on the object that CameraController moves along its paths.
			new object[] { typeof(CameraController), null, typeof(Camera) },
			// The energy label that UserInfoScreen.UpdateEnergy writes into (a Text or a TMP text).
			new object[] { typeof(UI.UserInfoScreen), "m_UserEnergyText", typeof(UnityEngine.UI.Text) },
			// The name popup opens and closes through the Animator its Awake reads; the animated
			// texture is on the renderer TextureSwapAnimator.Start reads.
			new object[] { typeof(NameScreen), null, typeof(Animator) },
			new object[] { typeof(TextureSwapAnimator), null, typeof(MeshRenderer) },
		};

		public static void Register()
		{
			Scenes.Register(0, splash, () => { Carry(); SetUpSplash(); SetUpTown(); SetUpCamera(); SetUpWheel(); SetUpSocial(); SetUpRewards(); SetUpCollection(); SetUpRaids(); SetUpProfile(); });
			Scenes.Register(1, game, () => { Carry(); SetUpAmbient(); });
		}

		static void SetUpSplash()
		{
			var splashLoader = UnityEngine.Object.FindObjectOfType<SplashLoader>();
			// The scene to load after the splash: the game scene.
			((Utils.SceneIndex)Get(splashLoader, "m_SceneToLoad")).value = 1;
			// The version file ships in Resources (versions.txt maps this version to Local).
			Set(splashLoader, "m_LoadFromResource", true);
			Set(splashLoader, "m_Resource", "versions");
		}

		static void SetUpTown()
		{
			// The town prefab that TownManager instantiates: a Town with its five items (item0..item4,
			// Town.c_ItemsInTown, each a TownItem drawn by the SpriteRenderer its Awake reads) and the
			// platform and rocks renderers that Town.ChangeTownPlatform textures.
			GameObject prefab = Scenes.Prefab("Town");
			NewTown(prefab);
			Set(UnityEngine.Object.FindObjectOfType<global::Town.TownManager>(), "m_TownPrefab", prefab);
			// Four ground-tile models (WorldTilesManager's stops count 4 + 2 tiles per world; CreateWorldTile textures them).
			var tiles = new GameObject[4];
			for (int i = 0; i < tiles.Length; i++)
			{
				tiles[i] = Scenes.Prefab("Tile" + i);
				tiles[i].AddComponent<MeshRenderer>();
			}
			Set(UnityEngine.Object.FindObjectOfType<WorldTiles.WorldTilesManager>(), "m_TilesPrefabs", tiles);
		}

		static global::Town.Town NewTown(GameObject owner)
		{
			var items = new global::Town.TownItem[global::Town.Town.c_ItemsInTown];
			for (int i = 0; i < items.Length; i++)
			{
				GameObject item = Child(owner, "item" + i);
				item.AddComponent<SpriteRenderer>();
				items[i] = item.AddComponent<global::Town.TownItem>();
			}
			var town = owner.AddComponent<global::Town.Town>();
			Set(town, "m_townItems", items);
			Set(town, "m_TownPlatformRenderer", Child(owner, "platform").AddComponent<MeshRenderer>());
			Set(town, "m_AdditionalRocksRenderer", Child(owner, "rocks").AddComponent<MeshRenderer>());
			// The shield that a failed attack raises on the target town (Town.ActivateShield fades its
			// renderer's colour along the gradients).
			GameObject shield = Child(owner, "m_Shield");
			shield.AddComponent<MeshRenderer>();
			Set(town, "m_Shield", shield);
			Set(town, "m_ShieldGradient", new Gradient());
			Set(town, "m_ShieldGradientTown", new Gradient());
			return town;
		}

		static void SetUpRaids()
		{
			// The attack marker on each raidable item of an attack town (TownItem.CreateAttackSprite):
			// a sprite prefab, and a sprite and offsets per item type (0-4).
			var markers = UnityEngine.Object.FindObjectOfType<global::Town.TownSpritesDictionary>();
			GameObject marker = Scenes.Prefab("AttackMarker");
			marker.AddComponent<SpriteRenderer>();
			Set(markers, "m_itemSpritePrefab", marker);
			Set(markers, "m_AttackSprites", Assets<Sprite>("attackMarker", global::Town.Town.c_ItemsInTown));
			Set(markers, "m_AttackSpritesPosX", new float[global::Town.Town.c_ItemsInTown]);
			Set(markers, "m_AttackSpritesPosY", new float[global::Town.Town.c_ItemsInTown]);
			Set(markers, "m_AttackSpritesPosZ", new float[global::Town.Town.c_ItemsInTown]);
			// The steal prefab: three towns (TownManager.CreateStealTowns reads them in children) with
			// the owner's avatar, name, loot, crown and effects, each sliding aside when another is
			// picked (StealPanel.DoSelectTarget).
			GameObject steal = Scenes.Prefab("StealTowns");
			for (int i = 0; i < 3; i++)
			{
				GameObject owner = Child(steal, "town" + i);
				global::Town.Town town = NewTown(owner);
				owner.AddComponent<MoveObjectLerping>();
				Set(town, "m_UserAvatar", Child(Child(owner, "avatarFrame"), "m_UserAvatar").AddComponent<SpriteRenderer>());
				Set(town, "m_Crown", Child(owner, "m_Crown").AddComponent<SpriteRenderer>());
				town.m_FXFatCat = Child(owner, "m_FXFatCat");
				town.m_Confetti = Child(owner, "m_Confetti");
				town.m_UserName = Child(owner, "m_UserName").AddComponent<TextMesh>();
				town.m_UserTreasure = Child(owner, "m_UserTreasure").AddComponent<TMPro.TextMeshPro>();
			}
			Set(UnityEngine.Object.FindObjectOfType<global::Town.TownManager>(), "m_StealTownPrefab", steal);
			// The popup is closed until one is shown (PopupController.hasOpenPopups reads its object;
			// with it open the attack HUD hides the raid markers).
			UnityEngine.Object.FindObjectOfType<UI.PopupScreen>().gameObject.SetActive(false);
		}

		static void SetUpCamera()
		{
			// The camera's paths, indexed by CameraController's PATH_ constants (0..LAST_VALID_PATH).
			var paths = UnityEngine.Object.FindObjectOfType<CamPathController>();
			var travellings = new CameraPathAnimator[CameraController.LAST_VALID_PATH + 1];
			for (int i = 0; i < travellings.Length; i++)
			{
				travellings[i] = Child(paths.gameObject, "path" + i).AddComponent<CameraPathAnimator>();
			}
			paths.travellings = travellings;
			// The diaphragm's frames: SpriteSwapAnimator loops over them (none would divide by zero).
			UnityEngine.Object.FindObjectOfType<SpriteSwapAnimator>().texturesToShow = new[] { Resources.Load<Sprite>("diaphragme") };
		}

		static void SetUpWheel()
		{
			var references = UnityEngine.Object.FindObjectOfType<GameReferences>();
			Wheel wheel = references.wheelManager;
			// The wheel asks the server for each result, and has 16 slots of 22.5 degrees (Wheel.OnSpinResult).
			Set(wheel, "m_UseServer", true);
			Set(wheel, "m_Slots", 16);
			// It turns about its z axis, slot 0 up; force and spin time bring it to full speed before
			// the stop search, whose threshold is one physics step's turn at that speed.
			Set(wheel, "m_SpinAxis", Vector3.forward);
			Set(wheel, "m_Forward", Vector3.up);
			Set(wheel, "m_SpinForce", 20f);
			Set(wheel, "m_SpinTime", 1f);
			// The settling eases (one picked at random per spin, not one per slot): half a turn in two
			// seconds; the stop search sets off that much early, so the wheel rests on the result's slot.
			Set(wheel, "m_Results", new[] { new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(2f, 180f)) });
			// The spin button (GameReferences.spinnerButton) carries the SpinnerButtonController of this wheel.
			var button = references.spinnerButton.gameObject.AddComponent<Spinner.SpinnerButtonController>();
			Set(button, "m_Animator", button.gameObject.AddComponent<Animator>());
			Set(button, "m_Wheel", wheel);
		}

		static void SetUpSocial()
		{
			// The news and banner icons, one per log type after the revenge types are folded in (0-3:
			// steal, try, damage, destroy; NewItem.Set, BannerManager.Show).
			var icons = new Sprite[4];
			for (int i = 0; i < icons.Length; i++)
			{
				icons[i] = Resources.Load<Sprite>("newsIcon" + i);
			}
			Set(UnityEngine.Object.FindObjectOfType<UI.NewsManager>(), "m_Icons", icons);
			Set(UnityEngine.Object.FindObjectOfType<BannerManager>(), "m_Icons", icons);
			// The leaderboard's two lists (LayoutGroup is abstract: the scene holds a concrete one).
			var leaderboard = UnityEngine.Object.FindObjectOfType<UI.LeaderboardManager>();
			Set(leaderboard, "m_Grid", Child(leaderboard.gameObject, "m_Grid").AddComponent<UnityEngine.UI.VerticalLayoutGroup>());
			Set(leaderboard, "m_FriendGrid", Child(leaderboard.gameObject, "m_FriendGrid").AddComponent<UnityEngine.UI.VerticalLayoutGroup>());
			// The popup's confirm button has its label as a child (PopupScreen.ShowPopup writes it).
			var popup = Get(Get(UnityEngine.Object.FindObjectOfType<UI.UIManager>(), "m_PopupController"), "m_PopupScreenType1");
			Child(((UnityEngine.UI.Button)Get(popup, "m_ConfirmButton")).gameObject, "label").AddComponent<UnityEngine.UI.Text>();
		}

		static void SetUpRewards()
		{
			// The daily reward's padlocks (DailyRewardManager.m_PadLocks; the count is not in the code:
			// three), each with its id, collider, shake, lock and gift box.
			var daily = UnityEngine.Object.FindObjectOfType<GameReferences>().dailyRewardManager;
			var padlocks = new PadlockHover[3];
			for (int i = 0; i < padlocks.Length; i++)
			{
				GameObject padlock = Child(daily.gameObject, "padlock" + i);
				padlock.AddComponent<BoxCollider>();
				padlock.AddComponent<ObjectShake>();
				padlocks[i] = padlock.AddComponent<PadlockHover>();
				padlocks[i].padlockId = i;
				Set(padlocks[i], "m_Lock", Child(padlock, "m_Lock"));
				Set(padlocks[i], "m_GiftBox", Child(padlock, "m_GiftBox"));
			}
			Set(daily, "m_PadLocks", padlocks);
			// The prize text that FXManager shows over the padlocks: a CoinsAchieved with its text.
			GameObject prizeText = Scenes.Prefab("DailyRewardTextFX");
			Set(prizeText.AddComponent<CoinsAchieved>(), "m_ResultText", Child(prizeText, "text").AddComponent<TMPro.TextMeshPro>());
			Set(UnityEngine.Object.FindObjectOfType<FXManager>(), "m_DailyRewardTextFXPrefab", prizeText);
			// The video popup's button carries its label (VideoRewardPanel.Init reads it in children).
			var video = UnityEngine.Object.FindObjectOfType<UI.VideoRewardPanel>();
			Child(((Component)Get(video, "m_GetVideoButton")).gameObject, "label").AddComponent<UnityEngine.UI.Text>();
			// The rate popup's five stars (RateAppPanel.m_StarsImages), in its stars container.
			var rate = UnityEngine.Object.FindObjectOfType<UI.RateAppPanel>();
			var stars = new UnityEngine.UI.Button[5];
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i] = Child((GameObject)Get(rate, "m_StarsContainer"), "star" + i).AddComponent<UnityEngine.UI.Button>();
			}
			Set(rate, "m_StarsImages", stars);
			// The store's tile images, one per shop product of each kind (PurchaseManager's
			// s_BestValueOffers: ten shop products).
			var store = UnityEngine.Object.FindObjectOfType<UI.StoreManager>();
			// Its two grids of tiles (the field's type, LayoutGroup, is abstract).
			Set(store, "m_CoinsGrid", Child(store.gameObject, "m_CoinsGrid").AddComponent<UnityEngine.UI.GridLayoutGroup>());
			Set(store, "m_SpinsGrid", Child(store.gameObject, "m_SpinsGrid").AddComponent<UnityEngine.UI.GridLayoutGroup>());
			Set(store, "m_coinsImages", Assets<Sprite>("coins", 5));
			Set(store, "m_spinsImages", Assets<Sprite>("spins", 5));
		}

		static void SetUpCollection()
		{
			// The collection's rows (InventoryPanel.m_Rows, which Reload walks by item type): one per
			// town item (Town.c_ItemsInTown), each with one InventoryItem per level (Town.LevelsPerItem)
			// and the button, price, icon and marks that InventoryItem shows.
			var panel = UnityEngine.Object.FindObjectOfType<UI.InventoryPanel>();
			Type rowType = typeof(UI.InventoryPanel).GetNestedType("Row", BindingFlags.NonPublic);
			var rows = (System.Collections.IList)Get(panel, "m_Rows");
			for (int r = 0; r < global::Town.Town.c_ItemsInTown; r++)
			{
				object row = Activator.CreateInstance(rowType, true);
				var items = new System.Collections.Generic.List<InventoryItem>();
				GameObject rowObject = Child(panel.gameObject, "row" + r);
				for (int e = 0; e < global::Town.Town.LevelsPerItem; e++)
				{
					GameObject slot = Child(rowObject, "item" + e);
					var item = slot.AddComponent<InventoryItem>();
					Set(item, "m_Button", Child(slot, "m_Button").AddComponent<UnityEngine.UI.Button>());
					Set(item, "m_Icon", Child(slot, "m_Icon").AddComponent<UnityEngine.UI.Image>());
					Set(item, "m_PriceM", Child(slot, "m_PriceM").AddComponent<TMPro.TextMeshProUGUI>());
					Set(item, "m_BuyM", Child(slot, "m_BuyM").AddComponent<TMPro.TextMeshProUGUI>());
					Set(item, "m_PriceSold", Child(slot, "m_PriceSold").AddComponent<UnityEngine.UI.Image>());
					Set(item, "m_Repair", Child(slot, "m_Repair").AddComponent<UnityEngine.UI.Image>());
					Set(item, "m_NormalFontMaterial", Resources.Load<Material>("m_NormalFontMaterial"));
					Set(item, "m_OutlineFontMaterial", Resources.Load<Material>("m_OutlineFontMaterial"));
					items.Add(item);
				}
				Set(row, "m_Items", items);
				rows.Add(row);
			}
			// The pick-up that FXManager.ThrowPickup throws after a buy is a prefab (not a live
			// pick-up in the scene) carrying the Rigidbody and BoxCollider that CatPickup reads.
			var fx = UnityEngine.Object.FindObjectOfType<FXManager>();
			UnityEngine.Object.DestroyImmediate(((Component)Get(fx, "m_CatPickup")).gameObject);
			GameObject pickup = Scenes.Prefab("CatPickup");
			pickup.AddComponent<Rigidbody>();
			pickup.AddComponent<BoxCollider>();
			Set(fx, "m_CatPickup", pickup.AddComponent<CatPickup>());
		}

		static void SetUpProfile()
		{
			// The avatars to pick from (GameManager.avatarList; the count is not in the code: six) and
			// the profile's three shield icons (ProfileManager.Open shows one per shield, up to three).
			UnityEngine.Object.FindObjectOfType<GameManager>().avatarList.avatars.AddRange(Assets<Sprite>("avatar", 6));
			var profile = UnityEngine.Object.FindObjectOfType<ProfileManager>();
			var shields = new UnityEngine.UI.Image[3];
			for (int i = 0; i < shields.Length; i++)
			{
				shields[i] = Child(profile.gameObject, "shield" + i).AddComponent<UnityEngine.UI.Image>();
			}
			Set(profile, "m_Shields", shields);
		}

		static void SetUpAmbient()
		{
			// The day cycle's length, hours per day and dawn offset as its Reset sets them when it is
			// added in the editor (a length of 0 would turn the cycle time into NaN).
			var sky = UnityEngine.Object.FindObjectOfType<DayNightCycleController>();
			sky.dayCycleLength = 405f;
			sky.hoursPerDay = 24f;
			sky.dawnTimeOffset = 3f;
			// The animated texture's frames (none would leave TextureSwapAnimator idle).
			UnityEngine.Object.FindObjectOfType<TextureSwapAnimator>().texturesToShow = Assets<Texture2D>("frame", 4);
		}

		static T[] Assets<T>(string name, int count) where T : UnityEngine.Object
		{
			var assets = new T[count];
			for (int i = 0; i < count; i++)
			{
				assets[i] = Resources.Load<T>(name + i);
			}
			return assets;
		}

		static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		static void Carry()
		{
			foreach (object[] entry in s_Carried)
			{
				foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType((Type)entry[0]))
				{
					object held = entry[1] == null ? found : Get(found, (string)entry[1]);
					GameObject owner = held is Component ? ((Component)held).gameObject : (GameObject)held;
					if (owner.GetComponent((Type)entry[2]) == null)
					{
						owner.AddComponent((Type)entry[2]);
					}
				}
			}
		}

		static FieldInfo Field(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (field != null)
				{
					return field;
				}
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		static object Get(object target, string name)
		{
			return Field(target, name).GetValue(target);
		}

		static void Set(object target, string name, object value)
		{
			Field(target, name).SetValue(target, value);
		}
	}
}
