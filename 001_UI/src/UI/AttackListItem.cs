/*
 * Fills one row of the attack or revenge list with a user's name, level text, avatar, a legend
 * line and either a red or a yellow action button. The Set overloads pick the button and its label
 * from the attack type. They also store the user id and type that both click handlers pass to
 * AttackManager.GetTownToRevenge. The stored id lets the row ignore an avatar that arrives late
 * for a user it no longer shows.
 */
using System;
using Core;
using Manager;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;

namespace UI
{
	public class AttackListItem : BaseBehaviour
	{
		public void Set(BattleLog battleLog, AttackManager.AttackType type, User user)
		{
			// The battle log's xp goes into the level text, and its result becomes the amount
			// given to GetLegend.
			this.Set(battleLog.type, battleLog.userName, battleLog.result, battleLog.userId, battleLog.socialId, battleLog.xp.ToString(), type, user);
		}

		public void Set(int iconType, string name, int result, string bbId, string socialId, string level, AttackManager.AttackType type, User user)
		{
			this.m_UserName.text = name;
			this.m_Catizens.text = level;
			this.m_AttackerId = bbId;
			this.m_AttackType = type;
			this.m_CatizenIcon.SetActive(true);
			this.m_Leyend.gameObject.SetActive(true);
			this.m_Leyend.text = this.GetLegend(iconType, result);
			// The avatar may arrive later and is assigned even when success is false, but only
			// while the row still shows this user.
			user.GetAvatar(delegate(bool success, Sprite avatar)
			{
				if (this.m_AttackerId == bbId)
					this.m_Picture.sprite = avatar;
			});
			// Revenge rows keep the legend and get the red button labelled as revenge. Every other
			// type hides the legend and gets the yellow button with the random label, which
			// AttackButtonClicked checks later.
			if (type == AttackManager.AttackType.Revenge)
			{
				this.m_YellowButton.gameObject.SetActive(false);
				this.m_RedButtonText.text = Language.Get("ATTACK_REVENGE_REVENGE_BUTTON");
				this.m_RedButton.gameObject.SetActive(true);
				return;
			}
			this.m_Leyend.gameObject.SetActive(false);
			this.m_RedButton.gameObject.SetActive(false);
			this.m_YellowButtonText.text = Language.Get("ATTACK_REVENGE_RANDOM_BUTTON");
			this.m_YellowButton.gameObject.SetActive(true);
		}

		/// <summary>
		/// Friends gets the red button labelled attack, and any other type gets the yellow button
		/// labelled revenge. In this overload the legend is hidden on both paths.
		/// </summary>
		public void Set(string name, string userId, string socialId, string level, AttackManager.AttackType type, User user)
		{
			this.m_UserName.text = name;
			this.m_Catizens.text = level;
			this.m_AttackerId = userId;
			this.m_AttackType = type;
			this.m_Leyend.gameObject.SetActive(false);
			user.GetAvatar(delegate(bool success, Sprite avatar)
			{
				if (this.m_AttackerId == userId)
					this.m_Picture.sprite = avatar;
			});
			if (type == AttackManager.AttackType.Friends)
			{
				this.m_RedButton.gameObject.SetActive(true);
				this.m_RedButtonText.text = Language.Get("ATTACK_REVENGE_ATTACK_BUTTON");
				this.m_YellowButton.gameObject.SetActive(false);
				return;
			}
			this.m_RedButton.gameObject.SetActive(false);
			this.m_YellowButton.gameObject.SetActive(true);
			this.m_YellowButtonText.text = Language.Get("ATTACK_REVENGE_REVENGE_BUTTON");
			this.m_Leyend.gameObject.SetActive(false);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			this.m_RedButton.onClick.RemoveAllListeners();
			this.m_YellowButton.onClick.RemoveAllListeners();
		}

		/// <summary>
		/// Adding on enable and clearing on disable keeps one handler per button from this code,
		/// however often a pooled row is toggled.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			this.m_RedButton.onClick.AddListener(new UnityAction(this.RevengeButtonClicked));
			this.m_YellowButton.onClick.AddListener(new UnityAction(this.AttackButtonClicked));
		}

		/// <summary>
		/// Maps a battle-log type to a localized legend, and only type 0 uses the amount. For
		/// example, type 0 with amount 1500 passes Formater.ToCurrency(1500) into the LOG_STEAL
		/// text. Unknown types give an empty legend.
		/// </summary>
		private string GetLegend(int type, int amount)
		{
			switch (type)
			{
			case 0:
				return string.Format(Language.Get("LOG_STEAL"), Formater.ToCurrency(amount));
			case 1:
				return Language.Get("LOG_ATTACK_TRY");
			case 2:
				return Language.Get("LOG_ATTACK_DAMAGE");
			case 3:
				return Language.Get("LOG_ATTACK_DESTROY");
			case 4:
				return Language.Get("LOG_REVENGE_DAMAGE");
			case 5:
				return Language.Get("LOG_REVENGE_DESTROY");
			case 6:
				return Language.Get("LOG_REVENGE_TRY");
			default:
				return string.Empty;
			}
		}

		private void RevengeButtonClicked()
		{
			AudioController.Play("sfxBtnClick");
			Singleton<AttackManager>.instance.GetTownToRevenge(this.m_AttackerId, this.m_AttackType);
		}

		private void AttackButtonClicked()
		{
			AudioController.Play("sfxBtnClick");
			// The random-pick event is logged only on the revenge screen, and only when the yellow
			// label equals the current localized random text, as on the opponent row from
			// LoadRevengeList. Both buttons then make the same GetTownToRevenge call.
			if (Singleton<UIManager>.instance.CurrentScreen == UIManager.Screen.Revenge && this.m_YellowButtonText.text.Equals(Language.Get("ATTACK_REVENGE_RANDOM_BUTTON")))
			{
				Singleton<Metrics.AnalyticsHelper>.instance.LogServer(Singleton<UIManager>.instance.CurrentScreen, "Random_Selected", null);
				Singleton<Metrics.AnalyticsHelper>.instance.LogButton("Random_Selected", Singleton<UIManager>.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
			}
			Singleton<AttackManager>.instance.GetTownToRevenge(this.m_AttackerId, this.m_AttackType);
		}

		public void BtnRedOnPointerDown()
		{
			if (this.m_RedButtonText != null)
			{
				// Shrinks the label to 95% while pressed, and the matching pointer-up method
				// restores it to 1.
				this.m_RedButtonText.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
			}
		}

		public void BtnRedOnPointerUp()
		{
			if (this.m_RedButtonText != null)
			{
				this.m_RedButtonText.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}

		public void BtnYellowOnPointerDown()
		{
			if (this.m_YellowButtonText != null)
			{
				this.m_YellowButtonText.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
			}
		}

		public void BtnYellowsOnPointerUp()
		{
			if (this.m_YellowButtonText != null)
			{
				this.m_YellowButtonText.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}

		[SerializeField]
		private Image m_Picture;

		[SerializeField]
		private Text m_UserName;

		[SerializeField]
		private TextMeshProUGUI m_Leyend;

		[SerializeField]
		private TextMeshProUGUI m_Catizens;

		[SerializeField]
		private Button m_RedButton;

		[SerializeField]
		private Button m_YellowButton;

		[SerializeField]
		private TextMeshProUGUI m_RedButtonText;

		[SerializeField]
		private TextMeshProUGUI m_YellowButtonText;

		[SerializeField]
		private GameObject m_CatizenIcon;

		private AttackManager.AttackType m_AttackType;

		private string m_AttackerId = string.Empty;
	}
}
