/*
 * Shows the new-game prompt and the account conflict dialog, passing each button press to a
 * callback supplied by the caller. SetActiveNewGameScreen stores the new-game and Facebook
 * callbacks and resets the conflict panel to its small scale. SetActiveConflictDialog fills in the
 * other account's name, XP and avatar, stores the cancel and OK callbacks, and tweens the panel
 * open or closed. Each press invokes its callback only when one is set.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Core;
using Prime31.ZestKit;
using Facebook.Unity;

namespace UI
{
    public class NewGameScreen : BaseBehaviour
    {
		private static Vector3 c_ConflictPanelMinSize = new Vector3(0.01f, 0.01f, 1);
        private Action m_NewGameCallback;
        private Action m_ConnectToFBCallback;
        private Action m_CancelConflictCallback;
        private Action m_OkConflictCallback;

        [SerializeField]
        private GameObject m_ConflictPanel;
        [SerializeField]
        private RectTransform m_ConflictPanelContent;
        [SerializeField]
        private Text m_ConflictNameText;
        [SerializeField]
        private Image m_ConflictAvatar;
        [SerializeField]
        private Text m_ConflictStarsText;
        [SerializeField]
        private Text m_OldUserNameText;

		/// <summary>
		/// Each call replaces both stored callbacks, so omitting one clears it and its button then
		/// does nothing.
		/// </summary>
		public void SetActiveNewGameScreen(bool active, Action newGameCallback = null, Action fbCallback = null, string oldUserName = null)
        {
			m_NewGameCallback = newGameCallback;
			m_ConnectToFBCallback = fbCallback;

			// The previous name label is shown only when a non-empty name is given.
			if (string.IsNullOrEmpty(oldUserName))
			{
				m_OldUserNameText.gameObject.SetActive(false);
			}
			else
			{
				m_OldUserNameText.text = oldUserName;
				m_OldUserNameText.gameObject.SetActive(true);
			}

            gameObject.SetActive(active);

            // Reset so that the conflict dialog's grow tween starts from the small size.
            m_ConflictPanelContent.localScale = c_ConflictPanelMinSize;
        }

        public void NewGameButtonPressed()
        {
            if (m_NewGameCallback != null)
            {
                m_NewGameCallback();
            }
        }
      
		public void ConnectToFBButtonPressed()
        {
            if (m_ConnectToFBCallback != null)
            {
                m_ConnectToFBCallback();
            }
        }

        public void SetActiveConflictDialog(bool active, Messages.User user,  Action cancelCallback, Action connectCallbak)
        {
            m_CancelConflictCallback = cancelCallback;
            m_OkConflictCallback = connectCallbak;

            // user is read before active is checked, so it must be non-null even when hiding the
            // dialog.
            m_ConflictNameText.text = user.name;
            m_ConflictStarsText.text = user.xp.ToString();
            user.GetAvatar((success, avatar) =>
            {
               m_ConflictAvatar.sprite = avatar;
            });

			// Opening activates the panel first and then grows it; closing shrinks it first and
			// deactivates it only when the 0.3 s tween completes, so the shrink stays visible.
			if (active)
			{
				m_ConflictPanel.SetActive(active);
				m_ConflictPanelContent.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.BackOut).start();
			}
			else
			{
				m_ConflictPanelContent.ZKlocalScaleTo(c_ConflictPanelMinSize, 0.3f).setEaseType(EaseType.BackIn).setCompletionHandler(t =>
				{
					m_ConflictPanel.SetActive(active);
				}).start();
			}

        }

        public void CancelConflictButtonPressed()
        {
			m_ConflictPanelContent.ZKlocalScaleTo(c_ConflictPanelMinSize, 0.3f).setEaseType(EaseType.BackIn).setCompletionHandler(t =>
			{
				m_ConflictPanel.SetActive(false);
			}).start();
			
            // The callback runs right away, without waiting for the close tween to finish.
            if (m_CancelConflictCallback != null)
            {
                m_CancelConflictCallback();
            }
        }

        public void ConflictOkButtonPressed()
        {
			m_ConflictPanelContent.ZKlocalScaleTo(c_ConflictPanelMinSize, 0.3f).setEaseType(EaseType.BackIn).setCompletionHandler(t =>
			{
				m_ConflictPanel.SetActive(false);
			}).start();

            if (m_OkConflictCallback != null)
            {
                m_OkConflictCallback();
            }
        }
    }

}
