/*
 * Moves the camera and HUD between the game's views (wheel, own town, attack, steal, visit and
 * daily reward) and maps the back key to the matching close or exit action. Swipes and numeric
 * codes passed to Animate call Travelling methods. These set GameManager's goingToAttack and
 * goingToSteal flags, hide or show UI through UIManager, and either launch a path on
 * cameraTravellings or restart CameraPathAnimator references directly. The string m_CurrentState,
 * together with UIManager's CurrentScreen, decides what OnBack does. Many UI and state changes are
 * deferred with coroutines or Invoke delays, so they land after the camera motion has begun.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

using Messages;
using Core;
using UI;
using TKit;
using Metrics;
using Town;
using Network;

/// <summary>
/// Other methods here reach the shared object through CameraController.instance and
/// Singleton&lt;CameraController&gt;.instance.
/// </summary>
public class CameraController : Singleton<CameraController>
{
    /// <summary>
    /// Records which way the button animation last ran. WheelInAnimation and SetWheelOut set
    /// Hidden, and WheelOutAnimation and SetWheelIn set Visible. The starting None matches neither,
    /// so the first call of either kind plays its animation when its animators are assigned.
    /// </summary>
    public enum ButtonState{None, Hidden,Visible}
    /// <summary>
    /// Intro is 10, the case value Animate uses for the onboarding travelling; it is separate from
    /// the path indices below.
    /// </summary>
    public enum Animation { Intro = 10 }
    public ButtonState buttonState = ButtonState.None;
    /// <summary>
    /// Mask image handed to the ImageMaskTransition built in FadeEffect.
    /// </summary>
    public Texture2D maskTexture;

    /// <summary>
    /// The states are plain string constants, so OnBack can switch on m_CurrentState directly. A
    /// value outside these, including null, falls to OnBack's default and opens the exit popup.
    /// </summary>
    public class State
    {
        public const string island = "Island";
        public const string wheel = "Wheel";
        public const string reward = "Reward";
        public const string attack = "Attack";
        public const string steal = "Steal";
        public const string dailyReward = "DailyReward";
    }

    private string m_CurrentState;

    /// <summary>
    /// Exposes m_CurrentState without any check; ActivateDRHud and ActivateHudInWheel change the
    /// state through here.
    /// </summary>
    public string currentState
    {
        get { return m_CurrentState; }
        set { m_CurrentState = value; }
    }

    /// <summary>
    /// Travelling methods test this for null and skip their camera work when it is unassigned.
    /// OnBack and BackToWheel use it without a test, so it must be set for those.
    /// </summary>
    public CamPathController cameraTravellings;

    protected override void Awake()
    {
        base.Awake();
        // Starts in the wheel state, so the first back press goes through the wheel branch of
        // OnBack.
        m_CurrentState = State.wheel;
    }

    /// <summary>
    /// Only two swipes act: Left on the wheel screen goes to town, and Right on the town screen
    /// returns to the wheel. Every other direction and screen, including DR, is ignored.
    /// </summary>
    public void Swipe(MoveDirection dir)
    {
        // Ignores swipes while a camera path is running, so a second swipe cannot start another
        // travelling mid-flight.
        if(CamPathController.running)
            return;

        if(UIManager.instance.CurrentScreen == UIManager.Screen.Wheel)
        {
            switch(dir)
            {
                case MoveDirection.Right:break;
                case MoveDirection.Left:
                    // Analytics is logged before CurrentScreen changes, so the first argument is
                    // still the screen being left (Wheel) and the second names Town.
                    AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen,UIManager.Screen.Town.ToString());
                    // CurrentScreen is switched before the travelling starts, so UI code that
                    // reads it during the move already sees Town.
                    UIManager.instance.CurrentScreen = UIManager.Screen.Town;
                TravellingFromWheelToTown();
                break;
            }
        }else if(UIManager.instance.CurrentScreen == UIManager.Screen.Town)
        {
            switch(dir)
            {
                case MoveDirection.Right: 
                    AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen,UIManager.Screen.Wheel.ToString());
                    UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
                    TravellingFromTownToWheel();
                    break;
                case MoveDirection.Left:break;
            }
        }else if (UIManager.instance.CurrentScreen == UIManager.Screen.DR)
        {

        }
    } 

    //Los números son:
    //0-Travelling From Wheel To Town.
    //1-Travelling From Town To Wheel.
    //2-Travelling From Wheel To Attack.
    //3-Travelling From Attack To Wheel.
    //4-Travelling From Wheel To Steal.
    //5-Travelling From Steal To Wheel.
    //6-Set Camera to Nothing.
    //7-Travelling From Nothing To Wheel
    public static int FIRST_VALID_PATH = 0;

    /// <summary>
    /// Each index is the previous one plus one, giving PATH_TO_TOWN 0 through PATH_FROM_DR_TO_TOWN
    /// 8, the values passed to LaunchSpecificCamPath. These are non-const statics initialized in
    /// declaration order, so a line moved above the field it reads would be built from 0.
    /// </summary>
    public static int PATH_TO_TOWN = FIRST_VALID_PATH;
    public static int PATH_FROM_TOWN = PATH_TO_TOWN + 1;
    public static int PATH_TO_ATTACK = PATH_FROM_TOWN + 1;
    public static int PATH_FROM_ATTACK = PATH_TO_ATTACK + 1;
    public static int PATH_TO_STEAL = PATH_FROM_ATTACK + 1;
    public static int PATH_FROM_STEAL = PATH_TO_STEAL + 1;
    public static int PATH_TO_VISIT = PATH_FROM_STEAL + 1;
    public static int PATH_FROM_VISIT = PATH_TO_VISIT + 1;
    public static int PATH_FROM_DR_TO_TOWN = PATH_FROM_VISIT + 1;

    /// <summary>
    /// Equals 8. A new path chained after PATH_FROM_DR_TO_TOWN would also need this field
    /// repointed.
    /// </summary>
    public static int LAST_VALID_PATH = PATH_FROM_DR_TO_TOWN;

    /// <summary>
    /// The int is Animate's own code, not a path index: 0 to 7 follow the list above, 10 is the
    /// onboarding intro, 11 the visit and 12 the daily-reward-to-town move. Any other value does
    /// nothing. The chosen travelling runs at once on the first step of the coroutine, which then
    /// yields one frame.
    /// </summary>
    public IEnumerator Animate(int pathToPlay)
    {
        switch(pathToPlay)
        {
            case 0:
                TravellingFromWheelToTown();
                break;
            case 1:
                TravellingFromTownToWheel();
                break;
            case 2:
                TravellingFromWheelToAttack();
                break;
            case 3:
                TravellingFromAttackToWheel();
                break;
            case 4:
                TravellingFromWheelToSteal();
                break;
            case 5:
                TravellingFromStealToWheel();
                break; 
            case 6:
                SetAtNothing();
                break;
            case 7:
                TravellingFromNothingToWheel();
                break;
            case (int)Animation.Intro:
                TravellingOnBoarding();
                break;
            case 11:
                TravellingFromWheelToVisit();
                break;
            case 12:
                Debug.Log("Travelling from DR to Town");
                TravellingFromDRToTown();
                break;
        }

        yield return null;
    }

    /// <summary>
    /// Polled each frame. Unity also reports the Android back button as Escape, and GetKeyUp fires
    /// once, on release.
    /// </summary>
    private void Update() 
    {
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            OnBack();
        }
    }

    /// <summary>
    /// Undoes whatever is on top on each back press. It checks guards first, then handles a reduced
    /// set of cases during onboarding, and otherwise picks a branch by m_CurrentState and then by
    /// UIManager's CurrentScreen.
    /// </summary>
    private void OnBack()
    {
        // Back is ignored while a camera path plays or while EventManager reports spinning, so no
        // screen change can cut into a transition or a spin.
        if(cameraTravellings.IsPlaying())
            return;

        if(Singleton<EventManager>.instance.spinning)
            return;

        // During onboarding only a popup screen, the attack or steal state, and a local user in
        // the steal user state are handled. Every other case returns here without acting.
        if(Singleton<OnboardingManager>.instance 
            && Singleton<OnboardingManager>.instance.hasOnboarding)
        {
            if(UIManager.instance.CurrentScreen == UIManager.Screen.PopUp)
            {
                UIManager.instance.ForceCloseLastPopup();
            }
            else if(m_CurrentState == State.attack)
            {
                OnBackAttack();
            }
            else if(m_CurrentState == State.steal)
            {
                OnBackSteal();
            }
            else if(GameManager.instance.localUser.state == (int) GameManager.UserStates.steal)
            {
                Quit();
            }
            return;
        }

        switch(m_CurrentState)
        {
            case State.wheel : 
                // In the wheel state each overlay is closed through its own manager or UIManager
                // call; only the bare Wheel screen leads to the exit popup.
                if(UIManager.instance.CurrentScreen == UIManager.Screen.Menu)
                {
                    UIManager.instance.AnimateMainMenu(false);
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.Shop)
                {
                    StoreManager.instance.Close();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.Settings)
                {
                    SettingsManager.instance.Close();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.News)
                {
                    NewsManager.instance.Close();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.Leaderboards)
                {
                    LeaderboardManager.instance.Close();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.InviteFriends)
                {
                    UIManager.instance.SetActiveInviteFriendsUI(false);
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.PopUp)
                {
                    UIManager.instance.ForceCloseLastPopup();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.SpinnerPopUp)
                {
                    UIManager.instance.CloseSpinsPopup();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.VideoReward)
                {
                    UIManager.instance.CloseVideoRewardPopUp();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.ProgressionMap)
                {
                    UIManager.instance.CloseMapPanel();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.FBPerks)
                {
                    UIManager.instance.HideLintToFacebookPopUp();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.Profile)
                {
                    ProfileManager.instance.Close();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.VisitTown)
                {
                    // When a popup is open over the visited town, the popup is closed and
                    // ForceChangeScreen sets CurrentScreen back to VisitTown after 0.5 s. The
                    // visit itself closes only when no popups are open.
                    if(UIManager.instance.PopupController.hasOpenPopups)
                    {
                        UIManager.instance.ForceCloseLastPopup();
                        StartCoroutine(ForceChangeScreen(UIManager.Screen.VisitTown));
                    }else
                    {
                        VisitManager.instance.Close();
                    }
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.Wheel)
                {
                    Quit();
                }
                break;
            case State.island : 
                if(UIManager.instance.CurrentScreen == UIManager.Screen.Menu)
                {
                    UIManager.instance.AnimateMainMenu(false);
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.Collection)
                {
                    UIManager.instance.ToggleInventory(true);
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.PopUp)
                {
                    UIManager.instance.ForceCloseLastPopup();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.InviteFriends)
                {
                    UIManager.instance.SetActiveInviteFriendsUI(false);
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.Town)
                {
                    // Same result as a right swipe from town, but without the analytics call:
                    // CurrentScreen becomes Wheel, then Animate(1) runs TravellingFromTownToWheel.
                    UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
                    StartCoroutine(Animate(1));
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.TownCompleted)
                {
                    UIManager.instance.DismissTownCompletedHud();
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.CollectionPopUp)
                {
                    UIManager.instance.CloseCoinsPopup();
                }
                else if(    UIManager.instance.CurrentScreen == UIManager.Screen.TownCmtedTrstion)
                {
                }
                else if(UIManager.instance.CurrentScreen == UIManager.Screen.RateMyApp)
                {
                    UIManager.instance.CloseRateAppPanel();
                }
                break;
            // Back does nothing in the reward state.
            case State.reward : 
                break;
            case State.steal :
                OnBackSteal();
                break;
            case State.attack : 
                OnBackAttack();
                break;
            case State.dailyReward:
                // The keys popup, and the strong box or padlock views, each step back one level.
                // From the daily reward view itself, back sets CurrentScreen to Wheel and plays
                // the return path.
                if(UIManager.instance.CurrentScreen == UIManager.Screen.DRKeysPopUp)
                {
                    UIManager.instance.CloseKeysPopup();
                }
                else if (UIManager.instance.CurrentScreen == UIManager.Screen.DRSBox
                        || UIManager.instance.CurrentScreen == UIManager.Screen.DRP)
                {
                    GameReferences.instance.dailyRewardManager.GoBackFromPadLocks();
                }else
                {
                    UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
                    ReturnToWheelFromDailyReward();
                }

                break;
            // Reached by any state string not listed above, including null.
            default:
                Quit();
                break;
        }
    }

    /// <summary>
    /// On the bare Steal screen, open popups and news are closed first and back offers to quit only
    /// when neither is open. Screens not listed here get no action.
    /// </summary>
    void OnBackSteal()
    {
        if(UIManager.instance.CurrentScreen == UIManager.Screen.Steal)
        {
            if(UIManager.instance.PopupController.hasOpenPopups)
            {
                UIManager.instance.ForceCloseLastPopup();
                // Sets Steal as CurrentScreen again 0.5 s after the popup closes, so the next back
                // press lands in this branch again.
                StartCoroutine(ForceChangeScreen(UIManager.Screen.Steal));
            }else if(NewsManager.instance.IsOpened){
                NewsManager.instance.Close();
                StartCoroutine(ForceChangeScreen(UIManager.Screen.Steal));
            }else
            {
                Quit();
            }
        }
        else if(UIManager.instance.CurrentScreen == UIManager.Screen.PopUp)
        {
            UIManager.instance.ForceCloseLastPopup();
        }
        else if(UIManager.instance.CurrentScreen == UIManager.Screen.StealResult )
        {
            if(UIManager.instance.PopupController.hasOpenPopups)
            {
                UIManager.instance.ForceCloseLastPopup();
                StartCoroutine(ForceChangeScreen(UIManager.Screen.StealResult));
            }else
            {
                UIManager.instance.GoBackFromStealResult();
            }
        }
        else if(UIManager.instance.CurrentScreen == UIManager.Screen.Transition)
        {
            // During the transition screen, CurrentScreen is forced to Steal before the exit popup
            // appears.
            UIManager.instance.CurrentScreen = UIManager.Screen.Steal;
            Quit();
        }
        else if(UIManager.instance.CurrentScreen == UIManager.Screen.News)
        {
            NewsManager.instance.Close();
        }
    }

    /// <summary>
    /// Attack counterpart of OnBackSteal. It adds the friend, revenge and invite lists and keeps
    /// the attack selection sprites in step with popups.
    /// </summary>
    void OnBackAttack()
    {
        if(UIManager.instance.CurrentScreen == UIManager.Screen.Attack)
        {
            if(UIManager.instance.PopupController.hasOpenPopups)
            {
                UIManager.instance.ForceCloseLastPopup();
                StartCoroutine(ForceChangeScreen(UIManager.Screen.Attack));
                // Passes true right away here. The bare-Attack branch below instead passes false
                // before the exit popup and true from the popup's close callback.
                TownManager.instance.DisableAttackSelectionSprites(true);

            }else if(NewsManager.instance.IsOpened){
                NewsManager.instance.Close();
                StartCoroutine(ForceChangeScreen(UIManager.Screen.Attack));
            }else{
                TownManager.instance.DisableAttackSelectionSprites(false);
                // The lambda goes in as Quit's closeCallback, so the true call happens only when
                // the exit popup is closed, not straight away.
                Quit(()=>{TownManager.instance.DisableAttackSelectionSprites(true);});
            }
        }
        else if(UIManager.instance.CurrentScreen == UIManager.Screen.PopUp)
        {
            UIManager.instance.ForceCloseLastPopup();
        }
        else if(UIManager.instance.CurrentScreen == UIManager.Screen.Friend)
        {
            UIManager.instance.CloseAttackRevengeFriendsList(true);
        }
        else if(UIManager.instance.CurrentScreen == UIManager.Screen.Revenge)
        {
            UIManager.instance.CloseAttackRevengeFriendsList(true);
        }
        else if(UIManager.instance.CurrentScreen == UIManager.Screen.AttackResult)
        {
            if(UIManager.instance.PopupController.hasOpenPopups)
            {
                UIManager.instance.ForceCloseLastPopup();
                // Both timers start together: the sprite call lands at 0.325 s, before
                // CurrentScreen is set back to AttackResult at 0.5 s.
                StartCoroutine(ForceDisableAttackSprites());
                StartCoroutine(ForceChangeScreen(UIManager.Screen.AttackResult));
            }else
            {
                UIManager.instance.GoBackFromAttackResult();
            }
        }
        else if(UIManager.instance.CurrentScreen == UIManager.Screen.InviteFriends)
        {
            UIManager.instance.SetActiveInviteFriendsUI(false);
        }
        else if(UIManager.instance.CurrentScreen == UIManager.Screen.Transition)
        {
            // As in the steal case, CurrentScreen is forced to Attack before the exit popup, with
            // the same false-then-callback handling of the sprites.
            UIManager.instance.CurrentScreen = UIManager.Screen.Attack;
            TownManager.instance.DisableAttackSelectionSprites(false);
            Quit(()=>{TownManager.instance.DisableAttackSelectionSprites(true);});
        }
        else if(UIManager.instance.CurrentScreen == UIManager.Screen.News)
        {
            NewsManager.instance.Close();
        }
    }

    /// <summary>
    /// Exits only through a popup. It passes localized title, text and button strings,
    /// closeCallback (null unless a caller supplies one) and a lambda that calls Application.Quit.
    /// </summary>
    void Quit(UnityEngine.Events.UnityAction closeCallback = null)
    {
        UIManager.instance.ShowBasicPopUp(Language.Get("EXIT_GAME_TITLE"), Language.Get("EXIT_GAME_TEXT"), Language.Get("EXIT_GAME_BUTTON"),
            closeCallback, () => { Application.Quit(); });
    }

    /// <summary>
    /// Waits 0.5 s, then overwrites CurrentScreen, so the screen value is restored after a popup or
    /// news close has run.
    /// </summary>
    IEnumerator ForceChangeScreen(UIManager.Screen screenType)
    {
        yield return new WaitForSeconds(0.5f);
        UIManager.instance.CurrentScreen = screenType;
    }
    /// <summary>
    /// Waits 0.325 s, then passes false to DisableAttackSelectionSprites.
    /// </summary>
    IEnumerator ForceDisableAttackSprites()
    {
        yield return new WaitForSeconds(0.325f);
        TownManager.instance.DisableAttackSelectionSprites(false);
    }

    /// <summary>
    /// Hides the wheel UI and closes the town info. TravellingFromTownToWheel calls this and later
    /// closes the town info once more.
    /// </summary>
    void OnFromIsland()
    {
        UIManager.instance.SetActiveWheelUI(false);
        UIManager.instance.TownInfoClose();
    }

    /// <summary>
    /// Refreshes the client, then opens the town info for the local user after showInfoDelay
    /// seconds. The delay is 1.6 s by default and 4 s when coming from the daily reward.
    /// </summary>
    void OnToIsland(float showInfoDelay = 1.6f)
    {
        Singleton<Client>.instance.SuperRefresh();
        StartCoroutine(ShowTownInfo(showInfoDelay , Singleton<GameManager>.instance.localUser));
    }

    /// <summary>
    /// Waits the given delay, then opens the town info panel for the user passed in.
    /// </summary>
    public IEnumerator ShowTownInfo(float delay, User user)
    {
        yield return new WaitForSeconds(delay);
        UIManager.instance.TownInfoOpen(user);
    }

    void OnToWheel()
    {
        UIManager.instance.SetActiveMyTownUI(false);
    }

    void OnFromWheel()
    {
        UIManager.instance.SetActiveWheelUI(false);
    }

    /// <summary>
    /// Plays the wheel-out animation and starts BackToWheel with fromUserTown false. The camera
    /// path back starts only when that coroutine finishes.
    /// </summary>
    void OnFromAttack()
    {
        CameraController.instance.WheelOutAnimation();
        StartCoroutine(BackToWheel(false));
    }

    /// <summary>
    /// The onboarding return only moves back to the first tile; it launches no camera path and
    /// changes no UI.
    /// </summary>
    void OnFromOnBoarding()
    {
        StartCoroutine(BackToWheelV2(false));  
    }

    void OnToAttack()
    {
        UIManager.instance.ActivateHudAndMainMenu(false);
        UIManager.instance.SetActiveWheelUI(false);
    }
    void OnToVisit()
    {
        UIManager.instance.ActivateHudAndMainMenu(false);
        UIManager.instance.SetActiveWheelUI(false);
    }

    void OnFromSteal()
    {
        CameraController.instance.WheelOutAnimation();
        StartCoroutine(BackToWheel(false));
    }

    void OnToSteal()
    {
        UIManager.instance.ActivateHudAndMainMenu(false);
        UIManager.instance.SetActiveWheelUI(false);
    }

    /// <summary>
    /// Waits for WorldManager to finish moving back to the first tile before launching
    /// PATH_FROM_ATTACK (3). Both the attack and the steal returns come through here, so both use
    /// that path index.
    /// </summary>
    IEnumerator BackToWheel(bool fromUserTown=true)
    {   
        UIManager.instance.SetActiveWheelUI(false);
        AudioController.Play("sfxTransition01");
        yield return StartCoroutine(TownManager.instance.WorldManager.MoveBackToFirstTile(fromUserTown));
        cameraTravellings.LaunchSpecificCamPath(PATH_FROM_ATTACK);
    }

    /// <summary>
    /// Plays the same sound and tile move as BackToWheel, but neither hides the wheel UI nor
    /// launches a camera path.
    /// </summary>
    public IEnumerator BackToWheelV2(bool fromUserTown=true)
    {   
        AudioController.Play("sfxTransition01");
        yield return StartCoroutine(TownManager.instance.WorldManager.MoveBackToFirstTile(fromUserTown));
    }
    
    /// <summary>
    /// Animate case 6. Hides the wheel and town UI, then calls SetWheelOut, which places wheelIn at
    /// 1.0 instead of replaying it from 0.0.
    /// </summary>
    public void SetAtNothing()
    {
        UIManager.instance.SetActiveWheelUI(false);
        OnToWheel();
        SetWheelOut();
    }

    /// <summary>
    /// Animate case 7. Hides the wheel UI, then plays wheelOut through SetWheelIn only when
    /// cameraTravellings is assigned.
    /// </summary>
    public void TravellingFromNothingToWheel()
    {
        UIManager.instance.SetActiveWheelUI(false);
        if(cameraTravellings != null)
        {
            OnToWheel();
            SetWheelIn();
        } 
    }

    /// <summary>
    /// Clears both travel flags and hides the wheel UI. When cameraTravellings is set, it also
    /// schedules the town info for 1.6 s, plays the wheel-in animation and sound, and launches
    /// PATH_TO_TOWN (0).
    /// </summary>
    public void TravellingFromWheelToTown()
    {
        GameManager.instance.goingToAttack = false;
        GameManager.instance.goingToSteal = false;
        
        UIManager.instance.SetActiveWheelUI(false);
        if(cameraTravellings != null)
        {
            OnFromWheel();

            OnToIsland();
            CameraController.instance.WheelInAnimation();
            AudioController.Play("sfxTransition02");
            cameraTravellings.LaunchSpecificCamPath(PATH_TO_TOWN);
        }
    }

    /// <summary>
    /// Goes from the daily reward to the own town. It hides the HUD and wheel UI, starts the mask
    /// fade, hides the daily reward UI and delays the town info to 4 s. It then launches path 8,
    /// the value of PATH_FROM_DR_TO_TOWN.
    /// </summary>
    public void TravellingFromDRToTown()
    {
        GameManager.instance.goingToAttack = false;
        GameManager.instance.goingToSteal = false;
        UIManager.instance.SetActiveWheelUI(false);

        if(cameraTravellings != null)
        {
            
            UIManager.instance.ActivateHudAndMainMenu(false);

            OnFromWheel();
            
            FadeEffect();

            UIManager.instance.SetActiveDailyRewardUI(false,true);
            OnToIsland(4f);
            CameraController.instance.WheelInAnimation();
            AudioController.Play("sfxTransition02");
            cameraTravellings.LaunchSpecificCamPath(8);
        }
    }

    /// <summary>
    /// Clears both flags. OnFromIsland hides the wheel UI and town info, OnToWheel hides the town
    /// UI, and then PATH_FROM_TOWN (1) is launched after the wheel-out animation and sound.
    /// </summary>
    public void TravellingFromTownToWheel()
    {
        GameManager.instance.goingToAttack = false;
        GameManager.instance.goingToSteal = false;   

        if(cameraTravellings != null)
        {
            OnFromIsland();
            
            OnToWheel();
            CameraController.instance.WheelOutAnimation();
            AudioController.Play("sfxTransition02");
            UIManager.instance.TownInfoClose();
            cameraTravellings.LaunchSpecificCamPath(PATH_FROM_TOWN);
        }
    }

    /// <summary>
    /// Sets goingToAttack and clears goingToSteal before any UI change, then hides the HUD and
    /// wheel UI and launches PATH_TO_ATTACK (2).
    /// </summary>
    public void TravellingFromWheelToAttack()
    {
        Debug.Log("------>TravellingFromWheelToAttack");
        GameManager.instance.goingToAttack = true;
        GameManager.instance.goingToSteal = false;
        
        if(cameraTravellings != null)
        {
            OnFromWheel();

            OnToAttack();
            CameraController.instance.WheelInAnimation();
            AudioController.Play("sfxTransition01");
            cameraTravellings.LaunchSpecificCamPath(PATH_TO_ATTACK);
        }
    }

     /// <summary>
     /// Animate case 11. Follows the attack route step for step, including setting goingToAttack to
     /// true, but launches PATH_TO_VISIT (6).
     /// </summary>
     public void TravellingFromWheelToVisit()
    {
        Debug.Log("------>TravellingFromWheelToVisit");
        GameManager.instance.goingToAttack = true;
        GameManager.instance.goingToSteal = false;
        
        if(cameraTravellings != null)
        {
            OnFromWheel();

            OnToVisit();
            CameraController.instance.WheelInAnimation();
            AudioController.Play("sfxTransition01");
            cameraTravellings.LaunchSpecificCamPath(PATH_TO_VISIT);
        }
    }

    public void TravellingOnBoarding()
    {
        OnFromOnBoarding();
    }
    
    /// <summary>
    /// Clears both flags. The path back is launched later by BackToWheel once the tile move ends,
    /// while OnToWheel hides the town UI right away.
    /// </summary>
    public void TravellingFromAttackToWheel()
    {
        GameManager.instance.goingToAttack = false;
        GameManager.instance.goingToSteal = false;

        if(cameraTravellings != null)
        {
            OnFromAttack();
            
            OnToWheel();
        }
    }

    /// <summary>
    /// Sets only goingToSteal, hides the HUD and wheel UI and launches PATH_TO_STEAL (4). It plays
    /// no wheel-in animation, so buttonState keeps its value.
    /// </summary>
    public void TravellingFromWheelToSteal()
    {
        GameManager.instance.goingToAttack = false;
        GameManager.instance.goingToSteal = true;

        if(cameraTravellings != null)
        {
            OnFromWheel();

            OnToSteal();
            AudioController.Play("sfxTransition03");
            cameraTravellings.LaunchSpecificCamPath(PATH_TO_STEAL);
        }
    }

    /// <summary>
    /// Takes the same route as the attack return: OnFromSteal plays wheel-out and starts
    /// BackToWheel, which ends by launching PATH_FROM_ATTACK.
    /// </summary>
    public void TravellingFromStealToWheel()
    {
        GameManager.instance.goingToAttack = false;
        GameManager.instance.goingToSteal = false;

        if(cameraTravellings != null)
        {
            OnFromSteal();
            
            OnToWheel();
        }
    }

    //ANIMATION REFERENCES
    public CameraPathAnimator catapultEnter;
    /// <summary>
    /// The play methods below test their animator for null and do nothing when it is unassigned.
    /// buttonIn and buttonOut have no test of their own, so they must be set whenever wheelIn or
    /// wheelOut is.
    /// </summary>
    public CameraPathAnimator catapultExit;

    public CameraPathAnimator wheelIn;
    public CameraPathAnimator wheelOut;
    public CameraPathAnimator buttonIn;
    public CameraPathAnimator buttonOut;


    public CameraPathAnimator stealTown01;
    public CameraPathAnimator stealTown02;
    public CameraPathAnimator stealTown03;

    public CameraPathAnimator backFromSteal01;
    public CameraPathAnimator backFromSteal02;
    public CameraPathAnimator backFromSteal03;

    public CameraPathAnimator intro;
    
    public CameraPathAnimator fromWtoDR;
    public CameraPathAnimator fromDRtoW;

    public CameraPathAnimator toPadlock;
    public CameraPathAnimator fromPadlock;

    public CameraPathAnimator toStrongBox;
    public CameraPathAnimator fromStrongBox;

    public SpriteSwapAnimator diaphragme;
    
    /// <summary>
    /// One-shot flag: ChangeAvatarAfterAnim sets it, and AvatarChangingAnimation clears it when it
    /// plays the diaphragm.
    /// </summary>
    bool changeAvatarAnim = false;

    public void CatapultEnterAnimation()
    {
        if(catapultEnter != null)
        {
            AudioController.Play("sfxCatapultIn",1f,0.45f);
            // Seeking to 0 before Play restarts the path from its beginning, even if it was
            // mid-way or finished. The same pattern repeats in the methods below.
            catapultEnter.Seek(0.0f);
            catapultEnter.Play();
        }
    }

    public void CatapultExitAnimation()
    {
        if(catapultExit != null)
        {
            AudioController.Play("sfxCatapultOut");
            catapultExit.Seek(0.0f);
            catapultExit.Play();      
        }
    }

    /// <summary>
    /// The wheel-in path always plays when assigned, but buttonIn plays only if buttonState is not
    /// already Hidden, so repeated calls do not rerun the button animation.
    /// </summary>
    public void WheelInAnimation()
    {
        if(wheelIn != null)
        {
            if (buttonState != ButtonState.Hidden)
            {
                buttonState = ButtonState.Hidden;
                buttonIn.Seek(0.0f);
                buttonIn.Play();
            }
            
            wheelIn.Seek(0.0f);
            wheelIn.Play();
        }
    }
    public void WheelOutAnimation()
    {
        if(wheelOut != null)
        {
            if (buttonState != ButtonState.Visible)
            {
                buttonState = ButtonState.Visible;
                buttonOut.Seek(0.0f);
                buttonOut.Play();
            }
            
            wheelOut.Seek(0.0f);
            wheelOut.Play();
        }
    }

    public void SetWheelOut ()
    {
        // Unlike WheelInAnimation, the whole call is skipped when buttonState is already Hidden.
        // wheelIn is sought to 1.0 rather than 0.0.
        if(wheelIn != null && buttonState != ButtonState.Hidden)
        {
            buttonState = ButtonState.Hidden;
            wheelIn.Seek(1.0f);
            wheelIn.Play();
        }
    }

    public void SetWheelIn()
    {
        // Plays wheelOut from 0 only when buttonState is not already Visible, then records
        // Visible; buttonOut is not played here.
        if(wheelOut != null && buttonState != ButtonState.Visible)
        {
            buttonState = ButtonState.Visible;
            wheelOut.Seek(0.0f);
            wheelOut.Play();
        }
    }

    /// <summary>
    /// The three steal-zoom methods and the three back-from-steal methods differ only in which
    /// animator they restart.
    /// </summary>
    public void ZoomToStealTown1()
    {
        if(stealTown01 != null)
        {
            stealTown01.Seek(0.0f);
            stealTown01.Play();
        }
    }

    public void ZoomToStealTown2()
    {
        if(stealTown02 != null)
        {
            stealTown02.Seek(0.0f);
            stealTown02.Play();
        }
    }

    public void ZoomToStealTown3()
    {
        if(stealTown03 != null)
        {
            stealTown03.Seek(0.0f);
            stealTown03.Play();
        }
    }

    public void BackFromTown1()
    {
        if(backFromSteal01 != null)
        {
            backFromSteal01.Seek(0.0f);
            backFromSteal01.Play();
        }
    }

    public void BackFromTown2()
    {
        if(backFromSteal02 != null)
        {
            backFromSteal02.Seek(0.0f);
            backFromSteal02.Play();
        }
    }

    public void BackFromTown3()
    {
        if(backFromSteal03 != null)
        {
            backFromSteal03.Seek(0.0f);
            backFromSteal03.Play();
        }
    }

    public void PlayTravellingIntro()
    {
        if(intro != null)
        {
            intro.Seek(0.0f);
            intro.Play();
        }
    }

    public GameObject wheelRef;
    /// <summary>
    /// Puts the wheel back to Wheel.lastWheelRot when wheelRef is set. The pending avatar change
    /// gets its chance to play even without wheelRef.
    /// </summary>
    public void ResetWheelAfterSwipe()
    {
        if(wheelRef != null)
        {
            wheelRef.transform.localRotation = Wheel.lastWheelRot;
        }
        Singleton<CameraController>.instance.AvatarChangingAnimation();
    }
    
    //DAILY REWARD (not to analize several cameras animations simultaneously)
    public void GoToDailyRewardFromWheel()
    {
        // Initialises the daily reward manager and hides the HUD and wheel UI before the camera
        // leaves. m_CurrentState changes only when ActivateDRHud runs 4 s later, so back presses
        // in that window follow the old state.
        if(fromWtoDR != null)
        {
            Core.Singleton<GameReferences>.instance.dailyRewardManager.Init();
            
            Core.Singleton<UI.UIManager>.instance.ActivateHudAndMainMenu(false);        
            Core.Singleton<UI.UIManager>.instance.SetActiveWheelUI(false);
            
            // Invoke finds the method by its string name, so renaming ActivateDRHud without
            // updating these strings stops the call without a compile error.
            Invoke("ActivateDRHud", 4f);

            fromWtoDR.Seek(0.0f);
            fromWtoDR.Play();
            FadeEffect();
        }
    }

    /// <summary>
    /// Shared end point of the trip into the daily reward and of the exits from the padlock and
    /// strong box. It sets the dailyReward state and shows the HUD and daily reward UI.
    /// </summary>
    public void ActivateDRHud()
    {
        CameraController.instance.currentState = CameraController.State.dailyReward;
        Core.Singleton<UI.UIManager>.instance.ActivateHudAndMainMenu(true);
        Core.Singleton<UI.UIManager>.instance.SetActiveDailyRewardUI(true,true);
    }

    /// <summary>
    /// Runs 5.4 s after ReturnToWheelFromDailyReward starts, and restores the wheel state, HUD and
    /// wheel UI.
    /// </summary>
    public void ActivateHudInWheel()
    {   
        CameraController.instance.currentState = CameraController.State.wheel;
        Core.Singleton<UI.UIManager>.instance.ActivateHudAndMainMenu(true);
        Core.Singleton<UI.UIManager>.instance.SetActiveWheelUI(true);
    }

    /// <summary>
    /// Shows the HUD without the main menu, plus the padlock UI; both the padlock and the strong
    /// box entries use it.
    /// </summary>
    public void ActivePadlockHUD()
    {
        Core.Singleton<UI.UIManager>.instance.ActivateHud(true);
        Core.Singleton<UI.UIManager>.instance.SetActivePadlockUI(true);
    }

    public void ReturnToWheelFromDailyReward()
    {
        if(fromDRtoW != null)
        {
            // An open main menu is animated closed before the HUD and menu are deactivated.
            if(Core.Singleton<UI.UIManager>.instance.CurrentScreen == UI.UIManager.Screen.Menu)
            {
                Core.Singleton<UI.UIManager>.instance.AnimateMainMenu(false);
            }
            Core.Singleton<UI.UIManager>.instance.ActivateHudAndMainMenu(false);
            Core.Singleton<UI.UIManager>.instance.SetActiveDailyRewardUI(false,true);
            // The wheel HUD comes back after 5.4 s, longer than the 4 s used on the way into the
            // daily reward.
            Invoke("ActivateHudInWheel", 5.4f);
            
            fromDRtoW.Seek(0.0f);
            fromDRtoW.Play();
            FadeEffect();
        }
    }

    public void TravellingToPadlockBoxes()
    {
        // Hides the HUD, menu and daily reward UI, then shows the padlock HUD 1 s later while
        // toPadlock plays.
        if(toPadlock != null)
        {
            Core.Singleton<UI.UIManager>.instance.ActivateHudAndMainMenu(false);  
            Core.Singleton<UI.UIManager>.instance.SetActiveDailyRewardUI(false,false);   
            Invoke("ActivePadlockHUD", 1f);
            
            toPadlock.Seek(0.0f);
            toPadlock.Play();
        }
    }

    public void ExitPadlockBoxes()
    {
        // Reverses TravellingToPadlockBoxes: hides the padlock UI and, after 1 s, restores the
        // daily reward HUD and state.
        if(fromPadlock != null)
        {
            Core.Singleton<UI.UIManager>.instance.ActivateHudAndMainMenu(false); 
            Core.Singleton<UI.UIManager>.instance.SetActivePadlockUI(false);
            Invoke("ActivateDRHud", 1f);

            fromPadlock.Seek(0.0f);
            fromPadlock.Play();
        }
    }

    public void TravellingToStrongBox()
    {
        // Same steps as the padlock entry but with the strong box path; it also uses
        // ActivePadlockHUD.
        if(toStrongBox != null)
        {
            Core.Singleton<UI.UIManager>.instance.ActivateHudAndMainMenu(false);  
            Core.Singleton<UI.UIManager>.instance.SetActiveDailyRewardUI(false,false);        
            Invoke("ActivePadlockHUD", 1f);

            toStrongBox.Seek(0.0f);
            toStrongBox.Play();
        }
    }

    public void ExitStrongBox()
    {
        // Reverses TravellingToStrongBox in the same way ExitPadlockBoxes reverses the padlock
        // entry.
        if(fromStrongBox != null)
        {
            Core.Singleton<UI.UIManager>.instance.ActivateHudAndMainMenu(false); 
            Core.Singleton<UI.UIManager>.instance.SetActivePadlockUI(false);
            Invoke("ActivateDRHud", 1f);
            
            fromStrongBox.Seek(0.0f);
            fromStrongBox.Play();
        }
    }


    //---------------------------------------------------
    //------------------FADE   EFFECT-------------------- 
    //---------------------------------------------------
    public void FadeEffect()
    {
        // Each call builds a new ImageMaskTransition with the maskTexture field over black and
        // hands it to TransitionKit.
        ImageMaskTransition transition = new ImageMaskTransition();
        transition.maskTexture = maskTexture;
        transition.backgroundColor = Color.black;
        transition.nextScene = 1;
        TransitionKit.instance.transitionWithDelegate(transition);
    }

    //-----------------------------------
    //----Change Avatar Diaphragm----
    //-----------------------------------
    public void ChangeAvatarAfterAnim()
    {
        changeAvatarAnim = true;
    }

    public void AvatarChangingAnimation()
    {
        // Plays the diaphragm at most once per ChangeAvatarAfterAnim call. The flag is cleared
        // before playing, so a second call does nothing.
        if(changeAvatarAnim == true)
        {
            Debug.Log("------------------ AvatarChangingAnimation");
            changeAvatarAnim = false;
            diaphragme.PlaySpriteAnimation();
        }
    }
}
