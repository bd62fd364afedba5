/*
 * Builds the scrollable attack list in two modes, revenge and friends, from pooled rows. Each load
 * first detaches every row from the layout grid, then re-attaches and fills only the rows it
 * needs. Because of this, the grid's order is the order of the SetParent calls. Rows come from a
 * growing pool of AttackListItem shared by both modes and a fixed pool of invite rows, both
 * indexed by position. After a load, the view is scrolled to the top one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
	public class AttackListManager : BaseBehaviour
	{
		protected override void OnEnable()
		{
			base.OnEnable();
			// Covers loads made while the object was inactive, which skip their own scroll because
			// Unity cannot start a coroutine on an inactive object.
			base.StartCoroutine(this.ScrollToTop());
		}

		public void LoadRevengeList(string oppentName, string opponentXp, string bbId, string opponentSocialId, User opponent)
		{
			this.m_TitleText.text = Language.Get("ATTACK_REVENGE_TITLE");
			List<BattleLog> revengeList = AttackManager.instance.RevengeList;
			this.SetItemsActive(false);
			this.m_NotConnectedPanel.SetActive(false);
			// Slot 0 holds the given opponent, set as a Random row so it shows the yellow random
			// button. Revenge entries fill slots 1 onward, at most 10, so a 15-entry revenge list
			// gives 11 rows.
			AttackListItem attackListItem = this.CreateNewItem(0);
			attackListItem.Set(0, oppentName, 0, bbId, opponentSocialId, opponentXp, AttackManager.AttackType.Random, opponent);
			attackListItem.transform.SetParent(this.m_Grid.transform, false);
			attackListItem.gameObject.SetActive(true);
			this.m_Grid.SetLayoutVertical();
			int index = 0;
			while (index < Mathf.Min(revengeList.Count, c_MaxNumberOfItems))
			{
				AttackListItem revengeItem = this.CreateNewItem(index + 1);
				User user = new User();
				user.id = revengeList[index].userId;
				user.socialId = revengeList[index].socialId;
				user.avatar = revengeList[index].avatar;
				user.name = revengeList[index].userName;
				user.xp = revengeList[index].xp;
				revengeItem.Set(revengeList[index], AttackManager.AttackType.Revenge, user);
				revengeItem.transform.SetParent(this.m_Grid.transform, false);
				revengeItem.gameObject.SetActive(true);
				this.m_Grid.SetLayoutVertical();
				index++;
			}
			if (base.gameObject.activeSelf)
			{
				base.StartCoroutine(this.ScrollToTop());
			}
		}

		public void LoadFriendsList()
		{
			this.m_TitleText.text = Language.Get("ATTACK_FRIEND_TITLE");
			List<User> friendsInfo = AttackManager.instance.FriendsInfo;
			List<BattleLog> revengeList = AttackManager.instance.RevengeList;
			this.SetItemsActive(false);
			// When not logged in to Facebook, only the connect panel with the invite reward text
			// is shown and no rows are added.
			if (!FacebookHelper.IsLoggedIn)
			{
				this.m_NotConnectedRewardText.text = string.Format(Language.Get("INVITE_REWARD_LIST_TEXT_1"), Constants.InviteAwardAmount);
				this.m_ConnectToFBButton.onClick.AddListener(new UnityAction(this.ConnectToFacebook));
				this.m_NotConnectedPanel.SetActive(true);
				return;
			}
			this.m_NotConnectedPanel.SetActive(false);
			// With a friends list, 3 invite rows (5 plus -2) follow the friends. With a null list,
			// all 5 invite rows are shown and there are no friend rows.
			int inviteOffset = -2;
			int i = 1;
			if (friendsInfo == null)
			{
				inviteOffset = 0;
			}
			else
			{
				AttackManager.AttackType attackType = AttackManager.AttackType.Friends;
				int itemIndex = 0;
				i = 0;
				while (i < friendsInfo.Count)
				{
					if (!string.IsNullOrEmpty(friendsInfo[i].id))
					{
						// itemIndex advances only for friends with a non-empty id, so skipped
						// entries leave no gap in the pool slots. A friend found in the revenge
						// list gets a Revenge row instead of a Friends row.
						AttackListItem attackListItem = this.CreateNewItem(itemIndex++);
						if (AttackManager.instance.IsInRevengeList(revengeList, friendsInfo[i].id))
						{
							attackType = AttackManager.AttackType.Revenge;
						}
						else
						{
							attackType = AttackManager.AttackType.Friends;
						}
						attackListItem.Set(friendsInfo[i].Name(), friendsInfo[i].id, friendsInfo[i].socialId, friendsInfo[i].xp.ToString(), attackType, friendsInfo[i]);
						attackListItem.transform.SetParent(this.m_Grid.transform, false);
						attackListItem.gameObject.SetActive(true);
						this.m_Grid.SetLayoutVertical();
					}
					i++;
				}
			}
			for (int j = 0; j < c_MaxNumberOfInviteItems + inviteOffset; j++)
			{
				AttackInviteItem attackInviteItem = this.CreateInviteItem(j);
				attackInviteItem.transform.SetParent(this.m_Grid.transform, false);
				attackInviteItem.gameObject.SetActive(true);
				this.m_Grid.SetLayoutVertical();
			}
			if (base.gameObject.activeSelf)
			{
				base.StartCoroutine(this.ScrollToTop());
			}
		}

		private IEnumerator ScrollToTop()
		{
			// Waiting to the end of the frame lets the rows added this frame be laid out before
			// the scroll position is reset.
			yield return new WaitForEndOfFrame();
			this.m_ScrollRect.ScrollToTop();
			yield break;
		}

		public void CloseList()
		{
			this.SetItemsActive(false);
		}

		private AttackListItem CreateNewItem(int pos)
		{
			if (this.m_AttackListItems == null)
			{
				this.m_AttackListItems = new List<AttackListItem>();
			}
			// Insert requires pos to be at most the pool size, so callers ask for slots in order
			// from 0. A new slot gets a fresh instance, and an existing slot is reused with
			// whatever it showed last.
			if (pos >= this.m_AttackListItems.Count)
			{
				AttackListItem attackListItem = UnityEngine.Object.Instantiate<AttackListItem>(this.m_UserListPrefab);
				this.m_AttackListItems.Insert(pos, attackListItem);
			}
			return this.m_AttackListItems[pos];
		}

		private AttackInviteItem CreateInviteItem(int pos)
		{
			if (this.m_InviteItems == null)
			{
				// The array has c_MaxNumberOfInviteItems entries, so pos must stay below 5.
				this.m_InviteItems = new AttackInviteItem[c_MaxNumberOfInviteItems];
			}
			if (this.m_InviteItems[pos] == null)
			{
				AttackInviteItem attackInviteItem = UnityEngine.Object.Instantiate<AttackInviteItem>(this.m_InvitePrefab);
				this.m_InviteItems[pos] = attackInviteItem;
			}
			return this.m_InviteItems[pos];
		}

		private void SetItemsActive(bool active)
		{
			// Children are copied first because re-parenting takes them out of the grid and would
			// shift indexes during a live loop. They are parked under the grid's parent, outside
			// the layout, until a load moves them back.
			int childCount = this.m_Grid.transform.childCount;
			Transform[] children = new Transform[childCount];
			for (int i = 0; i < childCount; i++)
			{
				children[i] = this.m_Grid.transform.GetChild(i);
			}
			for (int j = 0; j < childCount; j++)
			{
				children[j].gameObject.SetActive(active);
				children[j].SetParent(this.m_Grid.transform.parent);
			}
		}

		private void ConnectToFacebook()
		{
			// shouldActivateUI is forced true during the Facebook connect and the switch to the
			// wheel, then set back to its earlier value.
			bool shouldActivateUI = UIManager.instance.shouldActivateUI;
			UIManager.instance.shouldActivateUI = true;
			AudioController.Play("sfxBtnClick");
			GameManager.instance.ConnectToFB();
			this.m_ConnectToFBButton.onClick.RemoveAllListeners();
			UIManager.instance.CancelAttackAndGoToWheel();
			UIManager.instance.shouldActivateUI = shouldActivateUI;
		}

		private const int c_MaxNumberOfItems = 10;

		private const int c_MaxNumberOfInviteItems = 5;

		[SerializeField]
		private AttackListItem m_UserListPrefab;

		[SerializeField]
		private AttackInviteItem m_InvitePrefab;

		[SerializeField]
		private TextMeshProUGUI m_TitleText;

		[SerializeField]
		private VerticalLayoutGroup m_Grid;

		[SerializeField]
		private GameObject m_NotConnectedPanel;

		[SerializeField]
		private Text m_NotConnectedRewardText;

		[SerializeField]
		private ScrollRect m_ScrollRect;

		[SerializeField]
		private Button m_ConnectToFBButton;

		private List<AttackListItem> m_AttackListItems;

		private AttackInviteItem[] m_InviteItems;
	}
}
