/*
 * Displays one popup window with a title, text, a close button and a confirm button. Showing fills
 * in the texts, rebinds both buttons, activates the window and its parent, and scales the window
 * up from a tiny size. Either button plays a click and scales the window back down. Once that
 * animation ends, both are deactivated and the matching stored callback runs.
 */
using UnityEngine;
using Core;
using UnityEngine.UI;
using UnityEngine.Events;
using Prime31.ZestKit;
using Metrics;

namespace UI
{
    public class PopupScreen : BaseBehaviour
    {
        [SerializeField]
        private Text m_PopupTitle;
        [SerializeField]
        private Text m_PopupText;
        [SerializeField]
        private Button m_CloseButton;
        [SerializeField]
        private Button m_ConfirmButton;
        [SerializeField]
        private RectTransform m_WindowTransform;

        private UnityEngine.Events.UnityAction m_CloseCallback;

        private UnityEngine.Events.UnityAction m_ConfirmCallback;

        /// <summary>
        /// Shared tiny scale that the open animation starts from and the close animation ends at; z
        /// stays 1.
        /// </summary>
        private static Vector3 m_InitSize = new Vector3(0.01f, 0.01f, 1);

        public void ShowPopup(PopupData popupData)
        {
            ShowPopup(
                popupData.m_Title,
                popupData.m_Text,
                popupData.m_ButtonText,
                popupData.m_closeCallback,
                popupData.m_confirmCallback);
        }

        public void ForceClosePopup()
        {
            CloseButtonCallback();
        }

        private void ShowPopup(string title, string text, string buttonText, UnityAction closeCallback, UnityAction confirmCallback)
        {
            m_PopupTitle.text = title;
            m_PopupText.text = text;
            // The confirm label is the first Text under the confirm button, inactive ones
            // included.
            m_ConfirmButton.GetComponentsInChildren<Text>(true)[0].text = buttonText;

            // Listeners are cleared before adding, so repeated shows keep one handler per button.
            m_CloseButton.onClick.RemoveAllListeners();
            m_CloseButton.onClick.AddListener(CloseButtonCallback);
            m_CloseCallback = closeCallback;

            m_ConfirmButton.onClick.RemoveAllListeners();
            m_ConfirmButton.onClick.AddListener(ConfirmButtonCallback);
            m_ConfirmCallback = confirmCallback;

            m_WindowTransform.localScale = m_InitSize;

            OpenPopup();
        }

        private void CloseButtonCallback()
        {
            ClosePopup(m_CloseCallback);
        }

        private void ConfirmButtonCallback()
        {
            ClosePopup(m_ConfirmCallback);
        }

        private void OpenPopup()
        {
            int topIndex = BannerManager.instance.transform.GetSiblingIndex();
            // Puts the parent at the sibling index just before the banner manager's. Under a
            // shared parent, it then draws below the banner and above earlier siblings.
            transform.parent.SetSiblingIndex(topIndex - 1);
            transform.parent.gameObject.SetActive(true);
            gameObject.SetActive(true);
            m_WindowTransform.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.BackOut).start();
        }

        private void ClosePopup(UnityAction callback)
        {
            AudioController.Play("sfxBtnClick");
            m_WindowTransform.ZKlocalScaleTo(m_InitSize, 0.3f).setEaseType(EaseType.BackIn).setCompletionHandler((t) =>
            {
                gameObject.SetActive(false);
                transform.parent.gameObject.SetActive(false);
                // The callback runs after deactivation, so a callback that shows another popup
                // reactivates this window.
                if (callback != null)
                {
                    callback.Invoke();
                }
            }).start();
        }
    }
}
