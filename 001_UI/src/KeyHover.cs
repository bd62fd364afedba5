/*
 * Tappable key in the daily reward scene that shows the key count; on screen DR a tap plays a
 * click and, once per activation, sends the camera and the daily reward manager to the padlocks.
 */
using UnityEngine;
using TMPro;

public class KeyHover : MonoBehaviour {

	[SerializeField] private TextMeshPro m_NumKeysText;
	private bool inProgress;
	private BoxCollider m_Collider;

	public void ActivateKey(bool activate)
	{
		if (m_Collider == null)
		{
			m_Collider = gameObject.GetComponent<BoxCollider>();
		}

		m_Collider.enabled = activate;
		// Deactivating also hides the object, so it takes no taps until ActivateKey(true).
		gameObject.SetActive (activate);
		inProgress = !activate;
	}
	
	public void SetAvailableKeysText(string text)
	{
		m_NumKeysText.text = text;
	}

	void OnFingerDown(FingerDownEvent e)
	{
		if(Core.Singleton<UI.UIManager>.instance.CurrentScreen == UI.UIManager.Screen.DR)
		{
			AudioController.Play("sfxBtnClick");
			if(!inProgress)
			{
				inProgress = true;
				Core.Singleton<CameraController>.instance.TravellingToPadlockBoxes();
				Core.Singleton<GameReferences>.instance.dailyRewardManager.GoToPadLocks();
			}
		}
	}
}
