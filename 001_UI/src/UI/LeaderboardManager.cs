/*
 * Runs the leaderboard panel. Open asks GameManager to load both the global and the friends
 * leaderboards, picks the friends tab when a logged-in Facebook user has friends, scrolls both
 * lists to the top, moves the camera and flags the animator. Close sets the screen back to Wheel.
 * Rows for each list are made on demand in fixed caches and reused on later calls until Clear or
 * ClearFriends destroys them. LeaderboardItem reads rankBadges through the singleton instance to
 * badge the top ranks.
 */
using TMPro;
using UnityEngine;
using Core;
using UnityEngine.UI;
using Messages;
using Utils;

namespace UI
{
	public class LeaderboardManager : Singleton<LeaderboardManager>
	{
		/// <summary>
		/// Size of each row cache, so Create, CreateFriend and CreateInvite accept pos 0 to 24; a
		/// larger or negative pos throws when the array is indexed.
		/// </summary>
		public const int c_MaxNumberOfItems = 25;
		public AttackInviteItem inviteItemPrefab => m_InviteItemPrefab;
		public GameObject[] rankBadges => m_RankBadges;

		[SerializeField]
		LeaderboardItem m_Prefab;
		public LeaderboardItem prefab => m_Prefab;

		[SerializeField]
		LayoutGroup m_Grid;
		public LayoutGroup grid => m_Grid;

		[SerializeField]
		LayoutGroup m_FriendGrid;
		public LayoutGroup friendGrid => m_FriendGrid;

		[SerializeField]
		Button m_Disabling;

		[SerializeField]
		GameObject[] m_RankBadges;

		[SerializeField]
		AttackInviteItem m_InviteItemPrefab;

		[SerializeField]
		ToggleGroup m_ToggleGroup;
		[SerializeField]
		Toggle m_GlobalToggle;
		[SerializeField]
		Toggle m_FriendsToggle;
		[SerializeField]
		ScrollRect m_GlobalScroll;
		[SerializeField]
		ScrollRect m_FriendsScroll;

		[Header("Not connected screen")]
		[SerializeField]
		GameObject m_NotConnectedCanvas;
		[SerializeField]
		Button m_ConnectToFBButton;
		[SerializeField]
		TextMeshProUGUI m_NotConnectedRewardText;

		[Header("Header Buttons")]
		[SerializeField]
		Toggle m_GlobalButton;
		[SerializeField]
		Toggle m_FriendsButton;

		/// <summary>
		/// Null until the first Create for that list; a filled slot keeps its row across calls, so
		/// refreshing a board reuses the same objects.
		/// </summary>
		LeaderboardItem[] m_LeaderboardItems;
		LeaderboardItem[] m_LeaderboardFriendItems;
		AttackInviteItem[] m_InviteRows;

		/// <summary>
		/// Destroys each cached global row, skipping empty slots, and nulls the array so the next
		/// Create allocates a fresh 25-slot cache.
		/// </summary>
		public void Clear()
		{
			if (m_LeaderboardItems == null) return;

			for (int i = 0; i < m_LeaderboardItems.Length; i++)
			{
				if (m_LeaderboardItems[i] != null)
				{
					Destroy(m_LeaderboardItems[i].gameObject);
				}
			}

			m_LeaderboardItems = null;
		}

		/// <summary>
		/// Invite rows are cleared together with friend rows; when there is no friend cache, the
		/// first return exits before the invite rows are reached.
		/// </summary>
		public void ClearFriends()
		{
			if (m_LeaderboardFriendItems == null) return;

			for (int i = 0; i < m_LeaderboardFriendItems.Length; i++)
			{
				if (m_LeaderboardFriendItems[i] != null)
				{
					Destroy(m_LeaderboardFriendItems[i].gameObject);
				}
			}

			m_LeaderboardFriendItems = null;

			if (m_InviteRows == null) return;

			for (int i = 0; i < m_InviteRows.Length; i++)
			{
				if (m_InviteRows[i] != null)
				{
					Destroy(m_InviteRows[i].gameObject);
				}
			}

			m_InviteRows = null;
		}

		public void Open()
		{
			AudioController.Play("sfxFold");

			GameManager.instance.LoadLeaderboards();
			GameManager.instance.LoadFriendsLeaderboards();

			// The friends tab is forced on only with a login and at least one friend; otherwise
			// the toggle group keeps whichever tab was on.
			if (FacebookHelper.IsLoggedIn && FacebookHelper.Friends.Count > 0)
			{
				m_FriendsToggle.isOn = true;
				m_ToggleGroup.NotifyToggleOn(m_FriendsToggle);
			}

			m_FriendsScroll.ScrollToTop();
			m_GlobalScroll.ScrollToTop();

			m_Disabling.gameObject.SetActive(true);

			// The daily reward view returns to the wheel through its own call, the camera stays
			// put when already at "Wheel", and any other state runs Animate(1).
			if (CameraController.instance.currentState == "DailyReward")
			{
				CameraController.instance.ReturnToWheelFromDailyReward();
			}
			else if (CameraController.instance.currentState != "Wheel")
			{
				StartCoroutine(CameraController.instance.Animate(1));
			}

			// The main menu is animated out only when it is the current screen, before the screen
			// is switched to Leaderboards.
			if (UIManager.instance.CurrentScreen == UIManager.Screen.Menu)
			{
				UIManager.instance.AnimateMainMenu(false);
			}

			UIManager.instance.animator.SetBool("OpenLeaderboards", true);
			UIManager.instance.CurrentScreen = UIManager.Screen.Leaderboards;
		}

