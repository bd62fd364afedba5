/*
 * Makes a list row with one invite button. A click plays the click sound, logs
 * "Invite_Friends_push" to the server and as a Facebook button event for the current screen, and
 * opens the invite-friends UI. The listener is added on enable and cleared on disable, so a
 * re-enabled row still has a single click handler from this code.
 */
using Core;
using Messages;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
	public class AttackInviteItem : BaseBehaviour
	{
		protected override void OnEnable()
		{
			base.OnEnable();
			this.m_InviteButton.onClick.AddListener(new UnityAction(this.InviteFriendsButtonClicked));
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			this.m_InviteButton.onClick.RemoveAllListeners();
		}

		private void InviteFriendsButtonClicked()
		{
			AudioController.Play("sfxBtnClick");
			Singleton<Metrics.AnalyticsHelper>.instance.LogServer(Singleton<UIManager>.instance.CurrentScreen, "Invite_Friends_push", null);
			Singleton<Metrics.AnalyticsHelper>.instance.LogButton("Invite_Friends_push", Singleton<UIManager>.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
			Singleton<UIManager>.instance.SetActiveInviteFriendsUI(true);
		}

		[SerializeField]
		private Button m_InviteButton;
	}
}
