/*
 * Shows one of two Facebook popups, chosen by whether the local user has a social id: a connect
 * prompt with a reward text, or a reward screen for connected users. Close, collect and connect
 * all go through ShowPanel(false), which shrinks the window with a tween and only then restores
 * the earlier screen and hides the panel and its blocker. Opening records the current screen,
 * switches the UI to FBPerks, activates everything and grows the window to full size.
 */
using Core;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UI;
using Utils;

public class FBOnboardingPanel : BaseBehaviour {

	#region Editor
	[SerializeField]
	[Header("Common parts")]
	private RectTransform m_ParentPanelTransform;

	[SerializeField]
	private Button m_Disabling;

	[SerializeField]
	private Button m_closeButton;

	[SerializeField]
	[Header("Not logged in facebook")]
	private GameObject m_NotConnectedCanvas;

	[SerializeField]
	private Button m_ConnectToFBButton;

	[SerializeField]
	private Text m_NotConnectedRewardText;

	[SerializeField]
	[Header("Reward popup")]
	private GameObject m_FBConnectedReward;

	[SerializeField]
	private Text m_AllInvitedTitle;

	[SerializeField]
	private Text m_AllInvitedSpinsAmount;

	[SerializeField]
	private Text m_AllInvitedButtonText;

	[SerializeField]
	private Button m_CollectButton;
	#endregion

	private UIManager.Screen m_LastScreen;
	/// <summary>
	/// Closed-window scale, with x and y at 0.01 so the window is nearly invisible and z left at 1.
	/// The close tween ends here after 0.3 s.
	/// </summary>
	private static Vector3 c_ParentWindowScale = new Vector3(0.01f, 0.01f, 1f);

	protected override void OnEnable() {
		base.OnEnable();

		// Listeners are added on each enable and cleared on disable, so repeated show and hide
		// cycles do not stack duplicate handlers.
		m_ConnectToFBButton.onClick.AddListener(ConnectToFBClicked);
		m_closeButton.onClick.AddListener(CloseButtonClicked);
		m_CollectButton.onClick.AddListener(ColletClicked);
	}

	protected override void OnDisable() {
		base.OnDisable();

		m_ConnectToFBButton.onClick.RemoveAllListeners();
		m_closeButton.onClick.RemoveAllListeners();
		m_CollectButton.onClick.RemoveAllListeners();
	}

	private void ConnectToFBClicked() {
		// Close runs first and starts the shrink tween. The connect request follows at once
		// without waiting for the tween to finish.
		Close();
		GameManager.instance.ConnectToFB();
	}

	public void Close() {
		CloseButtonClicked();
	}

	private void CloseButtonClicked() {
		AudioController.Play("sfxBtnClick");

		ShowPanel(false);
	}

	private void ColletClicked() {
		CloseButtonClicked();
	}

	public void ShowPanel(bool active) {
		// A null or empty social id counts as not connected to Facebook.
		if(string.IsNullOrEmpty(GameManager.instance.localUser.socialId)) {
			ShowNotConnectedPanel(active);
		}
		else {
			ShowFBConnectedRewardPanel(active);
		}
	}

	private void ShowFBConnectedRewardPanel(bool active) {
		m_NotConnectedCanvas.SetActive(false);
		CloseAnimation(active);

		m_AllInvitedButtonText.text = Language.Get("INVITE_ALLFRIENDS_INVITED_BUTTON");
		m_AllInvitedTitle.text = string.Format(Language.Get("INVITE_FBCONNECTED_REWARD"), Constants.InviteAllAwardAmount);
		m_AllInvitedSpinsAmount.gameObject.SetActive(false);
		m_FBConnectedReward.SetActive(true);
	}

	private void ShowNotConnectedPanel(bool active) {
		m_NotConnectedRewardText.text = string.Format(Language.Get("INVITE_REWARD_LIST_TEXT_1"), Constants.PerkAwardAmount);
		CloseAnimation(active);
		m_NotConnectedCanvas.SetActive(true);
	}

	private void CloseAnimation(bool active) {
		if(!active) {
			// The screen restore and deactivation happen only in the completion handler, so the
			// panel stays visible while it shrinks.
			m_ParentPanelTransform.ZKlocalScaleTo(c_ParentWindowScale, .3f).setEaseType(EaseType.BackIn).setCompletionHandler(
				(t) => {
					Debug.Log("------>m_LastScreen="+m_LastScreen);
					UIManager.instance.CurrentScreen = m_LastScreen;

					m_Disabling.gameObject.SetActive(active);
					gameObject.SetActive(active);
				}).start();
		}
		else {
			Debug.Log("------>CurrentScreen="+UIManager.instance.CurrentScreen);
			// Saved here and written back to UIManager when the close tween completes.
			m_LastScreen = UIManager.instance.CurrentScreen;

			UIManager.instance.CurrentScreen = UIManager.Screen.FBPerks;
			m_Disabling.gameObject.SetActive(active);
			gameObject.SetActive(active);
			m_ParentPanelTransform.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.BackOut).start();
		}
	}
}