		public void Close()
		{
			AudioController.Play("sfxBtnClick");
			AudioController.Play("sfxUnfold");

			// Always returns to Wheel, whatever screen was active before Open.
			UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
			m_Disabling.gameObject.SetActive(false);
			UIManager.instance.animator.SetBool("OpenLeaderboards", false);
		}

		/// <summary>
		/// Returns the row cached at pos and instantiates the prefab only for an empty slot;
		/// calling Create(3) twice gives the same object.
		/// </summary>
		public LeaderboardItem Create(int pos)
		{
			if (m_LeaderboardItems == null)
			{
				m_LeaderboardItems = new LeaderboardItem[c_MaxNumberOfItems];
			}

			if (m_LeaderboardItems[pos] == null)
			{
				LeaderboardItem t = Instantiate(prefab);
				m_LeaderboardItems[pos] = t;
			}

			return m_LeaderboardItems[pos];
		}

		/// <summary>
		/// Same prefab as the global rows but a separate cache, so both lists can hold rows at the
		/// same positions.
		/// </summary>
		public LeaderboardItem CreateFriend(int pos)
		{
			if (m_LeaderboardFriendItems == null)
			{
				m_LeaderboardFriendItems = new LeaderboardItem[c_MaxNumberOfItems];
			}

			if (m_LeaderboardFriendItems[pos] == null)
			{
				LeaderboardItem t = Instantiate(prefab);
				m_LeaderboardFriendItems[pos] = t;
			}

			return m_LeaderboardFriendItems[pos];
		}

		public void SwapListSfx()
		{
			AudioController.Play("sfxBtnClick");
		}

		public AttackInviteItem CreateInvite(int pos)
		{
			if (m_InviteRows == null)
			{
				m_InviteRows = new AttackInviteItem[c_MaxNumberOfItems];
			}

			if (m_InviteRows[pos] == null)
			{
				AttackInviteItem inv = Instantiate(m_InviteItemPrefab);
				m_InviteRows[pos] = inv;
			}

			return m_InviteRows[pos];
		}

		/// <summary>
		/// Acts on every child of the grid, not only on rows held in the cache.
		/// </summary>
		public void SetItemsActive(bool active)
		{
			for (int i = 0; i < grid.transform.childCount; i++)
			{
				grid.transform.GetChild(i).gameObject.SetActive(active);
			}
		}

		public void SetFriendItemsActive(bool active)
		{
			for (int i = 0; i < friendGrid.transform.childCount; i++)
			{
				friendGrid.transform.GetChild(i).gameObject.SetActive(active);
			}
		}

		public void ShowNotConnectedPanel(bool active)
		{
			// Listeners are removed before adding, so repeated calls leave a single handler on the
			// button.
			m_ConnectToFBButton.onClick.RemoveAllListeners();
			m_ConnectToFBButton.onClick.AddListener(ConnectToFBClicked);

			m_NotConnectedRewardText.text = string.Format(Language.Get("INVITE_REWARD_LIST_TEXT_1"),
														Constants.InviteAwardAmount);

			// The friends grid and the not-connected panel are shown in turn, never together.
			m_FriendGrid.gameObject.SetActive(!active);

			m_NotConnectedCanvas.SetActive(active);
		}

		void ConnectToFBClicked()
		{
			// The panel closes before the Facebook connection starts.
			Close();
			GameManager.instance.ConnectToFB();
		}

		/// <summary>
		/// Press feedback: the label shrinks to 95% on pointer down and the matching pointer-up
		/// handler restores full size; a button with no Text child is left unchanged.
		/// </summary>
		public void BtnGlobalOnPointerDown()
		{
			Text label = m_GlobalButton.GetComponentInChildren<Text>();
			if (label != null)
			{
				label.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
			}
		}

		public void BtnGlobalOnPointerUp()
		{
			Text label = m_GlobalButton.GetComponentInChildren<Text>();
			if (label != null)
			{
				label.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}

		public void BtnFriendsOnPointerDown()
		{
			Text label = m_FriendsButton.GetComponentInChildren<Text>();
			if (label != null)
			{
				label.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
			}
		}

		public void BtnFriendsOnPointerUp()
		{
			Text label = m_FriendsButton.GetComponentInChildren<Text>();
			if (label != null)
			{
				label.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
	}
}
