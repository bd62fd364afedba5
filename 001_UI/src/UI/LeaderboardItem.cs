using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Core;
using UnityEngine.UI;
using Messages;
using Utils;

namespace UI
{
	public class LeaderboardItem : MonoBehaviour
	{
		[SerializeField] Image m_Background;
		[SerializeField] Image m_Picture;
		[SerializeField] Text m_UserName;
		[SerializeField] TextMeshProUGUI m_Rank;
		[SerializeField] TextMeshProUGUI m_Points;
		Button m_Button;
		GameObject m_Badge;

		void Awake()
		{
			m_Button = GetComponent<Button>();
		}

		public void Set(int rank, string name, int points, string socialId, User user)
		{
			// Rank is 1-based, so rank 1 takes badge index 0; ranks past the badge array get no
			// badge, and a rank of 0 or less would index out of range. A reused row drops the badge
			// of its previous rank first.
			if (m_Badge != null)
			{
				Destroy(m_Badge);
			}
			if (rank - 1 < LeaderboardManager.instance.rankBadges.Length)
			{
				GameObject badge = (GameObject)Instantiate(LeaderboardManager.instance.rankBadges[rank - 1]);
				badge.transform.SetParent(transform);
				badge.transform.SetSiblingIndex(1);
				m_Badge = badge;
			}

			m_UserName.text = name;
			m_Rank.text = rank.ToString();
			m_Points.text = Formater.ToCurrency(points);
			user.GetAvatar(delegate (bool success, Sprite avatar)
			{
				// The avatar may arrive after this row is destroyed; the check skips writing to a
				// destroyed image.
				if (m_Picture) 
				{
					m_Picture.sprite = avatar;
				}
			});

			// A player cannot visit their own town, so their own row is shown but not clickable.
			m_Button.interactable = (user.id != GameManager.instance.localUser.id);
			// Items are reused, so old click handlers are removed first to keep one visit per
			// click.
			m_Button.onClick.RemoveAllListeners();
			m_Button.onClick.AddListener(delegate ()
			{
				Town.TownManager.instance.VisitTown(user.id, OnVisitReady);
			});
		}

		void OnVisitReady(User u)
		{
			StartCoroutine(DoVisit(u));
		}

		IEnumerator DoVisit(User u)
		{
			yield break;
		}
	}
}
