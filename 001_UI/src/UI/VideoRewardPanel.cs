/*
 * Popup that offers a reward video. Opening requires that the wheel is not spinning and no camera
 * path is running. It then wires the buttons, shows either the video offer or a live cooldown
 * countdown, switches the UI to the VideoReward screen and scales the window up. Closing scales
 * the window down; only when that tween completes does it deactivate the objects, restore the
 * earlier screen and run the pressed button's action, such as showing the video. Opening, closing
 * and choosing the video each send a metric to the server and to the analytics backends.
 */
using Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Prime31.ZestKit;

namespace UI {

    public class VideoRewardPanel : MonoBehaviour {

        [SerializeField, Header("Window stuff")]
        RectTransform m_PopupWindowTransform;
        [SerializeField]
        Button m_CloseButton;
        [SerializeField]
        Button m_GetVideoButton;
        [SerializeField]
        Text m_DescriptionText;
        [SerializeField]
        Text m_CooldownText;
        Text m_GetVideoButtonText;
        IEnumerator m_CoolDownUpdateCourutine;
        /// <summary>
        /// Near-zero scale used as the start of the pop-in and the end of the pop-out; z stays 1.
        /// </summary>
        static Vector3 m_PopupInitSize = new Vector3(0.01f, 0.01f, 1);
        UIManager.Screen m_LastScreen;

        /// <summary>
        /// These values select which extra parameters SendMetric appends.
        /// </summary>
        const int METRIC_NONE = 0;
        const int METRIC_COOLDOWN = 1;
        const int METRIC_VIDEO = 2;
        const int METRIC_CLOSED = 3;

        public void OpenVideoRwardPopup()
        {
            if (CanOpenPopup())
            {
                Init();
                m_CloseButton.onClick.RemoveAllListeners();
                m_CloseButton.onClick.AddListener(CloseButtonCallback);
                gameObject.SetActive(true);
                // Runs before CurrentScreen switches, so the open metric is reported against the
                // screen the player came from.
                CoolDownText(true);
                // Saved so the completion handler of the close tween can restore it.
                m_LastScreen = UIManager.instance.CurrentScreen;
                UIManager.instance.CurrentScreen = UIManager.Screen.VideoReward;
                OpenPopup();
            }
        }

        public void CloseVideoRwardPopup()
        {
            // Runs the close button's listeners, which OpenVideoRwardPopup set to
            // CloseButtonCallback.
            m_CloseButton.onClick.Invoke();
        }

        /// <summary>
        /// The coroutine enumerator is created once and reused until the cooldown ends, which
        /// replaces it with a fresh one. StopCoroutine in ClosePopup needs the same instance that
        /// CoolDownText started.
        /// </summary>
        void Init()
        {
            if (m_CoolDownUpdateCourutine == null)
            {
                m_CoolDownUpdateCourutine = UpdateCooldownText();
            }
            if (m_GetVideoButtonText == null)
            {
                m_GetVideoButtonText = m_GetVideoButton.GetComponentInChildren<Text>();
            }
        }

        void OpenPopup()
        {
            AudioController.Play("sfxBtnClick");
            m_PopupWindowTransform.transform.parent.gameObject.SetActive(true);
            m_PopupWindowTransform.localScale = m_PopupInitSize;
            var tweener = m_PopupWindowTransform.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(Prime31.ZestKit.EaseType.BackOut);
            tweener.start();
        }

        void ClosePopup(Action callback)
        {
            AudioController.Play("sfxBtnClick");
            // Stops the countdown so it does not keep rewriting the text while the window is
            // hidden.
            StopCoroutine(m_CoolDownUpdateCourutine);
            var tweener = m_PopupWindowTransform.ZKlocalScaleTo(m_PopupInitSize, 0.3f).setEaseType(Prime31.ZestKit.EaseType.BackIn)
                .setCompletionHandler(t =>
                {
                    m_PopupWindowTransform.transform.parent.gameObject.SetActive(false);
                    gameObject.SetActive(false);
                    // CurrentScreen is restored before the callback runs, so the close and video
                    // metrics also report the previous screen.
                    UIManager.instance.CurrentScreen = m_LastScreen;
                    if (callback != null)
                    {
                        callback();
                    }
                });
            tweener.start();
        }

