using Prime31.ZestKit;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class VideoRewardButton : MonoBehaviour
    {
        #region EditorFields

        [SerializeField]
        [Header("Button stuff")]
        private RectTransform m_ButtonWindowTransform;

        [SerializeField]
        private Button m_VideoRwardButton;

        [SerializeField]
        private VideoRewardPanel m_VideoRewardPopupPanel;

        #endregion

        #region State vars
        private ITween<Vector2> m_PingPongLoop;

        private IEnumerator m_PingPongCourutine;

        private bool m_CanShowPanel;
        #endregion

        #region Consts
        private static Vector2 s_InitPos = new Vector2(150, -170);
        private static Vector2 s_FinalPos = new Vector2(150, 170);
        private static Vector2 s_PinPongPos = new Vector2(150, 150);
        #endregion

        #region Getters and Setters

        public bool CanShowPanel
        {
            set
            {
                m_CanShowPanel = value;
            }
        }
        #endregion
        #region Mono

        private void OnEnable()
        {
            m_VideoRwardButton.AddListener(VideoRewardButtonClicked);
            m_PingPongCourutine = FloatAnimation();
        }

        private void OnDisable()
        {
            m_VideoRwardButton.onClick.RemoveAllListeners();
            m_PingPongCourutine = null;
        }

        #endregion

        #region General
        [System.Diagnostics.Conditional("UNITY_IOS"), System.Diagnostics.Conditional("UNITY_ANDROID")]
        public void ToogleVideoRewardPanel(bool forceActive)
        {
#if UNITY_IOS || UNITY_ANDROID

            if (m_CanShowPanel && forceActive)
            {
                ShowVideoRewardPanel();
            }
            else
            {
                HideVideoRewardPanel();
            }
#endif
        }

        public void CloseVideoRewardPopUp()
        {
            m_VideoRewardPopupPanel.CloseVideoRwardPopup();
        }

        #endregion

        #region Button Logic
        private void ShowVideoRewardPanel()
        {
            if (gameObject.activeSelf)
                return;

            if (OnboardingManager.instance.hasOnboarding)
                return;

            AudioController.Play("sfxBtnClick");

            gameObject.SetActive(true);

            m_ButtonWindowTransform.ZKanchoredPositionTo(s_FinalPos, 0.75f).setEaseType(Prime31.ZestKit.EaseType.BackOut).setCompletionHandler ( (t) =>
            {
                StartCoroutine(m_PingPongCourutine);
                return;
            }).start();

            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "VideoRwrdBttonShow", null);
        }

        private void HideVideoRewardPanel()
        {
            if (!gameObject.activeSelf)
                return;

            AudioController.Play("sfxBtnClick");

            StopCoroutine(m_PingPongCourutine);

            if(m_PingPongLoop != null)
                m_PingPongLoop.stop(true);

            m_ButtonWindowTransform.ZKanchoredPositionTo(s_InitPos, 0.75f).setEaseType(Prime31.ZestKit.EaseType.BackIn).setCompletionHandler((t) =>
            {
                gameObject.SetActive(false);
                return;
            }).start();
        }

        private IEnumerator FloatAnimation()
        {
            yield return new WaitForSeconds(0.5f);

            m_PingPongLoop = m_ButtonWindowTransform.ZKanchoredPositionTo(s_PinPongPos, 0.75f).setLoops(Prime31.ZestKit.LoopType.PingPong);

            m_PingPongLoop.start();

            while (m_CanShowPanel)
            {
                yield return m_PingPongLoop.waitForCompletion();

                m_PingPongLoop = m_ButtonWindowTransform.ZKanchoredPositionTo(s_PinPongPos, 0.75f).setLoops(Prime31.ZestKit.LoopType.PingPong);
                m_PingPongLoop.start();
            }
        }

        #endregion

        #region ButtonCallback
        private void VideoRewardButtonClicked()
        {
            m_VideoRewardPopupPanel.OpenVideoRwardPopup();
        }        

        #endregion
    }
}
