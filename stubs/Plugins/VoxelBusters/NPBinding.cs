// Stand-in for the VoxelBusters native-plugins binding (VoxelBusters.NativePlugins): one hidden
// object, made on first use, carries the notification and game services stand-ins.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public class NPBinding : MonoBehaviour
	{
		static NPBinding s_Instance;

		NotificationService m_NotificationService;
		GameServices m_GameServices;

		public static NotificationService NotificationService { get { return Instance.m_NotificationService; } }

		public static GameServices GameServices { get { return Instance.m_GameServices; } }

		static NPBinding Instance
		{
			get
			{
				if (s_Instance == null)
				{
					GameObject go = new GameObject("NPBinding");
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<NPBinding>();
					s_Instance.m_NotificationService = go.AddComponent<NotificationService>();
					s_Instance.m_GameServices = go.AddComponent<GameServices>();
				}

				return s_Instance;
			}
		}
	}

	public class NPSettings : MonoBehaviour
	{
		static readonly GameServicesSettings s_GameServicesSettings = new GameServicesSettings();

		/// <summary>
		/// These settings are empty and fixed, whereas the real settings are read from what the
		/// project configured.
		/// </summary>
		public static GameServicesSettings GameServicesSettings { get { return s_GameServicesSettings; } }
	}
}
