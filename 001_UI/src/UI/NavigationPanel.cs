/*
 * Navigation bar that switches between the wheel, town and daily reward views. Each press plays
 * the click sound, logs the press against the screen being left, updates UIManager.CurrentScreen
 * and moves the camera. Button handlers are attached in OnEnable and cleared in OnDisable, and the
 * Btn...OnPointerDown/Up pairs shrink a button's icon while it is pressed. On mobile platforms
 * Awake hides the bar and all four buttons, and SetActive and the SetActive...Button methods let
 * other code show or hide them.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace UI
{
    public class NavigationPanel : BaseBehaviour
    {
        [SerializeField]
        private Button m_WheelButton;
        [SerializeField]
        private Button m_MyTownButton;

        [SerializeField]
        private Image m_ImgWheel;
        [SerializeField]
        private Image m_ImgTown;

        [SerializeField]
        private Button m_DailyRewardBtn;
        [SerializeField]
        private Button m_WheelFDRBtn;

        [SerializeField]
        private Image m_ImgDailyReward;
        [SerializeField]
        private Image m_ImgWheelFDR;

        public Button wheelButton
        {
            get { return m_WheelButton; }
        }

        public Button myTownButton
        {
            get { return m_MyTownButton; }
        }

        public Button dailyRewardButton
        {
            get { return m_DailyRewardBtn; }
        }

        public Button wheelFDRButton
        {
            get { return m_WheelFDRBtn; }
        }


        protected override void Awake()
        {
            base.Awake();

            // On mobile the bar starts hidden and stays so until SetActive(true) or the per-button
            // setters are called.
            if (Application.isMobilePlatform)
            {
                gameObject.SetActive(false);
                m_WheelButton.gameObject.SetActive(false);
                m_MyTownButton.gameObject.SetActive(false);
                m_DailyRewardBtn.gameObject.SetActive(false);
                m_WheelFDRBtn.gameObject.SetActive(false);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Registration happens on every enable, so OnDisable must clear it, or handlers would
            // run twice after a re-enable.
            m_WheelButton.AddListener(WheelButtonPressed);
            m_MyTownButton.AddListener(IslandButtonPressed);
            m_DailyRewardBtn.AddListener(DailyRewardButtonPressed);
            m_WheelFDRBtn.AddListener(WheelFDRButtonPressed);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // RemoveAllListeners drops only listeners added at runtime; handlers set in the
            // Inspector stay in place.
            m_WheelButton.onClick.RemoveAllListeners();
            m_MyTownButton.onClick.RemoveAllListeners();
            m_DailyRewardBtn.onClick.RemoveAllListeners();
            m_WheelFDRBtn.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Hides or shows the whole bar; the per-button setters below leave the bar's own active
        /// state alone.
        /// </summary>
        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void SetActiveWheelButton(bool active)
        {
            m_WheelButton.gameObject.SetActive(active);
        }

        public void SetActiveIslandButton(bool active)
        {
            m_MyTownButton.gameObject.SetActive(active);
        }

        public void SetActiveDailyRewardButton(bool active)
        {
            m_DailyRewardBtn.gameObject.SetActive(active);
        }

        public void SetActiveWheelFDRButton(bool active)
        {
            m_WheelFDRBtn.gameObject.SetActive(active);
        }

        public void WheelButtonPressed()
        {
            AudioController.Play("sfxBtnClick");
            // Logging comes before the assignment so that the event records the screen being left,
            // not Wheel.
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Wheel", null);
            UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
			// The coroutine runs on this panel, so deactivating its GameObject stops the camera
			// animation.
			StartCoroutine(CameraController.instance.Animate(1));
        }

        public void IslandButtonPressed()
        {
            AudioController.Play("sfxBtnClick");
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Town", null);
            UIManager.instance.CurrentScreen = UIManager.Screen.Town;
			// Same flow as WheelButtonPressed, but with camera argument 0.
			StartCoroutine(CameraController.instance.Animate(0));
        }

        public void DailyRewardButtonPressed()
        {
            AudioController.Play("sfxBtnClick");
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "DR", null);
            UIManager.instance.CurrentScreen = UIManager.Screen.DR;
			// Unlike the wheel and town buttons, no coroutine is started here; the camera move
			// goes through GoToDailyRewardFromWheel.
			CameraController.instance.GoToDailyRewardFromWheel();
        }

        public void WheelFDRButtonPressed()
        {
            // Only this handler writes a debug log; otherwise it matches WheelButtonPressed,
            // except that the camera returns through ReturnToWheelFromDailyReward.
            Debug.Log("Return to Wheel from Daily Reward");

            AudioController.Play("sfxBtnClick");
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Wheel", null);
            UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;

            CameraController.instance.ReturnToWheelFromDailyReward();

        }

        /// <summary>
        /// Press feedback: each PointerDown scales its icon to 92 % and the matching PointerUp
        /// restores a scale of 1; the button itself is not scaled.
        /// </summary>
        public void BtnWheelOnPointerDown()
        {
            m_ImgWheel.transform.localScale = new Vector3(0.92f, 0.92f, 0.92f);
        }

        public void BtnWheelOnPointerUp()
        {
            m_ImgWheel.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        public void BtnTownOnPointerDown()
        {
            m_ImgTown.transform.localScale = new Vector3(0.92f, 0.92f, 0.92f);
        }

        public void BtnTownOnPointerUp()
        {
            m_ImgTown.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        public void BtnDailyRewardOnPointerDown()
        {
            m_ImgDailyReward.transform.localScale = new Vector3(0.92f, 0.92f, 0.92f);
        }

        public void BtnDailyRewardOnPointerUp()
        {
            m_ImgDailyReward.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        public void BtnWheelFDROnPointerDown()
        {
            m_ImgWheelFDR.transform.localScale = new Vector3(0.92f, 0.92f, 0.92f);
        }

        public void BtnWheelFDROnPointerUp()
        {
            m_ImgWheelFDR.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }
}
