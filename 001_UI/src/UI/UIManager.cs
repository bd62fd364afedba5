/*
 * Acts as the singleton hub for the game's UI: it holds serialized references to the panels and
 * forwards calls from game code to them, so callers reach panels through UIManager.instance. User
 * stats reach the screen in two ways. Coins, level, energy and a User via OnNewFatCatReceived are
 * published through static events that displays such as UserInfoScreen subscribe to, while
 * shields, name and avatar go straight to the HUD or main menu panel. Every assignment to
 * CurrentScreen logs the screen name to analytics. The m_ShouldActivateUI flag gates HUD, main
 * menu and navigation activation, and the wheel/town switches are skipped on mobile platforms.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using Core;
using Messages;

using System.Collections.Generic;

using Metrics;
using Prime31.ZestKit;

namespace UI
{
    /// <summary>
    /// Handles the navigation through Wheel, Menu (PopUp) and Town screens. Also activates and deactivates the Menu Button.
    /// </summary>
    public class UIManager : Singleton<UIManager>
    {
        #region Actions

        /// <summary>
        /// Raised only by the Update* methods below, each of which checks for null first, so with
        /// no subscribers an update is dropped. Because these events are static, they keep
        /// subscribers referenced until those subscribers remove themselves.
        /// </summary>
        public static event Action<int> OnUserCoinsChanged;
        public static event Action<string> OnUserLevelChanged;
        public static event Action<int> OnUserRollsChanged;
        public static event Action<User> OnNewFatCatReceived;

        #endregion

        /// <summary>
        /// Members are logged by name through ToString in the CurrentScreen setter, so renaming one
        /// changes the string sent to analytics.
        /// </summary>
        public enum Screen
        {
            Wheel,
            Menu,
            Town,
            Attack,
            Steal,
            Collection,
            Shop,
            Revenge,
            Friend,
            Settings,
            News,
            Leaderboards,
			InviteFriends,
			PopUp,
            StealResult,
            AttackResult,
            TownCompleted,
            TownCmtedTrstion,
            Transition,
            SpinnerPopUp,
            CollectionPopUp,
            RateMyApp,
            ProgressionMap,
            VideoReward,
            FBPerks,
            VisitTown,
            Profile,
            DR,
            DRSBox,
            DRP,
            DRKeysPopUp,
        }
        #region EditorFields

        [SerializeField]
        private LoadingScreen m_LoadingScreen;
        [SerializeField]
        private NewGameScreen m_NewGameScreen;
        [SerializeField]
        private HudScreen m_HudScreen;
        [SerializeField]
        private NavigationPanel m_NavigationScreen;
        [SerializeField]
        private DailyRewardPanel m_DailyRewardScreen;
        [SerializeField]
        private PopupController m_PopupController;
        [SerializeField]
        private MainMenuPanel m_MainMenuScreen;
        [SerializeField]
        private AttackPanel m_AttackPanel;
        [SerializeField]
        private StealPanel m_StealPanel;
        [SerializeField]
        private InventoryPanel m_InventoryPanel;
        [SerializeField]
        private InvitePanel m_InviteFriendsPanel;
        [SerializeField]
        private TownCompletePanel m_TownCompletePanel;
        [SerializeField]
        private TownInfo m_TownInfoPanel;
        [SerializeField]
        private Image m_CatImage;
        [SerializeField]
        private Image m_ShieldsImage;
        /// <summary>
        /// When false, ActivateHud, ActivateMainMenu, ActivateHudAndMainMenu and SetNavigation
        /// return without touching their panels.
        /// </summary>
        [SerializeField]
        private bool m_ShouldActivateUI;
        [SerializeField]
        private IAPPopupPanel m_PurchasePopup;
        [SerializeField]
        private LoadingSpinnerPanel m_LoadingSpinnerPanel;
        [SerializeField]
        private RateAppPanel m_RateAppPanel;
        [SerializeField]
        private VideoRewardButton m_VideoRewardButton;
        [SerializeField]
        private MapPanel mapPanel;
        [SerializeField]
        private FBOnboardingPanel fbOnboardingPanel;
        [SerializeField]
        private GameObject m_SpinnerButton;
        #endregion

        #region State vars

        /// <summary>
        /// Filled in Awake from this GameObject; it stays null if there is no Animator component.
        /// </summary>
        private Animator m_Animator;
        private EventSystem eventSystem;

        /// <summary>
        /// Writing this field directly skips the analytics call in the CurrentScreen setter;
        /// HideInventory reads the field but writes through the property so the change is logged.
        /// </summary>
        private Screen currentScreen;
        #endregion

        #region Mono
        public bool shouldActivateUI
        {
            get
            {
                return m_ShouldActivateUI;
            }
            set
            {
                m_ShouldActivateUI = value;
            }
        }
        public InventoryPanel inventoryPanel
        {
            get
            {
                return m_InventoryPanel;
            }
        }

        public GameObject spinnerButton
        {
            get
            {
                return m_SpinnerButton;
            }
        }
        /// <summary>
        /// The setter logs on every assignment, including one that repeats the current value.
        /// </summary>
        public Screen CurrentScreen
        {
            get
            {
                return currentScreen;
            }

            set
            {
                currentScreen = value;

                AnalyticsHelper.instance.LogScreen(currentScreen.ToString(), AnalyticsHelper.Platform.Facebook);
            }
        }
        public Animator animator
        {
            get
            {
                return m_Animator;
            }
        }

        /// <summary>
        /// Runs the base singleton Awake before caching the Animator.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_Animator = GetComponent<Animator>();
        }
        #endregion

        #region Getters

        

        public LoadingScreen loadingScreen
        {
            get
            {
                return m_LoadingScreen;
            }
        }

        public NewGameScreen newGameScreen
        {
            get { return m_NewGameScreen; }
        }

        public PopupController PopupController
        {
            get
            {
                return m_PopupController;
            }
        }

        public NavigationPanel navigationPanel
        {
            get
            {
                return m_NavigationScreen;
            }
        }

        #endregion

        #region TownOwnerInfo

        public void TownInfoOpen(User user)
        {
            m_TownInfoPanel.Open(user);
        }

        public void TownInfoClose()
        {
            m_TownInfoPanel.Close();
        }

        #endregion

        #region General UI update
        /// <summary>
        /// Runs once login data is available. It hides the loading screen, then turns on the HUD,
        /// main menu and wheel UI, then pushes the user's stats through the update events.
        /// </summary>
        public void ActiveUI(LoginPayload loginResponse)
        {
            CurrentScreen = Screen.Wheel;
            // Active Wheel UI

            m_LoadingScreen.gameObject.SetActive(false);
            ActivateHud(true);

            // On WebGL the navigation panel is shown when there is no onboarding manager, or when
            // onboarding is active and has reached step 3. For example, step 2 keeps it hidden and
            // step 3 shows it. This SetActive does not check m_ShouldActivateUI, and on other
            // platforms the panel is left as it is.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                if(!OnboardingManager.instance || (OnboardingManager.instance.hasOnboarding && OnboardingManager.instance.currentStep >= 3))
                    m_NavigationScreen.gameObject.SetActive(true);
            }

            ActivateMainMenu(true);
            ActivateWheelUI();
            ActivateUserInfoUI(loginResponse);
        }

        /// <summary>
        /// The level event receives xp converted to a string, so a user with 1200 xp produces
        /// "1200". Shields bypass the events and go straight to the HUD.
        /// </summary>
        public void ActivateUserInfoUI(LoginPayload loginResponse)
        {
            UpdateUserCoins(loginResponse.user.coins);
            UpdateUserShield(loginResponse.user.shields);
            UpdateUserLevel(loginResponse.user.xp.ToString());
            UpdateFatCatData(loginResponse.stealMain);
        }
        #endregion

        #region PopUp

        /// <summary>
        /// Uses the localized OK label and no callbacks; stack is passed through unchanged to the
        /// popup controller.
        /// </summary>
        public void ShowBasicPopUp(string title, string text, bool stack = true)
        {
            m_PopupController.ShowPopup(title, text, Language.Get("OK_BUTTON"), null, null, stack);
        }

        public void ShowBasicPopUp(string title, string text, UnityAction closeCallback, UnityAction confirmCallback, bool stack = true)
        {
            m_PopupController.ShowPopup(title, text, Language.Get("OK_BUTTON"), closeCallback, confirmCallback, stack);
        }

        public void ShowBasicPopUp(string title, string text, string button, UnityAction closeCallback, UnityAction confirmCallback, bool stack = true)
        {
            m_PopupController.ShowPopup(title, text, button, closeCallback, confirmCallback, stack);
        }

        /// <summary>
        /// Closes the most recent popup through PopupController.ForceCloseLastPopUp.
        /// </summary>
        public void ForceCloseLastPopup()
        {
            m_PopupController.ForceCloseLastPopUp();
        }

        // Spins

        public void OpenSpinsPopup(int amount, string price, float time, UnityAction confirmCallback, UnityAction closeCallback = null)
        {
            m_PurchasePopup.OpenSpinsPopup(amount, price, time, confirmCallback, closeCallback);
        }

        /// <summary>
        /// The spins, coins and keys close methods all call Close on the same purchase panel, so
        /// any of them closes whichever purchase popup it is showing.
        /// </summary>
        public void CloseSpinsPopup()
        {
            m_PurchasePopup.Close();
        }

        // Coins

        public void OpenCoinsPopup(int amount, string price, UnityAction confirmCallback, UnityAction closeCallback = null)
        {
            m_PurchasePopup.OpenCoinsPopup(amount, price, confirmCallback, closeCallback);
        }

        public void CloseCoinsPopup()
        {
            m_PurchasePopup.Close();
        }

        // Keys

        public void OpenKeysPopup(int amount, string price, UnityAction confirmCallback, UnityAction closeCallback = null)
        {
            m_PurchasePopup.OpenKeysPopup(amount, price, confirmCallback, closeCallback);
        }

        public void CloseKeysPopup()
        {
            m_PurchasePopup.Close();
        }

        #endregion

        #region User Info

        /// <summary>
        /// Reads the coin count from GameManager's local user, so that user must already exist when
        /// this is called.
        /// </summary>
        public void UpdateUserCoins()
        {
            UpdateUserCoins(GameManager.instance.localUser.coins);
        }

        public void UpdateUserCoins(int newCoins)
        {
            if (OnUserCoinsChanged != null)
            {
                OnUserCoinsChanged(newCoins);
            }
        }

        /// <summary>
        /// Energy is published through the rolls event; listeners of OnUserRollsChanged receive the
        /// energy value.
        /// </summary>
        public void UpdateEnergy(int newEnergy)
        {
            if (OnUserRollsChanged != null)
            {
                OnUserRollsChanged(newEnergy);
            }
        }

        public void UpdateUserLevel()
        {
            UpdateUserLevel(GameManager.instance.localUser.xp.ToString());
        }

        public void UpdateUserLevel(string newLevel)
        {
            if (OnUserLevelChanged != null)
            {
                OnUserLevelChanged(newLevel);
            }
        }

        public void UpdateUserShield()
        {
            UpdateUserShield(GameManager.instance.localUser.shields);
        }

        /// <summary>
        /// Shields are not broadcast as an event; only the HUD screen is updated.
        /// </summary>
        public void UpdateUserShield(int shields)
        {
            m_HudScreen.UpdateUserShield(shields);
        }


        public void UpdateUserName(string name)
        {
            m_MainMenuScreen.SetUserName(name);
        }

        public void UpdateUserAvatar(Sprite avatar)
        {
            m_MainMenuScreen.SetUserAvatar(avatar);
        }

        /// <summary>
        /// The download coroutine is started on this manager, so it runs tied to the UIManager
        /// object rather than the menu panel.
        /// </summary>
        public void UpdateUserAvatar(string avatarUrl)
        {
            StartCoroutine(m_MainMenuScreen.DownloadUserAvatarImage(avatarUrl));
        }

        public void SetDefaultUserAvatar()
        {
            m_MainMenuScreen.SetDefaultUserAvatar();
        }

        public void UpdateUserInfo(string name, string pictureUrl)
        {
            m_MainMenuScreen.SetUserInfo(name, pictureUrl);
        }

        public void UpdateFatCatData(User user)
        {
            if (OnNewFatCatReceived != null)
            {
                OnNewFatCatReceived(user);
            }
        }
        #endregion

        #region Attack
        public void ShowAttackHud(User opponent)
        {
            m_AttackPanel.ShowAttackHud(opponent);
        }

        public void ShowRevengeOption(bool aValue)
        {
            m_AttackPanel.ShowRevengeOption(aValue);
        }

        public void AttackResolved(int itemSelected, int itemLevel, int result, bool hasShield)
        {
            m_AttackPanel.AttackResolved(itemSelected, itemLevel, result, hasShield);
        }

        /// <summary>
        /// The flag picks between two different close paths on the attack panel: the
        /// disabling-click handler or the plain list close.
        /// </summary>
        public void CloseAttackRevengeFriendsList(bool fromDisabling)
        {
            if (fromDisabling) {
                m_AttackPanel.RevengeListDisablingClicked();
            }
            else {
                m_AttackPanel.CloseRevengeFriendsList();
            }
        }

        public void DisableRevengeFriendsButtons(bool active)
        {
            m_AttackPanel.DisableRevengeFriendsButtons(active);
        }

        public void CancelAttackAndGoToWheel()
        {
            m_AttackPanel.CancelAttackAndGoToWheel();
        }

        public void GoBackFromAttackResult()
        {
            m_AttackPanel.GoBackFromAttackResult();
        }
        #endregion

        #region Steal
        public void ShowStealHud(List<User> targets)
        {
            m_StealPanel.ShowStealHud(targets);
        }

        public void ActivateStealHud()
        {
            m_StealPanel.ActivateStealHud();
        }

        public void ShowInventory()
        {
            m_InventoryPanel.Reload();
            m_InventoryPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only the Collection screen is mapped back to Town; any other current screen is kept
        /// while the panel is deactivated.
        /// </summary>
        public void HideInventory()
        {
            if (UIManager.instance.currentScreen == Screen.Collection)
                UIManager.instance.CurrentScreen = Screen.Town;

            m_InventoryPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// The screen metric is sent only when sendMetric is true and only after the toggle has
        /// run.
        /// </summary>
        public void ToggleInventory(bool sendMetric)
        {
            m_InventoryPanel.Toggle();

            if (sendMetric)
            {
                m_InventoryPanel.SendScreenMetric();
            }
        }

        /// <summary>
        /// Goes through Toggle with no metric, so what it does depends on the panel's state at the
        /// time of the call.
        /// </summary>
        public void OpenInventory()
        {
            ToggleInventory(false);
        }

        public void CloseInventory()
        {
            m_InventoryPanel.Close();
        }
        
        public bool InventoryState()
        {
            return m_InventoryPanel.State();
        }
        #endregion

        #region StealResult

        public void HideStealHud(bool withAnimation)
        {
            m_StealPanel.HideStealHud(withAnimation);
        }

        public void ShowStealResultsHud(User target)
        {
            m_StealPanel.ShowStealResultHud(target);
		}

        /// <summary>
        /// Returns the HUD's current mask so a caller can later pass it back to SetHudState to
        /// restore the same layout.
        /// </summary>
        public HudScreen.HudObject GetHudState()
        {
            return m_HudScreen.mask;
        }

        public void SetHudState(HudScreen.HudObject state)
        {
            m_HudScreen.SetState(state);
        }

        public void GoBackFromStealResult()
        {
            m_StealPanel.GoBackFromStealResult();
        }

        #endregion

        #region Active Screen logic
        /// <summary>
        /// Has no effect while m_ShouldActivateUI is false.
        /// </summary>
        public void ActivateHud(bool active)
        {
            if (!m_ShouldActivateUI)
                return;

            m_HudScreen.SetActiveHud(active);
        }

        public void ActivateMainMenu(bool active)
        {
            if (!m_ShouldActivateUI)
                return;

            m_MainMenuScreen.SetActiveMenu(active);
        }

        public void AnimateMainMenu(bool open)
        {
            m_MainMenuScreen.TabButtonMetric();
            m_MainMenuScreen.AnimateSlide(open);
        }

		/// <summary>
		/// Shares the single m_ShouldActivateUI check, so HUD and main menu are either both changed
		/// or both left alone.
		/// </summary>
		public void ActivateHudAndMainMenu(bool activate)
        {
            if (!m_ShouldActivateUI)
                return;

            m_HudScreen.SetActiveHud(activate);
            m_MainMenuScreen.SetActiveMenu(activate);
        }
		
        /// <summary>
        /// Does nothing on mobile. Otherwise it turns the town UI off before the wheel UI on, which
        /// hides the inventory before the wheel buttons are shown.
        /// </summary>
        public void ActivateWheelUI()
        {
            if (Application.isMobilePlatform)
                return;

            SetActiveMyTownUI(false);
            SetActiveWheelUI(true);
        }


        public void ActivateMyTownUI()
        {
            if (Application.isMobilePlatform)
                return;

            SetActiveWheelUI(false);
            SetActiveMyTownUI(true);
        }


        /// <summary>
        /// Showing or hiding the inventory also updates CurrentScreen through HideInventory. The
        /// wheel button is shown only when the town UI is active and the platform is not mobile.
        /// </summary>
        public void SetActiveMyTownUI(bool active)
        {
            if (active)
                ShowInventory();
            else
                HideInventory();

            m_NavigationScreen.SetActiveWheelButton(active && !Application.isMobilePlatform);
        }

        /// <summary>
        /// Skipped on mobile and whenever m_ShouldActivateUI is false.
        /// </summary>
        public void SetNavigation(bool active)
        {
            if(Application.isMobilePlatform || !m_ShouldActivateUI)
                return;

            m_NavigationScreen.SetActive(active);
        }

        /// <summary>
        /// Both objects are handed to DisableStack, and ReenableUI turns everything held there back
        /// on through EnableAll.
        /// </summary>
        public void DisableTownUI()
        {
            DisableStack.instance.DisableObject(m_InventoryPanel.gameObject);
            DisableStack.instance.DisableObject(m_NavigationScreen.gameObject);
        }

        public void DisableWheelUI()
        {
            DisableStack.instance.DisableObject(m_NavigationScreen.gameObject);
        }

        public void ReenableUI()
        {
            DisableStack.instance.EnableAll();
        }

        /// <summary>
        /// The island button is shown only for active on non-mobile platforms. The daily reward
        /// button is forced off while the tutorial is unfinished and is otherwise left as it was.
        /// The video reward toggle receives active unchanged.
        /// </summary>
        public void SetActiveWheelUI(bool active)
        {
            m_NavigationScreen.SetActiveIslandButton(active && !Application.isMobilePlatform);

            if (!GameManager.instance.localUser.isTutorialFinished)
            {
                m_NavigationScreen.SetActiveDailyRewardButton(false);
            }

            m_VideoRewardButton.ToogleVideoRewardPanel(active);
        }

        /// <summary>
        /// With force true, the remaining-time display and the buy-more-keys button are set to
        /// opposite states. For example, active true hides the timer and shows the button.
        /// </summary>
        public void SetActiveDailyRewardUI(bool active, bool force)
        {
            m_NavigationScreen.SetActiveWheelFDRButton(active && !Application.isMobilePlatform);

            if(force)
            {
                m_DailyRewardScreen.SetActiveRemainingTime(!active);
                m_DailyRewardScreen.SetActiveBuyMoreKeysBtn(active);
            }
        }

        /// <summary>
        /// The exit padlock button and the user keys display are switched together.
        /// </summary>
        public void SetActivePadlockUI(bool active)
        {
            m_DailyRewardScreen.SetActiveExitPadlockBtn(active);
            m_DailyRewardScreen.SetActiveUserKeys(active);
        }

        /// <summary>
        /// Hides the remaining time and shows the user keys, the same pair that
        /// SetActiveDailyRewardUI sets when active and force are both true.
        /// </summary>
        public void UpdateDailyRewardUI()
        {
            m_DailyRewardScreen.SetActiveRemainingTime(false);
            m_DailyRewardScreen.SetActiveUserKeys(true);
        }

        /// <summary>
        /// Opening passes the flag through to ShowPanel; closing uses the panel's own Close.
        /// </summary>
        public void SetActiveInviteFriendsUI(bool active)
        {
            if (active)
            {
                m_InviteFriendsPanel.ShowPanel(active);
            }
            else
            {
                m_InviteFriendsPanel.Close();
            }
        }

        public void CreateFriendsList(List<object> friends, bool hasPermisions = true)
        {
            m_InviteFriendsPanel.CreateFriendsGrid(friends, hasPermisions);
        }

        public void SetInvitePanelAsLogged(bool logged)
        {
            m_InviteFriendsPanel.FBLogged = logged;
        }

        #endregion

        #region CatPos
        /// <summary>
        /// Casts a ray from Camera.main through the cat image's rectTransform position, which is
        /// used as a screen point. Plane.Raycast returns false when the ray is parallel to the
        /// plane or the hit lies behind the camera. In that case point stays Vector3.zero and false
        /// is returned. Camera.main must exist.
        /// </summary>
        public bool GetCatPos(Plane plane, out Vector3 point)
        {
            point = Vector3.zero;

            Ray ray = Camera.main.ScreenPointToRay(m_CatImage.rectTransform.position);
            float dist = 0;
            if (plane.Raycast(ray, out dist))
            {
                point = ray.GetPoint(dist);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same projection as GetCatPos, but from the shields image's position.
        /// </summary>
        public bool GetUIShieldsPos(Plane plane, out Vector3 point)
        {
            point = Vector3.zero;

            Ray ray = Camera.main.ScreenPointToRay(m_ShieldsImage.rectTransform.position);
            float dist = 0;
            if (plane.Raycast(ray, out dist))
            {
                point = ray.GetPoint(dist);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same projection as GetCatPos, using the key position that the daily reward panel
        /// reports.
        /// </summary>
        public bool GetUIKeyPos(Plane plane, out Vector3 point)
        {
            point = Vector3.zero;

            Ray ray = Camera.main.ScreenPointToRay(m_DailyRewardScreen.KeyUIPosition());
            float dist = 0;
            if (plane.Raycast(ray, out dist))
            {
                point = ray.GetPoint(dist);
                return true;
            }
            return false;
        }

        #endregion

        #region TownCompleted
        /// <summary>
        /// The panel's GameObject is activated before ActivateTownCompleteHUD runs, so that method
        /// runs on an active object.
        /// </summary>
        public void ActiveTownCompletedHud()
        {
            m_TownCompletePanel.gameObject.SetActive(true);
            m_TownCompletePanel.ActivateTownCompleteHUD();
           
        }

        /// <summary>
        /// Dismisses the panel by simulating its completion click rather than deactivating it
        /// directly.
        /// </summary>
        public void DismissTownCompletedHud()
        {
            m_TownCompletePanel.SimulateTownCompletedClicked();
        }
        #endregion
        #region LoadingSpinner

        public void ShowLoadingSpinner(bool active)
        {
            m_LoadingSpinnerPanel.SetActive(active);
        }
        #endregion
        #region Rate
        public void ShowRateAppPanel()
        {
            m_RateAppPanel.Open();
        }

        public void CloseRateAppPanel()
        {
            m_RateAppPanel.Close();
        }
        #endregion

        #region Video Reward

        /// <summary>
        /// Only stores the flag; it takes effect the next time ToogleVideoRewardPanel runs.
        /// </summary>
        public void CanShowVideoRewardPanel(bool canShow)
        {
            m_VideoRewardButton.CanShowPanel = canShow;
        }

        public void ShowVideoRewardPanel()
        {
            m_VideoRewardButton.ToogleVideoRewardPanel(true);
        }

        public void HideVideoRewardPanel()
        {
            m_VideoRewardButton.ToogleVideoRewardPanel(false);
        }

        public void CloseVideoRewardPopUp()
        {
            m_VideoRewardButton.CloseVideoRewardPopUp();
        }

        #endregion

        #region MapPanel

        public void ShowMapPanel()
        {
            mapPanel.Open();
        }

        public void CloseMapPanel()
        {
            mapPanel.Close();
        }
        #endregion

        #region FbLink Panel

        public void ShowLinkToFacebookPopUp()
        {
            fbOnboardingPanel.ShowPanel(true);
        }

        public void HideLintToFacebookPopUp()
        {
            fbOnboardingPanel.Close();
        }

        #endregion

        /// <summary>
        /// Forwards to the main menu panel to rebuild its game services panel.
        /// </summary>
        public void RefreshGameServicesButtons()
        {
            m_MainMenuScreen.RefreshGameServicesPanel();
        }
    }

}
