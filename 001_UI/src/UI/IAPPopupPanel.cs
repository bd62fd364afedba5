/*
 * Purchase popup for spins, coins or keys. The three Open methods feed one private OpenPopup,
 * which fills the texts, rebinds both buttons to stored confirm and close callbacks, and records
 * the current screen before switching to a popup screen. Spins popups also get a countdown
 * coroutine that updates the time text every second and closes the popup when time runs out.
 * Closing from either button stops the timer, unbinds the buttons and shrinks the window. After
 * that it hides the popup, restores the saved screen and calls the chosen callback.
 */
using System.Collections;
using Prime31.ZestKit;
using Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UI;
using TMPro;
using Utils;

namespace UI {
	public class IAPPopupPanel : MonoBehaviour {
		#region Editor

		[SerializeField]
		[Header("General")]
		private TextMeshProUGUI m_TitlePopup;

		[SerializeField]
		private Button m_BuyButton;

		[SerializeField]
		private Button m_CloseButton;

		[SerializeField]
		private Text m_BuyButtonText;

		[SerializeField]
		private RectTransform m_WindowTransform;

		[SerializeField]
		private GameObject m_Disabling;

		[SerializeField]
		[Header("Spins related")]
		private GameObject m_SpinsSpritesParent;

		[SerializeField]
		private Text m_SpinsAmoutText;

		[SerializeField]
		private Text m_PreTimeText;

		[SerializeField]
		private Text m_TimeText;

		[SerializeField]
		[Header("Coins related")]
		private GameObject m_CoinsSpritesParent;

		[SerializeField]
		private Text m_CoinsAmoutText;

		[SerializeField]
		[Header("Keys related")]
		private GameObject m_KeysSpritesParent;

		[SerializeField]
		private Text m_KeysAmoutText;
		#endregion

		/// <summary>
		/// Absolute Time.time deadline for the spins countdown.
		/// </summary>
		private float m_TimeForTimed = 0;
		private UIManager.Screen m_LastScreen;
		private IEnumerator m_TimerCoroutine;
		private UnityAction m_CloseCallback;
		private UnityAction m_ConfirmCallback;

		private static Vector3 m_InitSize = new Vector3(0.01f, 0.01f, 1f);
	
		public void OpenSpinsPopup(int amount, string price, float time, UnityAction confirmCallback, UnityAction closeCallback) {
			OpenPopup(IAPPopupPanelType.Spins, amount, price, confirmCallback, closeCallback, time);
		}

		public void OpenCoinsPopup(int amount, string price, UnityAction confirmCallback, UnityAction closeCallback) {
			OpenPopup(IAPPopupPanelType.Coins, amount, price, confirmCallback, closeCallback);
		}

		public void OpenKeysPopup(int amount, string price, UnityAction confirmCallback, UnityAction closeCallback) {
			OpenPopup(IAPPopupPanelType.Keys, amount, price, confirmCallback, closeCallback);
		}

		public void Close() {
			// Goes through the close button's listeners, so closing from code takes the same path
			// as tapping close, including the close callback.
			m_CloseButton.onClick.Invoke();
		}
		
