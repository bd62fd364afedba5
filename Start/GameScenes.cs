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
		};

		public static void Register()
		{
			Scenes.Register(0, splash, () => { Carry(); SetUpSplash(); });
			Scenes.Register(1, game, Carry);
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
