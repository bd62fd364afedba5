/*
 * Tap target in the daily reward scene: on screen DR a tap plays a click and, once per activation,
 * moves the camera to the padlock boxes and sends the daily reward manager there.
 */
using UnityEngine;


public class GeneralPadlockHover : MonoBehaviour {

	private bool inProgress;
	private BoxCollider m_Collider;

	public void ActivateGeneralPadLock(bool activate)
	{
		if (m_Collider == null)
		{
			m_Collider = gameObject.GetComponent<BoxCollider>();
		}

		m_Collider.enabled = activate;
		// Deactivating also marks a travel as in progress, so taps stay ignored until it is
		// reactivated.
		inProgress = !activate;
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
