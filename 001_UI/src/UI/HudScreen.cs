/*
 * HUD that shows coins, a more-coins control, shields and XP, each toggled through a flags mask.
 * It also has a three-icon shield counter and a coins button that opens the coin store.
 */
using System;
using Core;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
	public class HudScreen : UserInfoScreen {
		[Flags]
		public enum HudObject {
			None = 0,
			Coins = 1 << 0,
			MoreCoins = 1 << 1,
			Shields = 1 << 2,
			XP = 1 << 3,
			/// <summary>
			/// Full is 15, with all four bits set.
			/// </summary>
			Full = Coins | MoreCoins | Shields | XP
		}

		[SerializeField]
		private GameObject m_FirstUserShield;

		[SerializeField]
		private GameObject m_SecondUserShield;

		[SerializeField]
		private GameObject m_ThirdUserShield;

		[SerializeField]
		private Button m_UserCoinsButton;

		[SerializeField]
		[Header("Onboarding Related")]
		private RectTransform m_MoreCoinsObject;

		[SerializeField]
		private RectTransform m_CoinsObject;

		[SerializeField]
		private RectTransform m_ShieldsObject;

		[SerializeField]
		private RectTransform m_XpObject;

		[SerializeField]
		private RectTransform m_InnerHud;

		private HudObject m_Mask;

		public HudObject mask {get {return m_Mask;} }

		public void SetState(HudObject mask) {
			// Example: a mask of Coins | XP (9) shows coins, the inner HUD and XP, and hides
			// more-coins and shields.
			m_CoinsObject.gameObject.SetActive((mask & HudObject.Coins) != HudObject.None);
			m_MoreCoinsObject.gameObject.SetActive((mask & HudObject.MoreCoins) != HudObject.None);
			// The inner HUD container is shown when either Shields or XP is in the mask.
			m_InnerHud.gameObject.SetActive((mask & (HudObject.Shields | HudObject.XP)) != HudObject.None);
			m_ShieldsObject.gameObject.SetActive((mask & HudObject.Shields) != HudObject.None);
			m_XpObject.gameObject.SetActive((mask & HudObject.XP) != HudObject.None);

			// Stored after applying, so mask reports the last state requested here.
			m_Mask = mask;
		}

		#region Event handling
		protected override void OnEnable() {
			base.OnEnable();

			m_UserCoinsButton.AddListener(CoinsButtonClicked);
		}


		protected override void OnDisable() {
			base.OnDisable();

			m_UserCoinsButton.onClick.RemoveAllListeners();
		}
		#endregion

		public void SetActiveHud(bool active) {
			gameObject.SetActive(active);

			// These checks run on every call, whether the HUD is being shown or hidden.
			if(UIManager.instance.CurrentScreen == UIManager.Screen.DRP || UIManager.instance.CurrentScreen == UIManager.Screen.DRSBox) {
				m_MoreCoinsObject.gameObject.SetActive(false);
			}
			else {
				m_MoreCoinsObject.gameObject.SetActive(true);
			}

			// The coins button is disabled while the camera is in the Attack or Steal state.
			if(CameraController.instance.currentState == "Attack" || CameraController.instance.currentState == "Steal") {
				m_UserCoinsButton.interactable = false;
			}
			else {
				m_UserCoinsButton.interactable = true;
			}
		}

		public void UpdateUserShield(int newShields) {
			// Icons fill in order: 2 shows the first two, 3 or more shows all three, and 0 or less
			// hides them all.
			SetshieldState(m_FirstUserShield, 	newShields >= 1);
			SetshieldState(m_SecondUserShield, 	newShields >= 2);
			SetshieldState(m_ThirdUserShield, 	newShields >= 3);
		}

		private void SetshieldState(GameObject affectedShield, bool state) {
			affectedShield.gameObject.SetActive(state);
		}

		public void CoinsButtonClicked() {
			AudioController.Play("sfxBtnClick");
			StoreManager.instance.OpenCoins(false);
		}
	}
}
