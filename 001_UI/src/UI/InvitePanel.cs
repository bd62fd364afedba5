/*
 * Runs the friend-invite window, which shows one of three canvases: the invite grid, a
 * not-connected prompt or an all-invited reward screen. CreateFriendsGrid takes the friend list,
 * and UpdateFriendsInvited and UpdateInviteItemsGrid build the grid from it, skip friends already
 * invited today and recount the selectable total. Selection lives in the counters
 * m_FriendsSelected and m_FriendsTotal, which InviteItemClicked and the select-all button keep in
 * step with the items. An invite goes to FacebookHelper and then to the server through Client, and
 * the invited friends are recorded in SocialDataManager only when the server response has targets.
 * ShowPanel picks the canvas, animates the scale, and saves and restores UIManager.CurrentScreen.
 */
using System;
using System.Collections.Generic;
using Core;
using Network;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Messages;
using Metrics;
using Utils;


namespace UI
{
    public class InvitePanel : BaseBehaviour
    {
        //PARENT WINDOW
        [SerializeField]
        [Header("Invite screen")]

        private RectTransform m_ParentPanelTransform;

        [SerializeField]
        private Button m_Disabling;

        [SerializeField]
        private Button m_closeButton;

        [SerializeField]
        private Button m_SelectAllButton;
        [SerializeField]
        private Text m_SelectAllButtonText;
        [SerializeField]
        private Button m_InviteButton;
        [SerializeField]
        private TextMeshProUGUI m_SpinRewardAmountText;

        [SerializeField]
        private GridLayoutGroup m_GridLayout;
        [SerializeField]
        private InviteItem m_InviteFriendPrefab;
        /// <summary>
        /// Holds the shown, selectable items and is rebuilt by UpdateInviteItemsGrid; friends
        /// invited today have no entry here.
        /// </summary>
        private List<InviteItem> m_friendItems;

        [SerializeField]
        private TextMeshProUGUI m_TotalFriendInvitedText;

        [SerializeField]
        private GameObject m_InviteCanvas;

        [SerializeField]
        private Slider m_InvitationSentSlider;
        [SerializeField]
        private TextMeshProUGUI m_InvitationSentText;
        [SerializeField]
        private Sprite m_DisableButtonSprite;

        [Header("Not connected screen")]


        [SerializeField]
        private GameObject m_NotConnectedCanvas;
        [SerializeField]
        private Button m_ConnectToFBButton;

        [SerializeField]
        private GameObject m_NoFriendsText;
        [SerializeField]
        private RectTransform m_rectTransGrid;
        [SerializeField]
        private Text m_NotConnectedRewardText;
        [Header("All Invited screen")]


        [SerializeField]
        private GameObject m_AllInvitedCanvas;
        [SerializeField]
        private Text m_AllInvitedTitle;
        [SerializeField]
        private Text m_AllInvitedSpinsAmount;
        [SerializeField]
        private Button m_AllInvitedButton;
        [SerializeField]
        private Text m_AllInvitedButtonText;
        [SerializeField]
        private Slider m_AllInvitationSentSlider;
        [SerializeField]
        private Text m_AllInvitationSentText;

        private Image m_selectAllButtonImage;
        private Sprite m_NormalButtonSprite;

        private SpriteState m_SelectAllNormalState;
        private SpriteState m_SelectAllDisableState;

        /// <summary>
        /// The window shrinks to this scale when closing and grows from it when opening.
        /// </summary>
        static Vector3 c_ParentWindowScale = new Vector3(0.01f, 0.01f, 1f);

        /// <summary>
        /// Count of shown items and how many of them are selected; AllSelected is true when both
        /// are 0.
        /// </summary>
        private int m_FriendsTotal = 0;
        private int m_FriendsSelected = 0;

        private bool m_FBLogged = false;
        private bool m_AllInvited = false;


