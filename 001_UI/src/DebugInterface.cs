/*
 * Debug overlay drawn with Unity's immediate-mode GUI, rebuilt on every OnGUI call. It has fields
 * for a request id and name, and a button that starts a login coroutine on the Client singleton.
 * Labels show the local user held by GameManager. Two more buttons write the typed id into
 * PreferenceManager data and save it, or read the stored id and social id back for display. Login
 * results appear only in the console, through LoginCallback.
 */
using UnityEngine;
using Messages;
using Network;

public class DebugInterface : MonoBehaviour {

	private string m_Id = "32802ad0-2b95-11e5-a2fe-4fb428935415";
	private string m_UserName = string.Empty;

	private string m_tokenId = string.Empty;
	private string m_fbId = string.Empty;

	private string m_From = string.Empty;
	private string m_To = string.Empty; 

	private void OnGUI() {
		GUILayout.BeginHorizontal (GUILayout.Width (Screen.width/2f));
		GUILayout.Label ("Request ID");
		// TextField returns the edited text each frame, so the result must be assigned back or
		// typing would be lost.
		m_Id = GUILayout.TextField (m_Id);
		GUILayout.EndHorizontal ();

		GUILayout.BeginHorizontal (GUILayout.Width (Screen.width/2f));
		GUILayout.Label ("Request Name");
		m_UserName = GUILayout.TextField (m_UserName);
		GUILayout.EndHorizontal ();

		if (GUILayout.Button ("Send", GUILayout.Height (80))) {
			// Only m_Id is sent to Login, with null as the second argument; m_UserName is not
			// passed.
			StartCoroutine (Core.Singleton<Client>.instance.Login(m_Id, null, LoginCallback));
		}

		GUILayout.BeginHorizontal (GUILayout.Width (Screen.width/2f));
		GUILayout.Label ("ID");
		GUILayout.Label (Core.Singleton<GameManager>.instance.localUser.id);
		GUILayout.EndHorizontal ();

		GUILayout.BeginHorizontal (GUILayout.Width (Screen.width/2f));
		GUILayout.Label ("Name");
		GUILayout.Label (Core.Singleton<GameManager>.instance.localUser.name);
		GUILayout.EndHorizontal ();

		GUILayout.BeginHorizontal (GUILayout.Width (Screen.width/2f));
		GUILayout.Label ("User Hash");
		// This row alone checks localUser for null and prints NULL in its place.
		GUILayout.Label (Core.Singleton<GameManager>.instance.localUser == null ? "NULL" : Core.Singleton<GameManager>.instance.localUser.GetHashCode ().ToString ());
		GUILayout.EndHorizontal ();

		if (GUILayout.Button ("Save", GUILayout.Height(40f))) {
			Core.Singleton<Utils.PreferenceManager>.instance.data.id = m_Id;
			Core.Singleton<Utils.PreferenceManager>.instance.Save();
		}

		if (GUILayout.Button ("Read", GUILayout.Height(40f))) {
			// The stored values are copied into fields so they stay on screen in later frames
			// instead of being reread on every draw.
			m_tokenId = Core.Singleton<Utils.PreferenceManager>.instance.data.id;
			m_fbId = Core.Singleton<Utils.PreferenceManager>.instance.data.socialId;
		}

		GUILayout.BeginHorizontal (GUILayout.Width (Screen.width/2f));
		GUILayout.Label ("Read");
		GUILayout.Label (m_tokenId);
		GUILayout.Label (m_fbId);
		GUILayout.EndHorizontal ();

		m_From = GUILayout.TextField(m_From);
		m_To = GUILayout.TextField(m_To);

		if (GUILayout.Button ("Go")) {
		}
	}

	private void LoginCallback(LoginPayload requestData, LoginPayload responseData)
	{
		// Client invokes this with the request and response payloads; only fields of the response
		// user are logged.
		Debug.Log ("Response=" + responseData.user.id);
		Debug.Log ("Response socialId=" + responseData.user.socialId);
		Debug.Log ("Response coins=" + responseData.user.coins);
	}
}
