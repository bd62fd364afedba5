/*
 * Runs the rate-the-app popup. Open, unless the player has declined for good, waits half a second
 * and shows a star picker. OK leads to a feedback email view for one to three stars or a store
 * view for four or more; No stores the never-ask flag, and Later just closes. The store path asks
 * the server for the rate reward, then stores the flag, logs, closes and opens the store page.
 * Every close scales the window down and then restores the screen saved when it opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Messages;
using Metrics;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
using Network;

namespace UI
{
    public class RateAppPanel : MonoBehaviour
    {
        // THE KEY THAT WE WANT TO SAVE IS IF THE PLAYER NEEDS OR NOT HE RATED THE APP
        private static string s_RateKey = "NeveAskRate";

        [SerializeField]
        [Header("Window stuff")]
        private RectTransform m_WindowTransform;

        [SerializeField]
        private Text m_Tile;

        // Disabling shit
        [SerializeField]
        private GameObject m_Disabling;

        /**
         * 
         * Rate button
         * 
         */
        [SerializeField]
        [Header("Button stuff")]
        private Button m_RateButton;
        [SerializeField]
        private Text m_RateButtonText;

        /// <summary>
        /// Description text
        /// </summary>
        [Header("Description Text")]
        [SerializeField]
        private Text m_DescriptionText;

        /**
         * 
         * 
         * STARS FIELDS
         * 
         */
        [Header("Stars container")]
        [SerializeField]
        private GameObject m_StarsContainer;
        [SerializeField]
        private Text m_StarsText;
        [SerializeField]
        private Button[] m_StarsImages;
        [SerializeField]
        private Sprite m_StarOnSprite;
        [SerializeField]
        private Sprite m_StarOffSprite;
        [SerializeField]
        private Button m_OkButton;
        [SerializeField]
        private Button m_NoButton;
        [SerializeField]
        private Button m_LaterButton;

        /// <summary>
        /// Zero-based index of the last clicked star; metrics report it plus one as the star count.
        /// </summary>
        private int m_NumStarSelected = 0;

        // INIT SIZE OF THE POP UP FOR THE ANIMATIONS
        private static Vector3 m_InitSize = new Vector3(0.01f, 0.01f, 1);

        // LAST SCREEENS THAT THE USER SAW
        private UIManager.Screen m_LastScreen;
        

        // WINDOW CLOSE TRIGGER
        public void Close()
        {
            ClosePopup();
        }

        /// <summary>
        /// Calls to Open only take effect where UNITY_ANDROID or UNITY_IOS is defined for the
        /// calling code.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_ANDROID")]
        [System.Diagnostics.Conditional("UNITY_IOS")]
        public void Open()
        {
            if (PlayerPrefs.GetInt(s_RateKey, 0) == 1)
            {
                return;
            }
            // The coroutine runs on the camera controller because a coroutine cannot be started on
            // an inactive GameObject, and this panel only activates itself inside OpenPopup.
            CameraController.instance.StartCoroutine(OpenPopup());
        }

        private void ShowPopup(RateAppPanelState state)
        {
            // Each state rebinds its buttons from scratch and switches which of the rate button,
            // description text and star row are visible.
            switch (state)
            {
                case RateAppPanelState.Stars:
                    m_Tile.text = Language.Get("RMA_RATE_TITLE");
                    m_StarsText.text = string.Format(Language.Get("RMA_RATE_DESC"), Utils.Formater.ToCurrency(Utils.Constants.RateAwardAmount));

                    m_OkButton.onClick.RemoveAllListeners();
                    m_OkButton.onClick.AddListener(RateButtonCallback);

                    m_NoButton.onClick.RemoveAllListeners();
                    m_NoButton.onClick.AddListener(NoButtonCallback);

                    m_LaterButton.onClick.RemoveAllListeners();
                    m_LaterButton.onClick.AddListener(LaterButtonCallback);

                    m_RateButton.gameObject.SetActive(false);
                    m_DescriptionText.gameObject.SetActive(false);
                    m_StarsContainer.SetActive(true);

                    Button starButton = null;
                    // Each stars view starts with no selection and a disabled OK button; a star
                    // click enables it.
                    m_NumStarSelected = 0;
                    m_OkButton.interactable = false;
                    for (int i = 0; i < m_StarsImages.Length; ++i)
                    {
                        starButton = m_StarsImages[i];
                        starButton.onClick.RemoveAllListeners();
                        // Copies the loop index so each listener keeps its own star number instead
                        // of the loop variable's final value.
                        int number = i;
                        starButton.onClick.AddListener(() => {StarButtonClicked(number);});
                        ToggleStar(starButton, false);
                    }
                    break;
                case RateAppPanelState.GoToStore:
                    m_Tile.text = Language.Get("RMA_TOSTORE_TITLE");
                    m_RateButtonText.text = Language.Get("RMA_TOSTORE_BUTTON_TEXT");
                    m_RateButton.gameObject.SetActive(true);
                    m_RateButton.onClick.RemoveAllListeners();
                    m_RateButton.onClick.AddListener(GoToStoreButtonCallback);

                    m_DescriptionText.gameObject.SetActive(true);
                    m_DescriptionText.text = string.Format(Language.Get("RMA_TOSTORE_DESC"), Utils.Formater.ToCurrency(Utils.Constants.RateAwardAmount));

                    m_StarsContainer.SetActive(false);
                    break;
                case RateAppPanelState.Feedback:
                    m_Tile.text =Language.Get( "RMA_FEEDBACK_TITLE");
                    // Falls back to a Text on the rate button itself when no label was assigned.
                    if (m_RateButtonText == null)
                    {
                        m_RateButtonText = m_RateButton.GetComponent<Text>();
                    }
                    m_RateButtonText.text = Language.Get("RMA_FEEDBACK_BUTTON_TEXT");
                    m_RateButton.gameObject.SetActive(true);
                    m_RateButton.onClick.RemoveAllListeners();
                    m_RateButton.onClick.AddListener(SendFeedbackButtonCallback);

                    m_DescriptionText.gameObject.SetActive(true);
                    m_DescriptionText.text = Language.Get("RMA_FEEDBACK_DESC");
                    
                    m_StarsContainer.SetActive(false);
                    break;
                default:
                    break;
            }

        }

        private void RateButtonCallback()
        {
            SendMetric("Ok", m_NumStarSelected + 1);

            // Index 0 to 2 (one to three stars) asks for feedback, and index 3 or more sends the
            // player to the store. Example: clicking the third star gives index 2, metric stars=3
            // and the feedback view.
            if (m_NumStarSelected <= 2)
            {
                ShowPopup(RateAppPanelState.Feedback);
            }
            else
            {
                ShowPopup(RateAppPanelState.GoToStore);
            }
        }

        private void NoButtonCallback()
        {
            // Declining stores the flag so Open never shows the popup again; Later leaves it
            // unset.
            PlayerPrefs.SetInt(s_RateKey, 1);

            SendMetric("DontRemember", 0);

            ClosePopup();
        }

        private void LaterButtonCallback()
        {
            SendMetric("RemindLater", 0);

            ClosePopup();
        }

        private void GoToStoreButtonCallback()
        {
            // A null response closes the popup without storing the flag, so it can be offered
            // again later; the store opens only after a reply arrives.
            Request request = Client.instance.Rate(GameManager.instance.localUser.id, (req, res) =>
            {
                if (res == null)
                {
                    Debug.LogError("Reward failed");
                    ClosePopup();
                    return;
                }

                
                PlayerPrefs.SetInt(s_RateKey, 1);

                SendMetric("GoToStore", m_NumStarSelected + 1);

                ClosePopup();

                Utils.Util.OpenUrl(Utils.Constants.AppStoreGamesPage);
            });

            // The request runs as a coroutine on this panel, which is active while its buttons can
            // be clicked.
            StartCoroutine(request);
        }

        private void SendFeedbackButtonCallback()
        {
            // Open email
            string email =
               "mailto:" + Language.Get("SETTINGS_FACEBOOK_SUPPORT_EMAIL") +
               "?subject=" + WWW.EscapeURL("User opinion") +
               "&body=" + WWW.EscapeURL(Language.Get("RMA_FEEDBACK_EMAIL") + "\n\n\n") +
               WWW.EscapeURL(Language.Get("RMA_FEEDBACK_EMAIL_FOOTER") + "\n") +
               WWW.EscapeURL("Version: " + Config.CurrentBundleVersion.platformVersion + "\n") +
               WWW.EscapeURL("User Name: " + GameManager.instance.localUser.name + "\n") +
               WWW.EscapeURL("User ID: " + GameManager.instance.localUser.id + "\n") +
               WWW.EscapeURL("Device: " + Utils.Util.GetDevicePlatform() + "\n") +
               WWW.EscapeURL("Date: " + System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "\n");

            // EscapeURL writes spaces as '+', which mail clients show as is; mailto takes %20.
            Utils.Util.OpenUrl(email.Replace("+", "%20"));

            SendMetric("SendFeedback", m_NumStarSelected + 1);

            ClosePopup();
        }

        private void StarButtonClicked(int starNumber)
        {
            Button starButton = null;
            m_NumStarSelected = starNumber;
            // Stars up to and including the clicked one turn on and the rest turn off; clicking
            // star index 2 of 5 lights stars 0, 1 and 2.
            for (int i = 0; i < m_StarsImages.Length; ++i)
            {
                starButton = m_StarsImages[i];
                if (i <= starNumber)
                {
                    ToggleStar(starButton, true);
                }
                else
                {
                    ToggleStar(starButton, false);
                }
            }
            m_OkButton.interactable = true;
        }

        private void ToggleStar(Button starButton, bool on)
        {
            if (on)
            {
                starButton.image.sprite = m_StarOnSprite;
            }
            else
            {
                starButton.image.sprite = m_StarOffSprite;
            }
        }

        private IEnumerator OpenPopup()
        {
            yield return new WaitForSeconds(0.5f); // Case of restart we have to wait that the fucking wheel is back

            // Shrinks the window first so the scale-up tween starts from the tiny size.
            m_WindowTransform.localScale = m_InitSize;

            ShowPopup(RateAppPanelState.Stars);
            gameObject.SetActive(true);
            m_Disabling.SetActive(true);
            m_WindowTransform.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.BackOut).start();

            // Saved before switching so ClosePopup can return to it.
            m_LastScreen = UIManager.instance.CurrentScreen;
            UIManager.instance.CurrentScreen = UIManager.Screen.RateMyApp;
            AnalyticsHelper.instance.LogServer(
                UIManager.instance.CurrentScreen,
                "RateMyAppOpened");
        }

        // CLOSE THE POP UP
        private void ClosePopup()
        {
            AudioController.Play("sfxBtnClick");
            
            // The screen is restored and the panel hidden only when the shrink tween completes.
            m_WindowTransform.ZKlocalScaleTo(m_InitSize, 0.3f).setEaseType(EaseType.BackIn).setCompletionHandler((t) =>
            {
                UIManager.instance.CurrentScreen = m_LastScreen;
                gameObject.SetActive(false);
                m_Disabling.SetActive(false);
            }).start();
        }

        private void SendMetric(string eventName, int numStars = 0)
        {
            List<string> extraInfo = null;

            // A count of zero sends no extra info, so No and Later, which pass 0, log no star
            // count.
            if (numStars != 0)
            {
                extraInfo = new List<string>();

                extraInfo.Add("stars=" + numStars);
            }

            // Each event is logged twice: once to the server under the RateMyApp screen and once
            // as a button event.
            AnalyticsHelper.instance.LogServer(UIManager.Screen.RateMyApp, eventName, extraInfo);
            AnalyticsHelper.instance.LogButton(eventName, UIManager.Screen.RateMyApp.ToString(), AnalyticsHelper.Platform.Facebook);
        }

        /// <summary>
        /// Inspector context menu entry that resets the flag so the popup can show again.
        /// </summary>
        [ContextMenu ("Delete RateMyApp key")]
        private void DeleteKey()
        {
            PlayerPrefs.SetInt(s_RateKey, 0);
        }
    }
}
