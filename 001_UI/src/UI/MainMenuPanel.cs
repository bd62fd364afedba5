/*
 * Drives the slide-out main menu: it hooks each menu button to a handler while enabled and keeps
 * an open/closed flag that only AnimateSlide changes. Each handler plays a click sound, logs
 * analytics tagged with UIManager.CurrentScreen, sets the new screen, and usually toggles the
 * slide by passing the negated flag. Buttons that change place start a coroutine that waits for a
 * CameraController path animation. When the menu opens, the screen it covered is saved in
 * m_LastScreen and is restored when it closes. A static coin-change event recounts upgradable town
 * items to refresh two badge displays.
 */
using Core;
using Facebook;
using System.Collections;
using System.Collections.Generic;
using Town;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI
{
    /// <summary>
    /// Inherits Awake, OnEnable, OnDisable and OnDestroy from UserInfoScreen and calls the base
    /// version first in each override, so the base setup runs before this panel's own setup.
    /// </summary>
    public class MainMenuPanel : UserInfoScreen
    {
        /// <summary>
        /// Shown while the menu is open and hidden when it closes; AnimateSlide is the only place
        /// that sets it.
        /// </summary>
        [SerializeField] Button m_Disabling;

        /// <summary>
        /// Receives the downloaded avatar, or GameManager's default avatar when the download
        /// returns nothing.
        /// </summary>
        [SerializeField, Header("User Profile")] Image m_UserAvatarImage;
        [SerializeField] Button m_EditProfileButton;
        /// <summary>
        /// Filled by SetUserName, which also makes sure the font has glyphs for the name.
        /// </summary>
        [SerializeField] Text m_UserNameText; 

        /// <summary>
        /// Hooked up in OnEnable; every click goes through TabButtonClicked, which logs the menu
        /// metric and then toggles the slide.
        /// </summary>
        [SerializeField, Header("Menu Animation")] Button m_TabButton;

        /// <summary>
        /// Its parent object is the badge container: UserCoinsChanged shows it with the count when
        /// the count changes to a positive value and hides it when the count is zero.
        /// </summary>
        [SerializeField, Header("Upper Info")] TMPro.TextMeshProUGUI m_BadgeText;

        /// <summary>
        /// Each of these buttons gets its click handler in OnEnable and loses it in OnDisable; the
        /// pointer-down/up methods near the end scale their contents.
        /// </summary>
        [SerializeField, Header("Menu Buttons")] Button m_PlayButton;
        [SerializeField] Button m_MyLandButton;
        [SerializeField] Button m_WorldButton;
        [SerializeField] Button m_CollectionsButton;
        [SerializeField] Button m_NewsButton;
        [SerializeField] Button m_LeaderboardsButton;
        [SerializeField] Button m_StoreButton;
        [SerializeField] Button m_LotteryButton;
        [SerializeField] Button m_InviteFriendsButton;
        [SerializeField] Button m_OptionsButton;

        /// <summary>
        /// Used only by RefreshGameServicesPanel.
        /// </summary>
        [SerializeField, Header("Menu Buttons")] GameServicesPanel m_GameServicePanel;

        /// <summary>
        /// Holds the screen the menu was opened over. Opening the menu saves it here, and closing
        /// the menu writes it back to UIManager.CurrentScreen. When it is Collection, closing first
        /// changes it to Town.
        /// </summary>
        private UIManager.Screen m_LastScreen;

		/// <summary>
		/// Loaded once in Awake from the Resources "Badge" prefab; stays null if that resource or
		/// its Badge component is missing.
		/// </summary>
		private Badge m_BadgePrefab;

		/// <summary>
		/// A copy of the prefab placed under the collections button. It is null when the prefab
		/// could not be loaded, so UserCoinsChanged checks it before use.
		/// </summary>
		private Badge m_CollectionsBadge;

		/// <summary>
		/// The menu's open state. Only AnimateSlide sets it, and most callers pass !m_IsOpened, so
		/// each call flips it.
		/// </summary>
		private bool m_IsOpened;

        /// <summary>
        /// The upgradable-item count from the last UserCoinsChanged call, starting at 0. A metric
        /// is sent only when the new count differs from it, so a first count of 0 sends nothing and
        /// a first count of 3 sends one.
        /// </summary>
        private int m_NumLastAvailableItems;


        /// <summary>
        /// Sets up the collections badge once per panel, not once per enable, so repeated enabling
        /// never creates extra badge copies.
        /// </summary>
        protected override void Awake() {
            base.Awake();

            GameObject newBadgeGO = Resources.Load<GameObject>("Badge");
            if (newBadgeGO) {
                m_BadgePrefab = newBadgeGO.GetComponent<Badge>();
            }

            if (m_BadgePrefab) {
                m_CollectionsBadge = Instantiate<Badge>(m_BadgePrefab);
                // Passing false for worldPositionStays keeps the prefab's own local position and
                // scale relative to the button instead of its world placement.
                m_CollectionsBadge.transform.SetParent(m_CollectionsButton.transform, false);
            }
        }

        /// <summary>
        /// Adds the click handlers every time the panel is enabled; OnDisable takes the runtime
        /// listeners off again so enable/disable cycles do not add duplicate handlers to the same
        /// buttons.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
           
            m_TabButton.AddListener(TabButtonClicked);
            m_PlayButton.onClick.AddListener(PlayButtonClicked);
            m_MyLandButton.onClick.AddListener(MyLandButtonClicked);
            m_CollectionsButton.onClick.AddListener(CollectionButtonClicked);
            m_WorldButton.onClick.AddListener(WorldButtonClicked);
            m_NewsButton.onClick.AddListener(NewsButtonClicked);
            m_LeaderboardsButton.onClick.AddListener(LeaderboardsButtonClicked);
            m_StoreButton.onClick.AddListener(StoreButtonClicked);
            m_LotteryButton.onClick.AddListener(LotteryButtonClicked);
            m_EditProfileButton.onClick.AddListener(EditProfileButtonClicked);
            m_InviteFriendsButton.onClick.AddListener(InviteFriendsButtonClicked);
            m_OptionsButton.onClick.AddListener(OptionsButtonClicked);

            // Subscribed on each enable but unsubscribed only in OnDestroy; the earlier
            // subscription is dropped first, so it is held once.
            UIManager.OnUserCoinsChanged -= UserCoinsChanged;
            UIManager.OnUserCoinsChanged += UserCoinsChanged;
        }        


		/// <summary>
		/// Removes every runtime listener from each button's onClick, including any added elsewhere
		/// while the panel was enabled.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();
			m_TabButton.onClick.RemoveAllListeners();
			m_PlayButton.onClick.RemoveAllListeners();
			m_MyLandButton.onClick.RemoveAllListeners();
			m_CollectionsButton.onClick.RemoveAllListeners();
			m_WorldButton.onClick.RemoveAllListeners();
			m_NewsButton.onClick.RemoveAllListeners();
			m_LeaderboardsButton.onClick.RemoveAllListeners();
			m_StoreButton.onClick.RemoveAllListeners();
			m_LotteryButton.onClick.RemoveAllListeners();
			m_EditProfileButton.onClick.RemoveAllListeners();
            m_InviteFriendsButton.onClick.RemoveAllListeners();
			m_OptionsButton.onClick.RemoveAllListeners();
		}

        /// <summary>
        /// Unsubscribing here matters because OnUserCoinsChanged is static: without it the event
        /// would still point at this panel after it is destroyed.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();

            UIManager.OnUserCoinsChanged -= UserCoinsChanged;
        }


		/// <summary>
		/// When showing the menu it first refreshes the badges using the local user's coin count.
		/// The handler ignores the coin value and recounts upgradable items, so the badges match
		/// the town state before the panel appears.
		/// </summary>
		public void SetActiveMenu(bool active)
		{
			if (active)
				UserCoinsChanged(GameManager.instance.localUser.coins);
			gameObject.SetActive(active);
		}

		/// <summary>
		/// Does the same as a tab click, so it also plays the click sound, logs the menu metric and
		/// flips the open state.
		/// </summary>
		public void FinishAnimation()
        {
            TabButtonClicked();
        }

        /// <summary>
        /// Asks the dynamic font to add the name's glyphs at this size and style, then tells the
        /// Text that its font texture changed. This makes characters the font has not yet drawn
        /// appear instead of leaving blanks.
        /// </summary>
        public void SetUserName(string userName)
        {
            m_UserNameText.text = userName;
            m_UserNameText.font.RequestCharactersInTexture(m_UserNameText.text, m_UserNameText.fontSize, m_UserNameText.fontStyle);
            m_UserNameText.FontTextureChanged();
        }

        /// <summary>
        /// The avatar loads asynchronously, so the name shows at once and the picture arrives
        /// later.
        /// </summary>
        public void SetUserInfo(string userName, string pictureUrl)
        {
            SetUserName(userName);
            StartCoroutine(DownloadUserAvatarImage(pictureUrl));
        }

        public void SetUserAvatar(Sprite avatar)
        {
            m_UserAvatarImage.sprite = avatar;
        }

        /// <summary>
        /// The download coroutine runs on UIManager's instance and this coroutine waits for it.
        /// When the image field is null, nothing is fetched at all. A null result from
        /// Util.GetPicture puts the default avatar in place, so a failed download never leaves the
        /// previous user's picture showing.
        /// </summary>
        public IEnumerator DownloadUserAvatarImage(string avatarUrl)
        {
            if (m_UserAvatarImage != null)
            {
                yield return UIManager.instance.StartCoroutine(Util.GetPicture(avatarUrl, delegate (Sprite result) {
                    if (result != null)
                    {
                        m_UserAvatarImage.sprite = result;
                    }
                    else
                    {
                        m_UserAvatarImage.sprite = GameManager.instance.defaultAvatar;
                    }
                }));
            }
        }

        public void SetDefaultUserAvatar()
        {
            m_UserAvatarImage.sprite = GameManager.instance.defaultAvatar;
        }

        /// <summary>
        /// Must run before AnimateSlide flips m_IsOpened, because this method uses the flag as it
        /// was before the click. The opening branch logs whether any town item can be upgraded
        /// ("Badge" or "NoBadge") and then switches to the Menu screen. The closing branch logs by
        /// the saved screen and restores it. A saved DR screen logs nothing here but is still
        /// restored.
        /// </summary>
        public void TabButtonMetric()
        {
            //metrics

            if (!m_IsOpened) //entrando no menu
            {
                Metrics.AnalyticsHelper.instance.LogButton("Menu", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);

                List<string> event_names = new List<string>();
                if (TownManager.instance.AvailableItemsToUpgrade() > 0)
                {
                    event_names.Add("Badge");

                }
                else
                {
                    event_names.Add("NoBadge");
                }


                Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Menu", event_names);

                m_LastScreen = UIManager.instance.CurrentScreen;// guarda a tela que utilizamos para depois saber pra onde voltar
                UIManager.instance.CurrentScreen = UIManager.Screen.Menu;
            }
            else //saindo do menu
            {
                // A saved Collection screen becomes Town here, so the Town check below also runs
                // and closing the menu goes back to Town, not to the collection.
                if (m_LastScreen == UIManager.Screen.Collection)
                {                       
                    Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Town", null);
                    m_LastScreen = UIManager.Screen.Town;
                }

                if (m_LastScreen == UIManager.Screen.Town)
                {
                    Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Town", null);
                }

                if (m_LastScreen == UIManager.Screen.Wheel)
                {
                    Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Wheel", null);
                }

                UIManager.instance.CurrentScreen = m_LastScreen;
            }
        }

        /// <summary>
        /// The order matters: the metric reads the open state before AnimateSlide changes it.
        /// </summary>
        private void TabButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            TabButtonMetric();
            AnimateSlide(!m_IsOpened);
        }

        /// <summary>
        /// Another public way in, with the same sound, metric and toggle as a tab click.
        /// </summary>
        public void Toggle()
		{
            TabButtonClicked();
		}

		/// <summary>
		/// Applies the open/closed state to the blocker object, the flag, the sound and the shared
		/// animator's "OpenMenu" bool. Opening also refreshes the user name and energy name. The
		/// inventory check runs on both opening and closing, so any open inventory is closed
		/// whenever the camera is in the "Island" state.
		/// </summary>
		public void AnimateSlide(bool open)
		{
			m_Disabling.gameObject.SetActive(open);
			m_IsOpened = open;
			if (open)
			{
				SetUserName(GameManager.instance.localUser.name);
				// Auto rebuild energy name
				Manager.EnergyManager.instance.ForceRebuildName();
			}

			if (CameraController.instance.currentState == "Island" && UIManager.instance.InventoryState())
				UIManager.instance.ToggleInventory(false);
			if (open)
				AudioController.Play("sfxFold");
			else
				AudioController.Play("sfxUnfold");
			UIManager.instance.animator.SetBool("OpenMenu", open);
		}

		/// <summary>
		/// Recounts upgradable items through TownManager rather than using the coin value. Trace
		/// for counts 0, 3, 3, 0: the first 0 changes nothing; 3 sends "3" and shows "3"; the
		/// second 3 sends nothing and leaves the text as is; the final 0 sends "0" and hides the
		/// container. The collections badge gets the count on every call.
		/// </summary>
		private void UserCoinsChanged(int newCoins)
        {
            int numAvailables = Town.TownManager.instance.AvailableItemsToUpgrade();

            if (m_CollectionsBadge)
			{
				m_CollectionsBadge.Set(numAvailables);
			}

			if (m_NumLastAvailableItems != numAvailables)
            {
                SendServerBadgeMetric(numAvailables);

                if (numAvailables > 0)
                {                    
                    m_BadgeText.transform.parent.gameObject.SetActive(true);
                    m_BadgeText.text = numAvailables.ToString();
                }
			}

            m_NumLastAvailableItems = numAvailables;

            // Hiding is checked on every call, apart from the change test, so a count of zero
            // always hides the container.
            if (numAvailables == 0)
            {
                m_BadgeText.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sends the count as the only variable of a "Can_Buy_Something" server event, tagged with
        /// the current screen.
        /// </summary>
        private void SendServerBadgeMetric(int numAvailables)
        {
            List<string> variables = new List<string>();

            variables.Add(numAvailables.ToString());

            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Can_Buy_Something", variables);
        }

        /// <summary>
        /// Picks one of three paths from the camera state. From "DailyReward" the screen becomes
        /// Wheel and the camera returns, without toggling the menu. From any state other than
        /// "Wheel" the camera animates along path 1. When already at "Wheel" only the metrics and
        /// the menu toggle run.
        /// </summary>
        private void PlayButtonClicked()
        {
            AudioController.Play("sfxBtnClick");

            if (CameraController.instance.currentState == "DailyReward")
            {
                UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
                CameraController.instance.ReturnToWheelFromDailyReward();
            }
            else if (CameraController.instance.currentState != "Wheel")
            {
                StartCoroutine(PlayClicked());
            }
            else
            {
                AlreadyInTheWheel();
            }
        }

        /// <summary>
        /// Same logging and screen change as PlayClicked but no camera move, because the camera is
        /// already at the wheel.
        /// </summary>
        private void AlreadyInTheWheel()
        {
            Metrics.AnalyticsHelper.instance.LogButton("Wheel", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Wheel", null);
            UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;// UIManager.Screen.Wheel

            AnimateSlide(!m_IsOpened);
        }

        /// <summary>
        /// Both metrics are logged before CurrentScreen is overwritten, so they record the screen
        /// the player left. This order is the same in every transition method.
        /// </summary>
        private IEnumerator PlayClicked()
        {
            Metrics.AnalyticsHelper.instance.LogButton("Wheel", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Wheel", null);
            UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;// UIManager.Screen.Wheel

            yield return StartCoroutine(AnimateCamera(1));
        }

		/// <summary>
		/// Same three-way choice as the Play button, keyed on "Island". Leaving "DailyReward" uses
		/// camera path 12; any other state uses path 0.
		/// </summary>
		private void MyLandButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            if (CameraController.instance.currentState != "Island")
            {
                if (CameraController.instance.currentState == "DailyReward")
                {
                    StartCoroutine(MyLandClickedFromDR());
                }
                else
                {
                    StartCoroutine(MyLandClicked());
                }
            }
            else
            {
                AlreadyInTown();
            }
        }

        /// <summary>
        /// The camera is already on the island, so only the metrics, the Town screen and the menu
        /// toggle run.
        /// </summary>
        private void AlreadyInTown()
        {
            Metrics.AnalyticsHelper.instance.LogButton("Town", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Town", null);
            UIManager.instance.CurrentScreen = UIManager.Screen.Town;

            AnimateSlide(!m_IsOpened);
        }

        private IEnumerator MyLandClicked()
        {
            Metrics.AnalyticsHelper.instance.LogButton("Town", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Town", null);
            UIManager.instance.CurrentScreen = UIManager.Screen.Town;

            yield return StartCoroutine(AnimateCamera(0));
        }

        /// <summary>
        /// Differs from MyLandClicked only in its camera path (12 instead of 0).
        /// </summary>
        private IEnumerator MyLandClickedFromDR()
        {
            Metrics.AnalyticsHelper.instance.LogButton("Town", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Town", null);
            UIManager.instance.CurrentScreen = UIManager.Screen.Town;

            yield return StartCoroutine(AnimateCamera(12));
        }

        /// <summary>
        /// Logs the World push and then opens the map through the transition helper below.
        /// </summary>
        private void WorldButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "World", null);
            Metrics.AnalyticsHelper.instance.LogButton("World", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
            OpenProgressionMap();
        }

        /// <summary>
        /// From "Island" the collection shop opens at once. From "DailyReward" the camera goes
        /// along path 12 and the inventory is not opened. From any other state it goes along path 0
        /// and the inventory opens afterwards.
        /// </summary>
        private void CollectionButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            if (CameraController.instance.currentState != "Island")
            {
                if (CameraController.instance.currentState == "DailyReward")
                {
                    StartCoroutine(CollectionClickedFromDR());
                }
                else
                {
                    StartCoroutine(CollectionClicked());
                }

            }
            else
            {
                OpenCollectionShop();
            }
        }

        /// <summary>
        /// Only plays the sound and logs; the menu stays as it is and no screen changes.
        /// </summary>
        private void NewsButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "News_Push", null);
            Metrics.AnalyticsHelper.instance.LogButton("News", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
        }

        /// <summary>
        /// Only plays the sound and logs; the menu stays open and the screen is unchanged.
        /// </summary>
        private void LeaderboardsButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Leaderboards_Push", null);
            Metrics.AnalyticsHelper.instance.LogButton("Leaderboards", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
        }

        /// <summary>
        /// Only plays the sound and logs a button event; unlike the other handlers it sends no
        /// server event.
        /// </summary>
        private void StoreButtonClicked()
        {
            AudioController.Play("sfxBtnClick");

            Metrics.AnalyticsHelper.instance.LogButton("Store", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
        }

        /// <summary>
        /// Switches to the DR screen and toggles the menu. The camera is sent to the daily reward
        /// only when it is not already there, so a second press does not start the move again.
        /// </summary>
        private void LotteryButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "DR", null);
            Metrics.AnalyticsHelper.instance.LogButton("DReward", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
            UIManager.instance.CurrentScreen = UIManager.Screen.DR;
            AnimateSlide(!m_IsOpened);
            if (CameraController.instance.currentState != "DailyReward")
                CameraController.instance.GoToDailyRewardFromWheel();
        }

        /// <summary>
        /// Only plays the sound and logs; no profile screen is opened from here.
        /// </summary>
        private void EditProfileButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Edit_Profile", null);
            Metrics.AnalyticsHelper.instance.LogButton("EditProfile", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
           
        }

        /// <summary>
        /// Logs and then delegates to InviteFriendsClicked, which runs the menu metric and the
        /// toggle.
        /// </summary>
        private void InviteFriendsButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Invite_Friends_Push", null);
            Metrics.AnalyticsHelper.instance.LogButton("Friends", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
            InviteFriendsClicked();
        }

        /// <summary>
        /// Only plays the sound and logs; the menu stays as it is.
        /// </summary>
        private void OptionsButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Options_Push", null);
            Metrics.AnalyticsHelper.instance.LogButton("Options", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
        }

        #region Menu Button Screen Transition

        /// <summary>
        /// After the camera path ends, a fixed two-second wait comes before the inventory is shown
        /// and opened.
        /// </summary>
        private IEnumerator CollectionClicked()
        {
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Collection", null);
            Metrics.AnalyticsHelper.instance.LogButton("CollectionOpened", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
            UIManager.instance.CurrentScreen = UIManager.Screen.Collection;// UIManager.Screen.Collection

            yield return StartCoroutine(AnimateCamera(0));
            yield return new WaitForSeconds(2.0f);
            UIManager.instance.ShowInventory();
            UIManager.instance.OpenInventory();
        }

        /// <summary>
        /// Unlike CollectionClicked, this path opens no inventory after the camera arrives.
        /// </summary>
        private IEnumerator CollectionClickedFromDR()
        {
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Collection", null);
            Metrics.AnalyticsHelper.instance.LogButton("CollectionOpened", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
            UIManager.instance.CurrentScreen = UIManager.Screen.Collection;// UIManager.Screen.Collection

            yield return StartCoroutine(AnimateCamera(12));
        }

        /// <summary>
        /// AnimateSlide runs before the inventory is shown. Because AnimateSlide closes an open
        /// inventory while the camera is at "Island", reversing these lines would close the
        /// inventory that was just opened.
        /// </summary>
        private void OpenCollectionShop()
        {
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Collection", null);
            Metrics.AnalyticsHelper.instance.LogButton("CollectionOpened", UIManager.instance.CurrentScreen.ToString(), Metrics.AnalyticsHelper.Platform.Facebook);
            UIManager.instance.CurrentScreen = UIManager.Screen.Collection;// UIManager.Screen.Collection

            AnimateSlide(!m_IsOpened);
            UIManager.instance.ShowInventory();
            UIManager.instance.OpenInventory();
        }

        /// <summary>
        /// Toggles the menu first, then shows the map panel.
        /// </summary>
        private void OpenProgressionMap()
        {
            AnimateSlide(!m_IsOpened);
            UIManager.instance.ShowMapPanel();
        }

        #endregion Menu Button Screen Transition

        /// <summary>
        /// Toggles the menu at once, then waits until CameraController finishes the given path, so
        /// callers that wait on this coroutine continue only after the camera stops.
        /// </summary>
        private IEnumerator AnimateCamera(int pathId)
        {
            AnimateSlide(!m_IsOpened);
            yield return StartCoroutine(CameraController.instance.Animate(pathId));
        }

        /// <summary>
        /// Unlike the other buttons, this one runs TabButtonMetric before toggling. Closing the
        /// menu here therefore logs by the saved screen and restores it, and opening it saves the
        /// current screen.
        /// </summary>
        private void InviteFriendsClicked()
        {
            TabButtonMetric();
            AnimateSlide(!m_IsOpened);
            UIManager.instance.SetActiveInviteFriendsUI(true);
        }

		/// <summary>
		/// Scales the Play button's text and image to 95% while pressed. GetComponentInChildren
		/// also searches the button's own object, so the Image found may be the button's
		/// background. Nothing is scaled when no text child exists.
		/// </summary>
		public void BtnPlayOnPointerDown()
		{
			TMPro.TextMeshProUGUI btTextChild = m_PlayButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_PlayButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(.95f, .95f, .95f);
				m_ButtonImage.transform.localScale = new Vector3(.95f, .95f, .95f);

			}

		}

		/// <summary>
		/// Sets the same two objects back to full scale when the press ends.
		/// </summary>
		public void BtnPlayOnPointerUp()
		{
			TMPro.TextMeshProUGUI btTextChild = m_PlayButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_PlayButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(1f, 1f, 1f);
				m_ButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);

			}
		}

		/// <summary>
		/// Same press effect for the My Land button.
		/// </summary>
		public void BtnMyLandOnPointerDown()
		{
			TMPro.TextMeshProUGUI btTextChild = m_MyLandButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_MyLandButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(.95f, .95f, .95f);
				m_ButtonImage.transform.localScale = new Vector3(.95f, .95f, .95f);

			}
		}

		public void BtnMyLandOnPointerUp()
		{
			TMPro.TextMeshProUGUI btTextChild = m_MyLandButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_MyLandButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(1f, 1f, 1f);
				m_ButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}

		/// <summary>
		/// Same press effect for the World button.
		/// </summary>
		public void BtnWorldOnPointerDown()
		{
			TMPro.TextMeshProUGUI btTextChild = m_WorldButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_WorldButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(.95f, .95f, .95f);
				m_ButtonImage.transform.localScale = new Vector3(.95f, .95f, .95f);

			}
		}

		public void BtnWorldOnPointerUp()
		{
			TMPro.TextMeshProUGUI btTextChild = m_WorldButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_WorldButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(1f, 1f, 1f);
				m_ButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}

		/// <summary>
		/// The "Shop" pair acts on the collections button.
		/// </summary>
		public void BtnShopOnPointerDown()
		{
			TMPro.TextMeshProUGUI btTextChild = m_CollectionsButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_CollectionsButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(.95f, .95f, .95f);
				m_ButtonImage.transform.localScale = new Vector3(.95f, .95f, .95f);

			}
		}

		public void BtnShopOnPointerUp()
		{
			TMPro.TextMeshProUGUI btTextChild = m_CollectionsButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_CollectionsButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(1f, 1f, 1f);
				m_ButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);

			}
		}

		/// <summary>
		/// Same press effect for the News button.
		/// </summary>
		public void BtnNewsOnPointerDown()
		{
			TMPro.TextMeshProUGUI btTextChild = m_NewsButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_NewsButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(.95f, .95f, .95f);
				m_ButtonImage.transform.localScale = new Vector3(.95f, .95f, .95f);

			}
		}

		public void BtnNewsOnPointerUp()
		{
			TMPro.TextMeshProUGUI btTextChild = m_NewsButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_NewsButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(1f, 1f, 1f);
				m_ButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);

			}
		}

		/// <summary>
		/// The "Rankings" pair acts on the leaderboards button.
		/// </summary>
		public void BtnRankingsOnPointerDown()
		{
			TMPro.TextMeshProUGUI btTextChild = m_LeaderboardsButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_LeaderboardsButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(.95f, .95f, .95f);
				m_ButtonImage.transform.localScale = new Vector3(.95f, .95f, .95f);

			}
		}

		public void BtnRankingsOnPointerUp()
		{
			TMPro.TextMeshProUGUI btTextChild = m_LeaderboardsButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_LeaderboardsButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(1f, 1f, 1f);
				m_ButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}

		/// <summary>
		/// The "BuyCoins" pair acts on the store button.
		/// </summary>
		public void BtnBuyCoinsOnPointerDown()
		{
			TMPro.TextMeshProUGUI btTextChild = m_StoreButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_StoreButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(.95f, .95f, .95f);
				m_ButtonImage.transform.localScale = new Vector3(.95f, .95f, .95f);
			}
		}

		public void BtnBuyCoinsOnPointerUp()
		{
			TMPro.TextMeshProUGUI btTextChild = m_StoreButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_StoreButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(1f, 1f, 1f);
				m_ButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);
			}

		}

		/// <summary>
		/// Same press effect for the lottery button.
		/// </summary>
		public void BtnLotteryOnPointerDown()
		{
			TMPro.TextMeshProUGUI btTextChild = m_LotteryButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_LotteryButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(.95f, .95f, .95f);
				m_ButtonImage.transform.localScale = new Vector3(.95f, .95f, .95f);
			}
		}

		public void BtnLotteryOnPointerUp()
		{
			TMPro.TextMeshProUGUI btTextChild = m_LotteryButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_LotteryButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(1f, 1f, 1f);
				m_ButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}

		/// <summary>
		/// Same press effect for the invite-friends button.
		/// </summary>
		public void BtnInviteOnPointerDown()
		{
			TMPro.TextMeshProUGUI btTextChild = m_InviteFriendsButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_InviteFriendsButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(.95f, .95f, .95f);
				m_ButtonImage.transform.localScale = new Vector3(.95f, .95f, .95f);

			}
		}

		public void BtnInviteOnPointerUp()
		{
			TMPro.TextMeshProUGUI btTextChild = m_InviteFriendsButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_InviteFriendsButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(1f, 1f, 1f);
				m_ButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);

			}
		}

		/// <summary>
		/// Same press effect for the options button.
		/// </summary>
		public void BtnOptionsOnPointerDown()
		{
			TMPro.TextMeshProUGUI btTextChild = m_OptionsButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_OptionsButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(.95f, .95f, .95f);
				m_ButtonImage.transform.localScale = new Vector3(.95f, .95f, .95f);

			}
		}

		public void BtnOptionsOnPointerUp()
		{
			TMPro.TextMeshProUGUI btTextChild = m_OptionsButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Image m_ButtonImage = m_OptionsButton.GetComponentInChildren<Image>();

			if (btTextChild != null)
			{
				btTextChild.transform.localScale = new Vector3(1f, 1f, 1f);
				m_ButtonImage.transform.localScale = new Vector3(1f, 1f, 1f);

			}
		}

        /// <summary>
        /// Passes the refresh straight to the serialized game services panel; it needs
        /// m_GameServicePanel to be assigned.
        /// </summary>
        public void RefreshGameServicesPanel()
		{
            m_GameServicePanel.Refresh();
		}
	}
}