		private void OpenPopup(IAPPopupPanelType type, int amount, string price, UnityAction confirmCallback, UnityAction closeCallback, float timeInSeconds = 0) {
			m_BuyButtonText.text = price;

			m_CloseButton.onClick.RemoveAllListeners();
			m_CloseButton.onClick.AddListener(CloseButtonCallback);
			m_CloseCallback = closeCallback;

			m_BuyButton.onClick.RemoveAllListeners();
			m_BuyButton.onClick.AddListener(BuyButtonCallback);
			m_ConfirmCallback = confirmCallback;

			// Starts from the shrunk size, so the open tween in OpenPopup() grows the window on
			// every open.
			m_WindowTransform.localScale = m_InitSize;
			m_LastScreen = UIManager.instance.CurrentScreen;

			if(type == IAPPopupPanelType.Coins) {
				m_TitlePopup.text = Language.Get("IAP_COINS_POPUP_TITLE");
				m_CoinsAmoutText.text = "+" + Formater.ToCurrency(amount);

				m_SpinsSpritesParent.SetActive(false);
				m_KeysSpritesParent.SetActive(false);
				m_CoinsSpritesParent.SetActive(true);
				UIManager.instance.CurrentScreen = UIManager.Screen.CollectionPopUp;
				// With this cleared, OpenPopup() starts no countdown for coins.
				m_TimerCoroutine = null;
			}
			else if(type == IAPPopupPanelType.Keys) {
				m_TitlePopup.text = Language.Get("IAP_KEYS_POPUP_TITLE");
				m_KeysAmoutText.text = string.Format(Language.Get("IAP_KEYS_POPUP_TEXT"), Formater.ToCurrency(amount));
				m_SpinsSpritesParent.SetActive(false);
				m_CoinsSpritesParent.SetActive(false);
				m_KeysSpritesParent.SetActive(true);

				UIManager.instance.CurrentScreen = UIManager.Screen.DRKeysPopUp;
				m_TimerCoroutine = null;
			}
			else {
				m_TitlePopup.text = Language.Get("IAP_SPINS_POPUP_TITLE");
				m_SpinsAmoutText.text = "+" + amount;
				m_PreTimeText.text = Language.Get("IAP_SPINS_POPUP_TEXT");
				m_CoinsSpritesParent.SetActive(false);
				m_KeysSpritesParent.SetActive(false);
				m_SpinsSpritesParent.SetActive(true);

				// Subtracting one second makes the countdown start one below the given time. For
				// example, time 60 at Time.time 100 gives a deadline of 159, first shown as 59.
				m_TimeForTimed = Time.time + timeInSeconds - 1f;
				UIManager.instance.CurrentScreen = UIManager.Screen.SpinnerPopUp;
				// Only the enumerator is created here; it starts running when OpenPopup() calls
				// StartCoroutine.
				m_TimerCoroutine = UpdateText();
			}

			OpenPopup();
		}

		private void CloseButtonCallback() {
			ClosePopup(m_CloseCallback);
		}

		private void BuyButtonCallback() {
			ClosePopup(m_ConfirmCallback);
		}

		/// <summary>
		/// Stops the timer and drops the buttons' listeners first so neither the timer nor another
		/// tap can close again while the close tween runs; the next open adds them back.
		/// </summary>
		private void ClosePopup(UnityAction callback) {
			if(m_TimerCoroutine != null) {
				StopCoroutine(m_TimerCoroutine);
			}
			m_TimerCoroutine = null;
			m_BuyButton.onClick.RemoveAllListeners();
			m_CloseButton.onClick.RemoveAllListeners();

			AudioController.Play("sfxBtnClick");
			m_WindowTransform.ZKlocalScaleTo(m_InitSize, .3f).setEaseType(EaseType.BackIn).setCompletionHandler(
				(t) => {
					// Hiding, the screen restore and the callback all wait for the 0.3 s tween to
					// complete.
					gameObject.SetActive(false);
					m_Disabling.SetActive(false);

					UIManager.instance.CurrentScreen = m_LastScreen;

					// Either callback may be null.
					if(callback != null) {
						callback();
					}
				}).start();
		}

		private void OpenPopup() {
			// The object is activated before StartCoroutine, because Unity cannot start a
			// coroutine on an inactive object.
			gameObject.SetActive(true);
			m_Disabling.SetActive(true);

			if(m_TimerCoroutine != null) {
				StartCoroutine(m_TimerCoroutine);
			}

			m_WindowTransform.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.BackOut).start();
		}

		private IEnumerator UpdateText() {
			// With a time under one second the loop is skipped and Close runs at once. Each pass
			// shows the remaining seconds rounded up, then waits one second.
			while(m_TimeForTimed - Time.time >= 0) {
				System.TimeSpan remainingTime = System.TimeSpan.FromSeconds(Mathf.CeilToInt(m_TimeForTimed - Time.time));
				string displayTimer = TimeHelper.FormatTimeSpanWithColon(remainingTime);
				m_TimeText.text = displayTimer;
				yield return new WaitForSeconds(1f);
			}

			// Running out closes the popup the same way as the close button, so the close callback
			// runs rather than the confirm callback.
			Close();
		}

		public void BtnBuyOnPointerDown() {
			// Only the first Text found on the buy button or its children is scaled. If there is
			// none, nothing happens.
			var textBuyBtn = m_BuyButton.GetComponentInChildren<Text>();
			if(textBuyBtn != null) {
				textBuyBtn.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
			}
		}

		public void BtnBuyOnPointerUp() {
			var textBuyBtn = m_BuyButton.GetComponentInChildren<Text>();
			if(textBuyBtn != null) {
				textBuyBtn.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
	}
}