        void CloseButtonCallback()
        {
            ClosePopup(() =>
            {
                SendMetric("VRPopupClosed", METRIC_CLOSED);
            });

        }

        void GetVideoButtonCallback()
        {
            ClosePopup(() =>
            {
                SendMetric("VRViewVideoTaped", METRIC_VIDEO);
                // The video is shown only after the window has finished closing.
                VideoRewardManager.instance.ShowVideoReward();
            });
        }

        IEnumerator UpdateCooldownText()
        {
            bool ended = false;

            while (true)
            {
                string time = VideoRewardManager.instance.CoolDownTime(out ended);
                m_CooldownText.text = string.Format(Language.Get("VIDEO_REWARD_POPUP_COOLDOWNTEXT"), time);
                yield return new WaitForSeconds(1);
                // Checked after the one-second wait, so the last time string stays visible for a
                // second before the panel switches.
                if (ended)
                {
                    // A finished iterator cannot be restarted, so a new one is stored before
                    // CoolDownText runs, which starts it again if the reward is still unavailable.
                    m_CoolDownUpdateCourutine = UpdateCooldownText();
                    CoolDownText();
                    break;
                }
            }
        }

        /// <summary>
        /// Picks one of two states from VideoRewardManager. If the reward is available, it shows
        /// the reward amount and wires the main button to play the video. Otherwise it shows the
        /// countdown, starts the coroutine and turns the main button into an OK that closes the
        /// popup. withMetric is true only when the popup opens, so the reconfiguration at the end
        /// of the cooldown sends no metric.
        /// </summary>
        void CoolDownText(bool withMetric = false)
        {
            if (VideoRewardManager.instance.IsVideoRewardEnabled())
            {
                m_DescriptionText.text = string.Format(Language.Get("VIDEO_REWARD_POPUP_TEXT"), Constants.VideoRewardAmount);
                m_CooldownText.gameObject.SetActive(false);
                if (withMetric)
                {
                    SendMetric("VRSpinstTaped", METRIC_NONE);
                }
                m_GetVideoButtonText.text = Language.Get("VIDEO_REWARD_POPUP_BUTTON");
                m_GetVideoButton.onClick.RemoveAllListeners();
                m_GetVideoButton.onClick.AddListener(GetVideoButtonCallback);
            }
            else
            {
                m_DescriptionText.text = Language.Get("VIDEO_REWARD_POPUP_NOSPINS_TEXT");
                m_CooldownText.gameObject.SetActive(true);
                StartCoroutine(m_CoolDownUpdateCourutine);
                if (withMetric)
                {
                    SendMetric("VRSpinstTaped", METRIC_COOLDOWN);
                }
                m_GetVideoButtonText.text = Language.Get("OK_BUTTON");
                m_GetVideoButton.onClick.RemoveAllListeners();
                m_GetVideoButton.onClick.AddListener(CloseButtonCallback);
            }
        }

        void SendMetric(string actionType, int metricType)
        {
            List<string> listParams = new List<string>();
            if (!string.IsNullOrEmpty(actionType))
            {
                listParams.Add(actionType);
            }
            // Reports the cooldown in seconds by dividing the milliseconds constant by 1000. The
            // video case also adds the reward amount. METRIC_NONE and METRIC_CLOSED send only the
            // action name.
            if (metricType == METRIC_COOLDOWN)
            {
                listParams.Add("Cooldown=" + (Constants.VideoRewardCooldownMiliSeconds / 1000));
            }
            else if (metricType == METRIC_VIDEO)
            {
                listParams.Add("Cooldown=" + (Constants.VideoRewardCooldownMiliSeconds / 1000));
                listParams.Add("Spins=" + Constants.VideoRewardAmount);
            }

            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "VideoReward", listParams);
            // The same action name also goes to the backends chosen by Log's default Platform,
            // with a value of 0.
            Metrics.AnalyticsHelper.instance.Log("VideoReward", "VideoReward", actionType, 0, null);
        }

        bool CanOpenPopup()
        {
            return (!GameReferences.instance.wheelManager.spinning && !CamPathController.running);
        }
    }
}
