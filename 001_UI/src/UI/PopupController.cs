/*
 * Queues popups so that only one is on screen at a time, using the single PopupScreen for display.
 * The head of the queue is the popup being shown. Each request wraps its callbacks so that closing
 * first dequeues the head and opens the next one; once the queue is empty, it restores the screen
 * saved before the first popup. Only then does it run the caller's own callback.
 */
using UnityEngine;
using Core;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UI
{
    public class PopupController : BaseBehaviour
    {
        [SerializeField]
        private PopupScreen m_PopupScreenType1;

        private Queue<PopupData> m_PopupList = new Queue<PopupData>();

        private UIManager.Screen m_LastScreen;

        public bool hasOpenPopups 
        {
            get 
            {
                // True while the shared popup screen's GameObject is active, which lasts until its
                // close animation finishes.
                return m_PopupScreenType1.gameObject.activeSelf;
            }
        }

        /// <summary>
        /// Method to show a popup. If another popup is already opened, then the pop up waits until the another popup closes to open itself.
        /// </summary>
        /// <param name="popupData"></param>
        public void ShowPopup(PopupData popupData)
        {
            // The data's callbacks are wrapped again, and the popup is stacked because stack
            // defaults to true.
            ShowPopup(
                popupData.m_Title,
                popupData.m_Text,
                popupData.m_ButtonText,
                popupData.m_closeCallback,
                popupData.m_confirmCallback);
        }

        public void ShowPopup(string title, string text, string buttonText, UnityAction closeCallback, UnityAction confirmCallback, bool stack = true)
        {
            PopupData popupData = new PopupData(1, title, text, buttonText,
                () =>
                {
                    PopupClosed();
                    if (closeCallback != null)
                    {
                        closeCallback.Invoke();
                    }
                }, () =>
                {
                    PopupClosed();
                    if (confirmCallback != null)
                    {
                        confirmCallback.Invoke();
                    }
                });

            // With stack false the popup is dropped whenever another one is showing or queued.
            // Example: stacking A then B shows A, then B after A closes; a non-stacked C sent
            // while A shows is discarded.
            if (stack)
            {
                if (m_PopupList.Count == 0)
                {
                    m_PopupList.Enqueue(popupData);
                    OpenPopup(popupData);
                }
                else
                {
                    m_PopupList.Enqueue(popupData);
                }
            }
            else
            {
                if (m_PopupList.Count == 0)
                {
                    m_PopupList.Enqueue(popupData);
                    OpenPopup(popupData);
                }
            }
        }

        public void ForceCloseLastPopUp()
        {
            m_PopupScreenType1.ForceClosePopup();
        }

        private void OpenPopup (PopupData popupData)
        {
            // The previous screen is saved only for the first popup in a chain, so chained popups
            // still return to the screen that was open before any of them.
            if (UIManager.instance.CurrentScreen != UIManager.Screen.PopUp)
            {
                m_LastScreen = UIManager.instance.CurrentScreen;
                UIManager.instance.CurrentScreen = UIManager.Screen.PopUp;
            }
            m_PopupScreenType1.ShowPopup(popupData);
        }

        private void PopupClosed()
        {
            // Removes the popup that just closed. This runs before the caller's callback, so a
            // popup shown from that callback joins behind any already queued.
            m_PopupList.Dequeue();

            if (m_PopupList.Count > 0)
            {
                PopupData popupData = m_PopupList.Peek();
                OpenPopup(popupData);
            }
            else
            {
                UIManager.instance.CurrentScreen = m_LastScreen;
            }
        }
    }

    public struct PopupData
    {
        public int m_PopupType;
        public string m_Title;
        public string m_Text;
        public string m_ButtonText;

        public UnityEngine.Events.UnityAction m_closeCallback;
        public UnityEngine.Events.UnityAction m_confirmCallback;        

        public PopupData(int popupType, string title, string text, string buttonText, UnityAction closeButtonCallback, UnityAction confirmCallback)
        {
            m_PopupType = popupType;
            m_Title = title;
            m_Text = text;
            m_ButtonText = buttonText;
            m_closeCallback = closeButtonCallback;
            m_confirmCallback = confirmCallback;
        }
    }
}
