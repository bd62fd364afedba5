/*
 * Daily reward key panel: it shows the key count, a back button, buy-keys buttons wired through
 * EventManager, and a countdown to the next free key. SetActiveRemainingTime starts or stops the
 * countdown depending on whether the daily reward manager still has a key. The countdown clears
 * itself when the day rolls over.
 */
#pragma warning disable 0414

using Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI {

	public class DailyRewardPanel : BaseBehaviour {

		[SerializeField]
		private Button m_BackButton;

		[SerializeField]
		private Button m_BuyMoreKeysPlusButton;

		[SerializeField]
		private GameObject m_UserKeys;

        [SerializeField]
		private GameObject m_RemainingTime;

        [SerializeField]
        private Text remainingKeys;

        [SerializeField]
        private Text remainingTime;

        [SerializeField]
        private Button m_BuyMoreKeysButton;

        [SerializeField]
		private Text m_BuyMoreKeysButtonText;

        /// <summary>
        /// Created lazily and reused, so stopping and restarting resumes the same enumerator.
        /// UpdateCooldownText sets it to null when it ends, so the next call builds a fresh one.
        /// </summary>
        private IEnumerator m_RemainingTimeCourutine;

        public Button backButton {
            get { return m_BackButton; }
        }

        public Button buyMoreKeysButton {
            get { return m_BuyMoreKeysButton; }
        }

        public void SetActiveRemainingTime(bool force) {
			if( m_RemainingTimeCourutine == null ) {
				m_RemainingTimeCourutine = UpdateCooldownText();
			}
            // force hides and stops the countdown whatever the key state; otherwise the countdown
            // runs only while no daily key is available.
            if (force) {
                m_RemainingTime.SetActive(false);
                StopCoroutine(m_RemainingTimeCourutine);
            } else if(!GameReferences.instance.dailyRewardManager.HasDailyKey()) {
                m_RemainingTime.SetActive(true);
                StartCoroutine(m_RemainingTimeCourutine);
            } else {
                m_RemainingTime.SetActive(false);
                StopCoroutine(m_RemainingTimeCourutine);
            }
		}
        
		public void SetActiveUserKeys(bool active) {
			// The count is refreshed on every call, including calls that hide the group.
			remainingKeys.text = "" + GameReferences.instance.dailyRewardManager.AvailableKeys();
			m_UserKeys.SetActive(active);
		}

		public Vector3 KeyUIPosition() {
			return (m_UserKeys.transform as RectTransform).position;
		}

        public void SetActiveExitPadlockBtn(bool active) {
			m_BackButton.gameObject.SetActive(active);
		}

        public void SetActiveBuyMoreKeysBtn(bool active) {
            m_BuyMoreKeysButton.gameObject.SetActive(active);
			m_BuyMoreKeysPlusButton.gameObject.SetActive(active);
        }


        protected override void OnEnable() {
			base.OnEnable();
            // Routed through EventManagerExtensions, so these clicks are dropped on the Attack or
            // Steal screen and while the wheel spins.
            EventManagerExtensions.AddListener(m_BackButton, BackBtnClicked);
			EventManagerExtensions.AddListener(m_BuyMoreKeysButton, BuyMoreKeyBtnClicked);
            EventManagerExtensions.AddListener(m_BuyMoreKeysPlusButton, BuyMoreKeyBtnClicked);
			// The button text gets the fixed purchase amount from Constants as its single format
			// argument.
			m_BuyMoreKeysButtonText.text = string.Format(Language.Get("DAILY_REWARD_BUY_KEYS_BUTTON"), Utils.Constants.DailyRewardKeysToBuyAmount);
		}

		protected override void OnDisable() {
			base.OnDisable();
			// RemoveAllListeners also removes the wrapping lambdas added in OnEnable.
			m_BackButton.onClick.RemoveAllListeners();
			m_BuyMoreKeysButton.onClick.RemoveAllListeners();
			m_BuyMoreKeysPlusButton.onClick.RemoveAllListeners();
		}

        #region BUY KEYS

        public void BuyMoreKeyBtnClicked() {
            AudioController.Play("sfxBtnClick");
			Singleton<GameManager>.instance.PurchaseManager.ShowKeysPopUp(GameReferences.instance.dailyRewardManager.KeysPurchased);
		}

        #endregion

        public void BackBtnClicked() {
            AudioController.Play("sfxBtnClick");
			GameReferences.instance.dailyRewardManager.GoBackFromPadLocks();
		}

		#region UPDATE COOLDOWN TEXT

		/// <summary>
		/// Updates the text once a second. ended is computed before the wait, so the last text
		/// stays up one more second before the row hides and the field is cleared.
		/// </summary>
		private IEnumerator UpdateCooldownText() {
            bool ended = false;
            while (true) {
                var remaining = Utils.TimeHelper.RemainingTimeTillTomorrow(out ended);
				remainingTime.text = string.Format(Language.Get("DAILY_REWARD_FREE_KEYS_TEXT"), remaining);
				yield return new WaitForSeconds(1f);
				if( ended ) {
					m_RemainingTime.gameObject.SetActive(false);
					m_RemainingTimeCourutine = null;
					break;
				}
			}
		}

		#endregion
	}
}