        /// <summary>
        /// Raw entries given to CreateFriendsGrid, each a Dictionary with id and name; it stays
        /// null until then, and both the grid and the all-invited screen read its Count.
        /// </summary>
        private List<object> m_InvitableFriendsList;
        /// <summary>
        /// Holds the name;pictureUrl keys picked in InviteButtonSelected until a callback records
        /// or drops them.
        /// </summary>
        private List<string> m_FriendsToInvite;
        /// <summary>
        /// Screen that was current before ShowPanel(true); ShowPanel(false) restores it.
        /// </summary>
        private UIManager.Screen m_LastScreen;

        private bool AllSelected
        {
            get
            {
                return m_FriendsSelected == m_FriendsTotal;
            }
        }

        public bool FBLogged
        {
            set { m_FBLogged = value; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Listeners are removed on disable, so the panel's own deactivation after the close
            // animation detaches them, and reopening adds each one once.
            m_closeButton.onClick.AddListener(CloseButtonClicked);
            m_SelectAllButton.onClick.AddListener(SelectAllButtonClicked);
            m_InviteButton.onClick.AddListener(InviteButtonSelected);
            m_ConnectToFBButton.onClick.AddListener(ConnectToFBClicked);
            m_AllInvitedButton.onClick.AddListener(AllInvitedColletClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            m_closeButton.onClick.RemoveAllListeners();
            m_SelectAllButton.onClick.RemoveAllListeners();
            m_InviteButton.onClick.RemoveAllListeners();
            m_ConnectToFBButton.onClick.RemoveAllListeners();
            m_AllInvitedButton.onClick.RemoveAllListeners();
        }

        public void ShowPanel(bool active)
        {

            // A logged-in user sees the all-invited screen once every friend has been invited
            // today, and the grid otherwise. Any other user sees the grid only if
            // SadUserWithNoFriends has already shown its message, and the not-connected prompt
            // otherwise.
            if (m_FBLogged)
            {
                if (m_AllInvited)
                {
                    if (active)
                    {
                        UpdateReward();
                    }
                    ShowAllInvitedPanel(active);
                }

                else
                {
                    ShowInvitePanel(active);
                }
            }
            else
            {
                if (m_NoFriendsText.activeSelf)
                {
                    ShowInvitePanel(active);
                }
                else
                {
                    ShowNotConnectedPanel(active);
                }
            }

            if (active)
            {
                m_LastScreen = Singleton<UIManager>.instance.CurrentScreen;
                Singleton<UIManager>.instance.CurrentScreen = UIManager.Screen.InviteFriends;
            }
            else
            {
                Singleton<UIManager>.instance.CurrentScreen = m_LastScreen;
            }
        }



        public void CreateFriendsGrid(List<object> friends, bool hasPermisions = true)
        {
            // A null list shows the no-friends state; m_FBLogged is set only on the non-null path.
            if (friends == null)
            {
                SadUserWithNoFriends(hasPermisions);
            }
            else
            {
                m_FBLogged = true;
                m_friendItems = new List<InviteItem>();

                m_InvitableFriendsList = friends;

                // UpdateFriendsInvited(null) builds the grid and sets m_FriendsTotal before
                // InitSelectAllButoon copies that total into m_FriendsSelected.
                UpdateFriendsInvited(null);

                InitSelectAllButoon();
                m_SpinRewardAmountText.text = "+" + Constants.InviteAwardAmount;
                m_TotalFriendInvitedText.text = string.Format(Language.Get("INVITE_NUMBER_SELECTED_TEXT"), m_FriendsSelected, m_FriendsTotal);

                m_rectTransGrid.localPosition = new Vector3(0, -2015f, 0f);
                m_rectTransGrid.hasChanged = true;
            }
            // Both paths leave the window at its small scale, so the next open grows it from
            // there.
            m_ParentPanelTransform.localScale = c_ParentWindowScale;
        }

        private void ShowInvitePanel(bool active)
        {
            // Resetting needs the friend list; before a successful CreateFriendsGrid the grid
            // canvas is shown as it is.
            if (m_InvitableFriendsList != null)
            {
                ResetInvitePanel();
            }

            m_NotConnectedCanvas.SetActive(false);
            CloseAnimation(active);
            m_InviteCanvas.SetActive(true);
        }

        private void ResetInvitePanel()
        {
            // InitSelectAllButoon makes the selected count equal the total,
            // SelectAllButtonClickedLogic(false) marks every item selected without toggling, and
            // the grid is then rebuilt with no new invites recorded.
            InitSelectAllButoon();
            SelectAllButtonClickedLogic(false);
            UpdateFriendsInvited(null);
        }

        private void ShowNotConnectedPanel(bool active)
        {
            m_NotConnectedRewardText.text = string.Format(Language.Get("INVITE_REWARD_LIST_TEXT_1"), Constants.InviteAwardAmount);
            
            m_InviteCanvas.SetActive(false);
            CloseAnimation(active);
            m_NotConnectedCanvas.SetActive(true);
        }

        private void ShowAllInvitedPanel(bool active)
        {
            m_NotConnectedCanvas.SetActive(false);
            m_InviteCanvas.SetActive(false);
            CloseAnimation(active);

            var sentCount = Singleton<SocialDataManager>.instance.NumberOfFriendsInvitedToday();
            // Today's invite count is compared with the full friend list, so
            // m_InvitableFriendsList must already be set.
            m_AllInvitationSentText.text = string.Format(Language.Get("INVITE_NUMBER_INVITED_TEXT"), sentCount, m_InvitableFriendsList.Count);
            m_AllInvitationSentSlider.maxValue = m_InvitableFriendsList.Count;
            m_AllInvitationSentSlider.value = sentCount;

            // The wording depends on whether SocialDataManager already records the all-invited
            // reward as collected.
            if (!Singleton<SocialDataManager>.instance.IsRewardCollected())
            {
                m_AllInvitedButtonText.text = Language.Get("INVITE_ALLFRIENDS_INVITED_BUTTON");
                m_AllInvitedTitle.text = string.Format(Language.Get("INVITE_ALLFRIENDS_INVITED_TITLE"), Constants.InviteAllAwardAmount);
                m_AllInvitedSpinsAmount.gameObject.SetActive(false);
            }
            else
            {
                m_AllInvitedButtonText.text = Language.Get("OK_BUTTON");
                m_AllInvitedTitle.text = string.Format(Language.Get("INVITE_ALLFRIENDS_COLLECTED_TITLE_1"), Constants.InviteAllAwardAmount);
                m_AllInvitedSpinsAmount.gameObject.SetActive(true);
                m_AllInvitedSpinsAmount.text = string.Format(Language.Get("INVITE_ALLFRIENDS_COLLECTED_TITLE_2"), Constants.InviteAllAwardAmount);
            }

            m_AllInvitedCanvas.SetActive(true);
        }


        private void CloseAnimation(bool active)
        {

            // When closing, the object stays active until the 0.3 s BackIn shrink ends and is
            // deactivated only then, so the shrink stays visible. When opening, it is activated
            // first, so the BackOut growth to full scale can be seen.
            if (!active)
            {
                m_ParentPanelTransform.ZKlocalScaleTo(c_ParentWindowScale, 0.30f).setEaseType(EaseType.BackIn).setCompletionHandler((t) =>
                {
                    m_Disabling.gameObject.SetActive(active);
                    this.gameObject.SetActive(active);
                }).start();
            }
            else
            {
                m_Disabling.gameObject.SetActive(active);
                gameObject.SetActive(active);
                m_ParentPanelTransform.ZKlocalScaleTo(Vector3.one, 0.30f).setEaseType(EaseType.BackOut).start();
            }
        }


        public void Close()
        {
            CloseButtonClicked();
        }

        private void CloseButtonClicked()
        {
            AudioController.Play("sfxBtnClick");

            // Analytics report the Friend screen as it is and every other screen as Menu, as
            // SelectAllButtonClickedMetric and SendInviteMetric also do.
            var screen = Singleton<UIManager>.instance.CurrentScreen;
            if (Singleton<UIManager>.instance.CurrentScreen != UIManager.Screen.Friend)
            {
                screen = UIManager.Screen.Menu;
            }

            Singleton<AnalyticsHelper>.instance.LogServer(screen, "Invitation_Closed");
            Singleton<AnalyticsHelper>.instance.LogButton("Invitation_Closed", screen.ToString(), AnalyticsHelper.Platform.Facebook);

            Singleton<Manager.EnergyManager>.instance.ForceRebuildName();

            ShowPanel(false);
        }

        private void SelectAllButtonClicked()
        {
            AudioController.Play("sfxBtnClick");

            // The metric runs first because it reads AllSelected before the toggle: a click while
            // all are selected is logged as Invitation_Selected_None.
            SelectAllButtonClickedMetric();
            SelectAllButtonClickedLogic();
        }

        private void SelectAllButtonClickedMetric()
        {
            var screen = Singleton<UIManager>.instance.CurrentScreen;
            if (Singleton<UIManager>.instance.CurrentScreen != UIManager.Screen.Friend)
            {
                screen = UIManager.Screen.Menu;
            }
            Singleton<AnalyticsHelper>.instance.LogServer(screen, AllSelected ? "Invitation_Selected_None" : "Invitation_Selected_All");
            Singleton<AnalyticsHelper>.instance.LogButton(AllSelected ? "Invitation_Selected_None" : "Invitation_Selected_All", screen.ToString(), AnalyticsHelper.Platform.Facebook);
        }

        private void SelectAllButtonClickedLogic(bool toogle = true)
        {
            if (toogle)
            {
                // Switches between none and all: with 5 of 5 selected it drops to 0, and with 2 of
                // 5 it jumps to 5. Setting IsSelected does not call InviteItemClicked, so the
                // counter is not changed twice.
                m_FriendsSelected = AllSelected ? 0 : m_FriendsTotal;
            }

            m_TotalFriendInvitedText.text = string.Format(Language.Get("INVITE_NUMBER_SELECTED_TEXT"), m_FriendsSelected, m_FriendsTotal);

            ToggleSelectAllButton();

            bool selected = AllSelected;
            for (int i = 0; i < m_friendItems.Count; i++)
            {
                m_friendItems[i].IsSelected = selected;
            }
        }

        private void InitSelectAllButoon()
        {
            m_SelectAllButtonText.text = Language.Get("INVITE_SELECT_NONE_BUTTON_TEXT");
            // The original sprite and sprite state are cached on the first call only, before this
            // method replaces the sprite; caching later would store the disabled sprite as the
            // normal one.
            if (m_selectAllButtonImage == null)
            {
                m_selectAllButtonImage = m_SelectAllButton.GetComponent<Image>();
                m_SelectAllNormalState = m_SelectAllButton.spriteState;
                m_SelectAllDisableState.highlightedSprite = m_DisableButtonSprite;
                m_SelectAllDisableState.pressedSprite = m_DisableButtonSprite;
                m_NormalButtonSprite = m_selectAllButtonImage.sprite;
            }

            m_selectAllButtonImage.sprite = m_DisableButtonSprite;
            m_SelectAllButton.spriteState = m_SelectAllDisableState;

            // Everything starts counted as selected, which matches the select-none label.
            m_FriendsSelected = m_FriendsTotal;
        }

        private void ToggleSelectAllButton()
        {
            m_SelectAllButtonText.text = AllSelected ? Language.Get("INVITE_SELECT_NONE_BUTTON_TEXT") : Language.Get("INVITE_SELECT_ALL_BUTTON_TEXT");
            m_selectAllButtonImage.sprite = AllSelected ? m_DisableButtonSprite : m_NormalButtonSprite;
            m_SelectAllButton.spriteState = AllSelected ? m_SelectAllDisableState : m_SelectAllNormalState;
            // Invite can be clicked only while at least one friend is selected.
            m_InviteButton.interactable = m_FriendsSelected > 0 ? true : false;
        }

        private void InviteItemClicked(bool selected)
        {
            AudioController.Play("sfxBtnClick");
            // Example with 3 shown: deselecting one takes the count from 3 to 2, which is below
            // the total, so the button switches to select all. Selecting that friend again gives
            // 3, which passes the <= check and switches the button back to select none.
            if (selected)
            {
                m_FriendsSelected++;
                if (m_FriendsSelected <= m_FriendsTotal)
                {
                    ToggleSelectAllButton();
                }
            }
            else
            {
                m_FriendsSelected--;
                if (m_FriendsSelected < m_FriendsTotal)
                {
                    ToggleSelectAllButton();
                }
            }
            m_TotalFriendInvitedText.text = string.Format(Language.Get("INVITE_NUMBER_SELECTED_TEXT"), m_FriendsSelected, m_FriendsTotal);
        }

        private void InviteButtonSelected()
        {
            AudioController.Play("sfxBtnClick");

            // The ids go to Facebook. The name;pictureUrl keys have the same form that
            // UpdateInviteItemsGrid checks, and they wait in m_FriendsToInvite until the server
            // answers.
            List<string> ids = new List<string>();
            m_FriendsToInvite = new List<string>();
            for (int i = 0; i < m_friendItems.Count; i++)
            {
                if (m_friendItems[i].IsSelected)
                {
                    ids.Add(m_friendItems[i].FriendInviteId);
                    m_FriendsToInvite.Add(m_friendItems[i].FriendName + ";" + m_friendItems[i].FriendPicUrl);
                }
            }

            SendInviteMetric(ids.Count);

            FacebookHelper.InviteFriends(ids, InviteCallback);

        }

        private void TestInviteWithoutServer()
        {
            // Records the pending friends and closes without any Facebook or server call.
            UpdateFriendsInvited(m_FriendsToInvite);
            CloseButtonClicked();

            m_FriendsToInvite = null;
        }

        private void InviteCallback(bool success, List<string> ids)
        {
            if (success)
            {
                var numFriendsInvited = Singleton<SocialDataManager>.instance.NumberOfFriendsInvitedToday();
                // allInvited is true when this batch completes the list: with 8 friends invited
                // today, 2 new ids and 10 friends in all, 8 + 2 equals 10.
                var allInvited = ((numFriendsInvited + ids.Count) == m_InvitableFriendsList.Count);
                StartCoroutine(Singleton<Client>.instance.InviteFriend(GameManager.instance.localUser.id, ids, allInvited, ServerInviteCallback));
            }
            else
            {
                // A failed Facebook invite records nothing.
                m_FriendsToInvite = null;
            }
        }

        private void ServerInviteCallback(InvitePayload requestPayload, InvitePayload responsePayload)
        {
            // Friends are recorded from the locally held keys, not from the response. If this
            // batch invites everyone and the grid was showing, UpdateFriendsInvited has already
            // switched to the all-invited screen, and the panel stays open there.
            if ((responsePayload != null) && responsePayload.targets.Count > 0)
            {
                UpdateFriendsInvited(m_FriendsToInvite);
                if (!m_AllInvited)
                {
                    CloseButtonClicked();
                }
            }

            // Pending keys are dropped after every response, including null or empty ones.
            m_FriendsToInvite = null;
        }

        private void AllInvitedColletClicked()
        {
            UpdateReward();
            CloseButtonClicked();
        }

        private void UpdateReward()
        {
            // Passes the current m_AllInvited flag to SocialDataManager and saves at once.
            Singleton<SocialDataManager>.instance.UpdateRewardCollected(m_AllInvited);
            Singleton<SocialDataManager>.instance.Save();
        }

        private void ConnectToFBClicked()
        {
            // Closes the invite window before the Facebook connection starts.
            Close();
            GameManager.instance.ConnectToFB();
        }

        private void SadUserWithNoFriends(bool hasPermisions)
        {
            // Once this text is shown, ShowPanel picks the grid canvas for a user who is not
            // logged in; a missing permission replaces its message.
            m_NoFriendsText.SetActive(true);
            if (!hasPermisions)
            {
                var text = m_NoFriendsText.GetComponent<Text>();
                text.text = Language.Get("INVITE_NO_FRIENDS_PERMISIONS_TEXT");
            }
            m_TotalFriendInvitedText.gameObject.SetActive(false);
            m_InvitationSentSlider.gameObject.SetActive(false);
            m_InvitationSentText.gameObject.SetActive(false);
            m_InviteButton.interactable = false;
            m_SelectAllButton.interactable = false;
        }

        private void SendInviteMetric(int numFriends)
        {
            var screen = Singleton<UIManager>.instance.CurrentScreen;
            if (Singleton<UIManager>.instance.CurrentScreen != UIManager.Screen.Friend)
            {
                screen = UIManager.Screen.Menu;
            }

            List<string> options = new List<string>();
            options.Add("Game");
            options.Add(numFriends.ToString());
            Singleton<AnalyticsHelper>.instance.LogServer(screen, "Invitation_Send", options);
            Singleton<AnalyticsHelper>.instance.LogButton("Invitation_Send", screen.ToString(), AnalyticsHelper.Platform.Facebook);
        }

        private void UpdateFriendsInvited(List<string> friendsInvited)
        {
            // Each key is recorded and everything is saved once after the loop; a null list only
            // refreshes the grid and counters.
            if (friendsInvited != null)
            {
                for (int i = 0; i < friendsInvited.Count; i++)
                {
                    Singleton<SocialDataManager>.instance.UpdateSocialData(friendsInvited[i]);
                }
                Singleton<SocialDataManager>.instance.Save();
            }

            UpdateInviteItemsGrid(m_InvitableFriendsList);

            var socialDataManager = Singleton<SocialDataManager>.instance;
            var sentCount = socialDataManager.NumberOfFriendsInvitedToday();
            m_InvitationSentText.text = string.Format(Language.Get("INVITE_NUMBER_INVITED_TEXT"), sentCount, m_InvitableFriendsList.Count);
            m_InvitationSentSlider.maxValue = m_InvitableFriendsList.Count;
            m_InvitationSentSlider.value = sentCount;

            // All are invited when today's count equals the list size, which also holds for an
            // empty list with no invites sent.
            m_AllInvited = sentCount == m_InvitableFriendsList.Count;

            // Switches to the all-invited screen only while the grid canvas is visible.
            if (gameObject.activeSelf && m_InviteCanvas.activeSelf)
            {
                if(m_AllInvited)
                {
                    ShowAllInvitedPanel(true);
                }
            }
        }

        private void UpdateInviteItemsGrid(List<object> friends)
        {
            // Inactive children are included, so every pooled item is hidden and can be reused in
            // the rebuild.
            var inviteItems = m_GridLayout.transform.GetComponentsInChildren<InviteItem>(true);
            int i = 0;
            for (i = 0; i < inviteItems.Length; i++)
            {
                inviteItems[i].gameObject.SetActive(false);
            }
            m_friendItems.Clear();

            string friendId;
            string friendName;
            string friendPicUrl;
            int totalFriends = 0;
            i = 0;
            InviteItem item = null;

            List<string> invitableFriends = new List<string>();
            for (i = 0; i < friends.Count; i++)
            {
                // Each entry must be a Dictionary with id and name: a missing key throws
                // KeyNotFoundException and any other entry type throws InvalidCastException.
                var friend = (Dictionary<string, object>)friends[i];
                friendId = friend["id"].ToString();
                friendName = friend["name"].ToString();
                friendPicUrl = FacebookHelper.GetPictureUrl(friend);

                // Every friend's key goes into the invitable list given to SocialDataManager, but
                // only friends not invited today get a grid item.
                invitableFriends.Add(friendName + ";" + friendPicUrl);

                if (!Singleton<SocialDataManager>.instance.IsFriendInvitedToday(friendName + ";" + friendPicUrl))
                {
                    // Pooled items are chosen by the friend's position in the list, so a friend at
                    // position 4 gets pooled item 4 if it exists and a new prefab instance
                    // otherwise. Reparenting with worldPositionStays false keeps the prefab's
                    // local layout.
                    item = i < inviteItems.Length ? inviteItems[i] : Instantiate(m_InviteFriendPrefab);
                    item.Create(friendName, friendId, friendPicUrl, InviteItemClicked);
                    item.gameObject.SetActive(true);

                    m_friendItems.Add(item);
                    item.transform.SetParent(m_GridLayout.transform, false);
                    m_GridLayout.SetLayoutVertical();
                    totalFriends++;
                }
            }
            Singleton<SocialDataManager>.instance.UpdateInvitableList(invitableFriends);
            // The total counts only the shown items, and AllSelected and the count text compare
            // against it.
            m_FriendsTotal = totalFriends;
        }
    }
}
