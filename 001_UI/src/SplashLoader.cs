/*
 * Runs the boot sequence: it sends a start metric, clears notifications and schedules a come-back
 * reminder, then either loads the configured scene at once or reads a version file to choose a
 * server. The version file comes from Resources or a web request. The first line whose first comma
 * field equals the current bundle version gives a Server.Target, which is passed to
 * Client.ChangeServer. While this component is enabled, Client.OnServerChanged is handled by
 * sending loading metrics and then loading the scene additively. Each step reports its progress
 * text to the UIManager loading screen.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using UnityEngine.SceneManagement;

using Core;
using Metrics;
using Network;
using Utils;
using UI;

public class SplashLoader : BaseBehaviour
{
	/// <summary>
	/// Build index of the scene that LoadNextScene loads additively.
	/// </summary>
	[SerializeField] private SceneIndex m_SceneToLoad = null;

	[Tooltip ("Don't take into account version file check. Will use server specified in Singletons prefab")]
	[SerializeField] private bool m_BypassVersionCheck = false;

	[Tooltip ("Load version file from resources instead of WWW (URI)")]
	[SerializeField] private bool m_LoadFromResource = false;

	[Tooltip ("Version file URI")]
	[SerializeField] private string m_Uri;

	[Tooltip ("Path to the version file (available to Resources.Load)")]
	[SerializeField] private string m_Resource;

	[Tooltip ("Use the Facebook App ID selected on the FacebookSettings")]
	[SerializeField] private bool m_UseFacebookSetting = false;

	protected override void Start ()
	{
		base.Start ();

		SendFBPreLoadMetric();

		Singleton<UIManager>.instance.loadingScreen.UpdateProgress ("Initailizing game");

		Singleton<NotificationsManager>.instance.RegisterForNotifications();

		Singleton<NotificationsManager>.instance.Clear ();

		// 60 × 60 × 24 = 86400, so the reminder is scheduled one day ahead.
		int secondsInDay = 60 * 60 * 24;

		Singleton<NotificationsManager>.instance.Schedule(secondsInDay, Language.Get("NOTIFICATION_COME_BACK"), "icon.png", "sound.wav");

		// With the bypass on, GetVersionFile is skipped, so this class never calls ChangeServer
		// and the scene load starts straight away.
		if(m_BypassVersionCheck)
		{
			StartCoroutine (LoadNextScene ());
		}
		else 
		{
			StartCoroutine (GetVersionFile ());
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
		// The handler is attached only while the component is enabled, matching the removal in
		// OnDisable.
		if(Singleton<Client>.instance)
		{
			Singleton<Client>.instance.OnServerChanged += HandleOnServerChanged;
		}
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();
		if(Singleton<Client>.instance)
		{
			Singleton<Client>.instance.OnServerChanged -= HandleOnServerChanged;
		}
	}

	/// <summary>
	/// On the version-file path, the scene load starts from this handler and not from Start.
	/// </summary>
	private void HandleOnServerChanged()
	{
		GetGAId();

		Singleton<UIManager>.instance.loadingScreen.UpdateProgress ("Preparing scene");
		StartCoroutine (LoadNextScene ());

	}

	IEnumerator GetVersionFile()
	{
		string contents = null;
		if(m_LoadFromResource)
		{
			TextAsset asset = Resources.Load (m_Resource) as TextAsset;
			contents = asset.text;
		}
		else
		{
			WWW www = new WWW (m_Uri);
			yield return www;

			// On a download error the coroutine only logs and stops, so ChangeServer is not
			// called.
			if(!string.IsNullOrEmpty (www.error)) 
			{
				Debug.LogError (www.error);
				yield break;
			}

			contents = www.text;
		}

		// Errors from parsing, such as an unknown server label in Enum.Parse, are logged here and
		// do not leave the coroutine; the server then stays unchanged.
		try
		{
			Singleton<Client>.instance.ChangeServer(LoadServerFromVersionsData(Config.CurrentBundleVersion.version, contents));
			Singleton<UIManager>.instance.loadingScreen.UpdateProgress ("Server updated");

		}
		catch(System.Exception e) 
		{
			Debug.LogException (e);
		}
	}

	/// <summary>
	/// Example: with version "1.3" and a line "1.3 , X", the label "X" is handed to Enum.Parse; any
	/// earlier line for another version is skipped.
	/// </summary>
	private Server.Target LoadServerFromVersionsData(string version, string contents)
	{
		Singleton<UIManager>.instance.loadingScreen.UpdateProgress ("Detecting version");

		string[] lines = contents.Split('\n');
		// Local is returned when no line's version matches.
		Server.Target server = Server.Target.Local;

		for(int i = 0; i < lines.Length; i++)
		{
			string[] split = lines[i].Split (',');
			// Lines with no comma, such as a blank trailing line, are skipped.
			if(split.Length > 1)
			{
				string versionLabel = split[0].Trim ();

				// Exact, case-sensitive match after trimming; Trim also drops a trailing '\r' from
				// CRLF files.
				if(versionLabel != version) continue;
				
				string serverLabel = split[1].Trim ();
				// Enum.Parse is case-sensitive and throws on a label that is not a Target name.
				server = (Server.Target)System.Enum.Parse (typeof(Network.Server.Target), serverLabel);
				break;
			}
		}

		Singleton<UIManager>.instance.loadingScreen.UpdateProgress ("Version detected");

		// The Facebook app ID is set for the chosen server, including the Local fallback.
		FacebookHelper.SetAppId(server, m_UseFacebookSetting);
		return server;
	}

	IEnumerator LoadNextScene()
	{
        // Additive mode keeps this scene, with its loading screen, loaded alongside the new one.
        AsyncOperation async = SceneManager.LoadSceneAsync (m_SceneToLoad.value, LoadSceneMode.Additive);
		while (!async.isDone) {
			// Yielding a bool waits one frame, so the progress text is refreshed every frame until
			// the load finishes.
			yield return async.isDone;
            Singleton<UIManager>.instance.loadingScreen.UpdateProgress ("Loading scene");
		}
        Singleton<UIManager>.instance.loadingScreen.UpdateProgress ("Scene loaded");
	}

	/// <summary>
	/// On WebGL, the page's SyncClientId function is called in place of sending the loading metric
	/// here.
	/// </summary>
	void GetGAId(){
		if (Application.platform == RuntimePlatform.WebGLPlayer) 
		{
			Application.ExternalCall( "SyncClientId", new object[] {} );
		} 
		else
		{
			SendLoadingMetric();
		}
	}

	void SendLoadingMetric()
	{
		if (Application.platform == RuntimePlatform.WebGLPlayer && !Application.isEditor) 
		{
			Application.ExternalCall( "SyncTimes", new object[] {} );
		}
		else
		{
			// Sends the stored preference data and the seconds since startup, as a string.
			Singleton<Client>.instance.LoadingEvent( Singleton<GameManager>.instance.LoadPreferenceData(), Time.realtimeSinceStartup.ToString() );

			Singleton<AnalyticsHelper>.instance.Log("Google Analytics","second_load", string.Empty, 0, null, AnalyticsHelper.Platform.Facebook);
			Singleton<AnalyticsHelper>.instance.LogScreen("second_load", AnalyticsHelper.Platform.Facebook);
		}
	}

	void SendFBPreLoadMetric()
	{
		if (Application.platform == RuntimePlatform.WebGLPlayer) 
		{
			Application.ExternalCall( "logEvent", "StartUnityGame" );
		}
		else
		{
			Singleton<AnalyticsHelper>.instance.Log("StartUnityGame","StartUnityGame", string.Empty, 0, null, AnalyticsHelper.Platform.Facebook);
		}
	}
}
