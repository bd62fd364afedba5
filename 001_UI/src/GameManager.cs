/*
 * Drives the game after login, as a singleton that subscribes on enable to the loader's
 * loading-end event, the wheel's spin events and the spin-result FX event, and unsubscribes on
 * disable. When loading ends with a login payload, it stores the user and starts the per-user
 * services. It then loads the user's resources, builds the town, may play the tutorial intro,
 * activates the UI, shows news, applies audio settings and resumes any interrupted attack or
 * steal. Spin events switch screens and then start an attack or steal once the result animation
 * ends. It also fills the news and leaderboard lists, caching ranking responses in two fields so
 * later calls reuse them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using UI;
using Town;
using Messages;
using Manager;
using Utils;
using TKit;
using Network;
using WorldResources;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using System;
using InApp;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// These values are compared with the integer user.state from the login payload; none is 0 and
    /// means there is no pending action to restore.
    /// </summary>
    public enum UserStates : int
    {
        none,
        attack,
        steal,
    }

    /// <summary>
    /// Starts as an empty User so code that reads localUser before login gets an object;
    /// UpdateLoginData and UserNameCallback replace it with a server copy.
    /// </summary>
    User m_LocalUser = new User();
    public User localUser
    {
        get { return m_LocalUser; }
        set { m_LocalUser = value; }
    }

    User m_UserToVisit;
    public User userToVisit
    {
        get { return m_UserToVisit; }
        set { m_UserToVisit = value; }
    }

    public AvatarList avatarList;

    public bool goingToAttack = false;
    public bool goingToSteal = false;

    // No-sound initial state
    public bool loadedWithNoSound = false;

    // Transition to game scene
    public Texture2D maskTexture;

	// Default avatar
	public Sprite defaultAvatar;

	ResourcesManager m_ResourcesManager;
	public ResourcesManager ResourcesManager
	{
		get { return m_ResourcesManager; }
		set { m_ResourcesManager = value; }
	}

	/// <summary>
	/// Has only a setter here; ConnectToFB, DisconnectFromFB and RefreshGameData all call through
	/// m_Loader, so it has to be assigned before any of them runs.
	/// </summary>
	Loader m_Loader;
	public Loader Loader
	{
		set { m_Loader = value; }
	}

    [SerializeField]
	private PurchaseManager m_PurchaseManager;
	public PurchaseManager PurchaseManager 
	{
		get{return m_PurchaseManager;}
	}
	
	#region MonoBehaviour API

    /// <summary>
    /// The five subscriptions match the five removals in OnDisable, so a disabled manager gets no
    /// loading or spin callbacks.
    /// </summary>
    override protected void OnEnable()
    {
        base.OnEnable();

        Loader.OnLoadingEnded += HandleOnLoadingEnded;
        Wheel.OnSpinStart += OnSpinBeginned;
        Wheel.OnSpinResultReceived += OnSpinResultReceived;
        Wheel.OnSpinFinished += OnSpinFinished;
        FXManager.OnResultSpinFinished += OnSpinResultAnimationEnded;
    }

    override protected void OnDisable()
    {
        base.OnDisable();

        Loader.OnLoadingEnded -= HandleOnLoadingEnded;
        Wheel.OnSpinStart -= OnSpinBeginned;
        Wheel.OnSpinResultReceived -= OnSpinResultReceived;
        Wheel.OnSpinFinished -= OnSpinFinished;
        FXManager.OnResultSpinFinished -= OnSpinResultAnimationEnded;
    }

	#endregion
	
	#region Load
	
	/// <summary>
	/// A null payload means login produced no data; then only the loading progress bar is hidden,
	/// and no town or UI is built.
	/// </summary>
	void HandleOnLoadingEnded(LoginPayload loginResponse)
	{
		if(loginResponse != null)
			StartCoroutine(HandleLoginEndedCoroutine(loginResponse));
		else
        {           
            UIManager.instance.loadingScreen.SetProgressActive(false);
        }
	}

    /// <summary>
    /// Builds a masked fade to black using the inspector-assigned maskTexture and hands it to
    /// TransitionKit to run.
    /// </summary>
    public void FadeEffect()
    {
        ImageMaskTransition transition = new ImageMaskTransition();
        transition.maskTexture = maskTexture;
        transition.backgroundColor = Color.black;
        transition.nextScene = 1;
        TransitionKit.instance.transitionWithDelegate(transition);
    }

	/// <summary>
	/// The order matters: UpdateLoginData sets m_LocalUser, which the audio branch reads later. The
	/// resource coroutine must also finish before CreateUserTown builds the town.
	/// </summary>
	IEnumerator HandleLoginEndedCoroutine(LoginPayload loginResponse)
	{
		UpdateLoginData(loginResponse);

        // Request user resources and try to parse them before creating an island
		yield return StartCoroutine(m_ResourcesManager.LoadCurrentUserResources(loginResponse.user.level));

        // Town creation
        TownManager.instance.CreateUserTown(loginResponse.user, loginResponse.prices);

        // Only a user who has not finished the tutorial and is at step 0 gets the fake attack
        // town, the fade and the camera intro; the 2.5 s wait runs between the fade and the
        // travelling shot.
        if (!loginResponse.user.isTutorialFinished && loginResponse.user.tutorialStep == 0)
        {           
            StartCoroutine(TownManager.instance.CreateFakeAttackTownOfLevel());    
            // added to set a delay in order to screen sprite to be loaded.             
            FadeEffect();
            yield return new WaitForSeconds(2.5f);

			CameraController.instance.PlayTravellingIntro();
        }

        UIManager.instance.ActiveUI(loginResponse);

        LoadNewsOnLogin(loginResponse);

        // Until the tutorial is finished, music and SFX are forced to 1 whatever the saved prefs
        // say. After that the "Music" and "SFX" keys are read, each defaulting to 1 when missing.
        // For example, a finished user with Music=0 gets loadedWithNoSound true and a muted music
        // category.
        int musicEnable;
        int fxEnable;
        if (!m_LocalUser.isTutorialFinished)
        {
            musicEnable = 1;
            fxEnable = 1;
        }
        else
        {
            if (PlayerPrefs.HasKey("Music"))
                musicEnable = PlayerPrefs.GetInt("Music");
            else
                musicEnable = 1;

            if (PlayerPrefs.HasKey("SFX"))
                fxEnable = PlayerPrefs.GetInt("SFX");
            else
                fxEnable = 1;
        }

        loadedWithNoSound = musicEnable == 0 ? true : false;
        AudioController.SetCategoryVolume("Music", musicEnable);
        AudioController.SetCategoryVolume("SFX", fxEnable);
        AudioController.PlayMusic("musicGame");
            
		// Only a non-zero state starts HandleUserStatus, so its none case is not reached from this
		// call.
		if (loginResponse.user.state != (int)UserStates.none)
		{
			StartCoroutine(HandleUserStatus(loginResponse));
		}
	}

    /// <summary>
    /// LoadNews can already open NewsManager itself; this opens it again when LoadNews reports
    /// unseen entries.
    /// </summary>
    void LoadNewsOnLogin(LoginPayload payload)
    {
        if (LoadNews(payload.user))
            NewsManager.instance.Open();
    }

    /// <summary>
    /// A null battle log returns false before anything is saved. The first loop creates at most six
    /// items, so 10 entries give items 0 to 5, and the no-news marker is hidden only if at least
    /// one was made. The result is true only when something is unseen: with no saved preferences
    /// every entry counts, otherwise only ids missing from preferences.ids. The whole current log
    /// is saved through BattleLogger afterwards, whether or not anything was new.
    /// </summary>
    public bool LoadNews(User user, bool popup = false)
    {
        if (user.battleLog == null)
            return false;

        var i = 0;
        for (i = 0; i < Mathf.Min(user.battleLog.Count, 6) ; i++ )
        {
            var newItem = NewsManager.instance.CreateNewItem(i);
            newItem.Set(user.battleLog[i].type, 
                        user.battleLog[i].userName, 
                        user.battleLog[i].time, 
                        user.battleLog[i].result,
                        user.battleLog[i].socialId,
                        user.battleLog[i].avatar);

            newItem.transform.SetParent(NewsManager.instance.grid.transform, false);
            NewsManager.instance.grid.SetLayoutVertical();
        }
        if (i > 0)
            NewsManager.instance.m_NoNews.SetActive(false);
        
        var preferences = BattleLogger.instance.Load(user);
        var logsToShow = user.battleLog;
        var resul = false;
        if (logsToShow != null && logsToShow.Count > 0)
        {
            if (preferences == null)
            {
                resul = true;
                Debug.Log("NEWS: " + logsToShow.Count);
                if(popup)
                    BannerManager.instance.Show(logsToShow);
                else
                    NewsManager.instance.Open();
            }
            else
            {
                var logsToShowList = new List<BattleLog>();
                for (i = 0; i < logsToShow.Count; i++)
                {
                    if (!preferences.ids.Contains(logsToShow[i].id))
                        logsToShowList.Add(logsToShow[i]);
                }
                if (logsToShowList.Count > 0)
                {
                    resul = true;
                    Debug.Log("NEWS: " + logsToShowList.Count);
                    if (popup)
                        BannerManager.instance.Show(logsToShowList);
                    else
                        NewsManager.instance.Open();
                }
            }
        }

        BattleLogger.instance.Save(user, user.battleLog);
        return resul;
    }

	/// <summary>
	/// This works in two passes. With no cached friends, it asks Facebook for friends and requests
	/// a ranking for them. It then stores response.ranking and calls itself again to draw. Null
	/// friends show the not-connected panel only when Facebook is not logged in; otherwise nothing
	/// is drawn. With a cache, the local user is added, the list is sorted, up to 25 rows are
	/// numbered from 1, and three invite items follow.
	/// </summary>
	public void LoadFriendsLeaderboards()
	{
		LeaderboardManager.instance.ClearFriends();
		LeaderboardManager.instance.ShowNotConnectedPanel(false);

		if(m_LastFriends == null)
		{
			FacebookHelper.GetFriends((fbFriends) =>
			{
				if (fbFriends != null)
				{
					var rankingRequest = Client.instance.Ranking(localUser.id, fbFriends, (request, response) =>
					{
						if (response != null && response.ranking != null)
						{
							m_LastFriends = response.ranking;
							instance.LoadFriendsLeaderboards();
						}
					});
					StartCoroutine(rankingRequest);
				}
				else if (!FacebookHelper.IsLoggedIn)
				{
					LeaderboardManager.instance.ShowNotConnectedPanel(true);
				}
			});
			return;
		}

		var leaderboard = new List<User>(m_LastFriends);
		leaderboard.Add(GameManager.instance.localUser);
		leaderboard.Sort(m_Sorter);
		
		var i = 0;
		for (i = 0; i < Mathf.Min(leaderboard.Count, 25) ; i++ )
		{
			var newItem = LeaderboardManager.instance.CreateFriend(i);
			newItem.Set(i + 1, leaderboard[i].name, leaderboard[i].xp, leaderboard[i].socialId, leaderboard[i]);
			newItem.transform.SetParent(LeaderboardManager.instance.friendGrid.transform, false);
		}

		// Add 3 extra invites		
		for(i=0;i<3;i++){
			var actionItem = LeaderboardManager.instance.CreateInvite(i);
			actionItem.transform.SetParent(LeaderboardManager.instance.friendGrid.transform, false);
		}
	}

    List<User> m_LastRankings;
	List<User> m_LastFriends;

    /// <summary>
    /// Sorts by xp, highest first. Ties go to the smaller modified value, then to the smaller id. A
    /// modified of 0 is written back as int.MaxValue on the User itself, so that user sorts after
    /// others with the same xp from now on. For example, two users with 500 xp and modified 0 and
    /// 40: the one with 40 comes first.
    /// </summary>
    Comparison<User> m_Sorter = (x, y) =>
        {
            var r2 = y.xp.CompareTo(x.xp);
            if (r2 == 0)
            {
                if (x.modified == 0)
                {
                    x.modified = int.MaxValue;
                }
                if (y.modified == 0)
                {
                    y.modified = int.MaxValue;
                }
                var r = x.modified.CompareTo(y.modified);
                if (r == 0)
                {
                    return x.id.CompareTo(y.id);
                }
                return r;
            }
            return r2;
        };

    /// <summary>
    /// Works on a copy of the cached ranking. If the local user is listed, that entry is swapped
    /// for the live localUser so its current xp decides the place. If not, and the local xp beats
    /// the last entry's xp, the last entry is dropped for localUser and the list is sorted again,
    /// keeping its length. Up to 25 rows are drawn.
    /// </summary>
    void _LoadLeaderboards()
    {
        if (m_LastRankings == null)
        {
            return;
        }

        List<User> leaderboard = new List<User>(m_LastRankings);

        var existingUser = leaderboard.Find(u => u.id == localUser.id);
        if (existingUser != null)
        {
            leaderboard.Remove(existingUser);
            leaderboard.Add(localUser);
        }
        leaderboard.Sort(m_Sorter);

        if (existingUser == null && leaderboard.Count > 0 && localUser.xp > leaderboard[leaderboard.Count - 1].xp)
        {
            leaderboard.RemoveAt(leaderboard.Count - 1);
            leaderboard.Add(localUser);
            leaderboard.Sort(m_Sorter);
        }

        var i = 0;
        for (i = 0; i < Mathf.Min(leaderboard.Count, 25); i++)
        {
            var newItem = LeaderboardManager.instance.Create(i);
            newItem.Set(i + 1, leaderboard[i].name, leaderboard[i].xp, leaderboard[i].socialId, leaderboard[i]);
            newItem.transform.SetParent(LeaderboardManager.instance.grid.transform, false);
        }
    }

    /// <summary>
    /// Rankings are requested only while m_LastRankings is null. A null response leaves it null, so
    /// the next call tries again; once cached, this method never requests it again.
    /// </summary>
    public void LoadLeaderboards() {
        LeaderboardManager.instance.Clear();

        if (m_LastRankings == null)
        {
            Request rankingRequest = Client.instance.Ranking(localUser.id, (req, res) => {
                if (res != null) {
                    m_LastRankings = res.ranking;     
                    _LoadLeaderboards();                    
                }
            });
            StartCoroutine(rankingRequest);
            return;
        }
        _LoadLeaderboards();    
	    return;		
    }

    /// <summary>
    /// Unlike LoadNews, this hides old items first and re-activates each created item. It sets the
    /// no-news marker either way, and it neither checks for unseen entries nor saves.
    /// </summary>
    public void RefreshNews()
    {
        NewsManager.instance.SetItemsActive(false);
        if (m_LocalUser.battleLog == null)
        {
            NewsManager.instance.m_NoNews.SetActive(true);
            return;
        }

        var battleLog = m_LocalUser.battleLog;
        var i = 0;
        for (i = 0; i < Mathf.Min(battleLog.Count, 6); i++)
        {
            var newItem = NewsManager.instance.CreateNewItem(i);
            newItem.Set(battleLog[i].type, battleLog[i].userName, battleLog[i].time, battleLog[i].result, 
                battleLog[i].socialId, battleLog[i].avatar);
            newItem.transform.SetParent(NewsManager.instance.grid.transform, false);
            newItem.gameObject.SetActive(true);
            NewsManager.instance.grid.SetLayoutVertical();
        }
        NewsManager.instance.m_NoNews.SetActive(i == 0);
    }

    public void RefreshIsland()
    {
        TownManager.instance.CreateUserTown(localUser);
    }
	
	#endregion

	public void ConnectToFB()
	{
		m_Loader.LinkUserWithFB();
	}

	/// <summary>
	/// Clearing m_LastFriends through LogOut makes the next friends leaderboard request new data.
	/// </summary>
	public void DisconnectFromFB()
	{
		m_Loader.DisconnectFromFB();
		this.LogOut();
	}

	public void LogOut()
	{
		m_LastFriends = null;
	}

	/// <summary>
	/// The callback goes straight to Loader.RefreshUserData, and this coroutine ends when that one
	/// does.
	/// </summary>
	public IEnumerator RefreshGameData(Action<LoginPayload, LoginPayload> callback)
	{
		yield return StartCoroutine(m_Loader.RefreshUserData(localUser.id, localUser.socialId, callback));
	}

	#region Spins

	#region Events

	/// <summary>
	/// This only switches screens; the attack or steal itself starts in OnSpinResultAnimationEnded
	/// once the FX finishes.
	/// </summary>
	void OnSpinResultReceived(int result)
	{
		// -1 marks a failed spin. Other values are matched against SpinnerResult.ResultType.
		if(result == -1)
		{
			UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_GENERIC_ERROR_TITLE"), Language.Get("POPUP_SPIN_ERROR_TEXT"), true);
		}
		else if (result == (int)Spinner.SpinnerResult.ResultType.Attack)
		{
			UIManager.instance.CurrentScreen = UIManager.Screen.Attack;
		} 
		else if (result == (int)Spinner.SpinnerResult.ResultType.Steal)
		{
			UIManager.instance.CurrentScreen = UIManager.Screen.Steal;
		}
	}

	/// <summary>
	/// A failed start leads to the spins purchase popup. It gets the seconds until
	/// energyRefillTimer, converted by TimeHelper. A successful start only refreshes the shield
	/// display.
	/// </summary>
	void OnSpinBeginned(bool success)
	{
		if (success)
		{			
			UIManager.instance.UpdateUserShield(localUser.shields);		
		}
		
		if (!success)
		{
			var waitTime = (float)TimeHelper.TimeToSeconds(localUser.energyRefillTimer);
			// Show zero spins purchase popup
			m_PurchaseManager.ShowSpinsPopUp(waitTime);
		}
	}

	/// <summary>
	/// Forwards the spin result to SuperRefresh, or -1 in its place when there is no payload.
	/// </summary>
	void OnSpinFinished(SpinPayload spinResult)
	{
        if (spinResult != null) {
            Client.instance.SuperRefresh(spinResult.result);
        } else {
            Client.instance.SuperRefresh(-1);
        }
		
	}
	
	/// <summary>
	/// An attack uses only targets[0], so it needs at least one target, while a steal gets the
	/// whole list. Both pass false, where HandleUserStatus passes true when restoring, and call
	/// UpdateEnergy(false).
	/// </summary>
	void OnSpinResultAnimationEnded(SpinPayload spinResult)
	{
		if (spinResult == null)
			return;

		var result = spinResult.result;
		
		if (spinResult.result == (int)Spinner.SpinnerResult.ResultType.Attack)
		{
			StartCoroutine(AttackManager.instance.BeginAttack(spinResult.targets[0], false));			
			VideoRewardManager.instance.UpdateEnergy(false);			
		}
		else if (result == (int)Spinner.SpinnerResult.ResultType.Steal)
		{
			StealManager.instance.BeginSteal(spinResult.targets, false);        
			VideoRewardManager.instance.UpdateEnergy(false);
		}        
	}

	#endregion	
	
	#endregion
	
	#region User Data
	
	/// <summary>
	/// Runs first in the login coroutine. It replaces m_LocalUser with the payload user and syncs
	/// TimeHelper to server time before EnergyManager starts ticking. It then starts the social,
	/// purchase, game-services, crash, attribution and notification setup with the user's id.
	/// </summary>
	void UpdateLoginData(LoginPayload loginResponse)
	{
		m_LocalUser = loginResponse.user;		
		TimeHelper.SyncTime(loginResponse.serverTime);
		
		SocialDataManager.instance.Init(loginResponse.user.id);
		
		GetUserName(loginResponse);
		GetInvitableFriends();
		EnergyManager.instance.StartTicking();
		m_PurchaseManager.Init(loginResponse.user);

		GameServicesManager.instance.AutoAuthenticate((success) =>
		{
			UIManager.instance.RefreshGameServicesButtons();
		});

        UnityCrashRept.Init(loginResponse.user.id);

        AppFlyerStartUp.Init(loginResponse.user.id);

        VideoRewardManager.instance.ReScheduleNotification();
        
        AppsFlyerTrackerCallbacks.SendCampaignMetric();

        loginResponse.user.SetUserEmail();
	}

	/// <summary>
	/// Only id and socialId are stored; this returns a new User with just those two set, the
	/// reverse of SavePreferenceData.
	/// </summary>
	public User LoadPreferenceData()
	{
		User user = new User();
		user.id = PreferenceManager.instance.data.id;
		user.socialId = PreferenceManager.instance.data.socialId;
		
		return user;
	}
	
	public void SavePreferenceData(User newUser)
	{
		PreferenceManager.instance.data.id = newUser.id;
		PreferenceManager.instance.data.socialId = newUser.socialId;
		PreferenceManager.instance.Save();
	}
	
	#region User Info
	
	/// <summary>
	/// The payload name is shown at once. If the avatar fetch fails, the name is replaced with
	/// user.Name() and the default avatar is shown.
	/// </summary>
	void GetUserName(LoginPayload loginResponse)
	{
        Debug.Log("Name=" + loginResponse.user.name + ", email=" + loginResponse.user.email + "-");
		UIManager.instance.UpdateUserName(loginResponse.user.name);
		loginResponse.user.GetAvatar((success, avatar) =>
		{
			if (success)
				UIManager.instance.UpdateUserAvatar(avatar);
			else
			{
				UIManager.instance.UpdateUserName(loginResponse.user.Name());
				UIManager.instance.SetDefaultUserAvatar();
			}
		});
	}
	
	/// <summary>
	/// The local name changes before the server answers. On success UserNameCallback replaces the
	/// whole local user with the returned one; on failure it only logs, and the local change stays.
	/// </summary>
	void SetUserName(string newUserName)
	{
		instance.localUser.name = newUserName;
		StartCoroutine(Client.instance.SetUserName(instance.localUser.id, instance.localUser.name, UserNameCallback));
	}
	
	void UserNameCallback(NamePayload requestPayload, NamePayload resultPayload)
	{
		if (resultPayload != null)
		{
			m_LocalUser = resultPayload.user;
			UIManager.instance.UpdateUserName(localUser.name);
		}
		else
		{
			Debug.Log("Error setting user name");
		}
	}

	/// <summary>
	/// Null or empty emails are ignored. On failure UserEmailCallback only logs, so the local email
	/// keeps the new value.
	/// </summary>
	public void SetUserEmail(string newUserEmail)
	{
        if (!string.IsNullOrEmpty(newUserEmail))
        {
            instance.localUser.email = newUserEmail;
            StartCoroutine(Client.instance.SetUserEmail(instance.localUser.id, instance.localUser.email, UserEmailCallback));
        }
	}
	
	void UserEmailCallback(EmailPayload requestPayload, EmailPayload resultPayload)
	{
        if (resultPayload == null)
		{
			Debug.Log("Error setting user email");
		}
	}
	
	/// <summary>
	/// When logged in, a successful call lists friends with true. A failure without the
	/// user_friends permission lists the returned friends with false, and any other failure passes
	/// null with true. GetFriends is then called with no callback. When not logged in, the invite
	/// panel is marked as not logged.
	/// </summary>
	void GetInvitableFriends()
	{
		if(FacebookHelper.IsLoggedIn)
		{
			FacebookHelper.GetInvitableFriends((success, friends) =>
			{
                if (success)
                {
                    UIManager.instance.CreateFriendsList(friends, true);
                }
                else if (FacebookHelper.HasPermission("user_friends") == false)
                {
                    UIManager.instance.CreateFriendsList(friends, false);
                }
                else
                {
                    UIManager.instance.CreateFriendsList(null, true);
                }

                FacebookHelper.GetFriends(null);
			});
			return;
		}
		UIManager.instance.SetInvitePanelAsLogged(false);
	}
	
	#endregion
	
	#endregion
	
	#region User Status
	
	/// <summary>
	/// The screen is chosen from the saved state before anything is restored. eventSystem keeps the
	/// instance captured before the wait, so that same one is re-enabled even if
	/// EventSystem.current changes.
	/// </summary>
	IEnumerator HandleUserStatus(LoginPayload loginResponse)
	{
		UserStates state = (UserStates)loginResponse.user.state;
		switch (state)
		{
			case UserStates.none:
				UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
				break;
			case UserStates.attack:
				UIManager.instance.CurrentScreen = UIManager.Screen.Attack;
				break;
			case UserStates.steal:
				UIManager.instance.CurrentScreen = UIManager.Screen.Steal;
				break;
		}
		
		// Input is turned off for 1 s while the screen switches, and again during a restored
		// attack or raid. It is turned back on once the restore is done, on every branch.
		var eventSystem = EventSystem.current;
		EventSystem.current.enabled = false;
		
		yield return new WaitForSeconds(1);
		
		// An attack state with no targets logs and falls through to the final re-enable, without
		// starting an attack.
		switch (state)
		{
			case UserStates.none:
				break;
			case UserStates.attack:
				if (loginResponse.targets != null && loginResponse.targets.Count > 0)
				{
					FXManager.instance.LoadingFX((int)UserStates.attack);
					yield return StartCoroutine(AttackManager.instance.BeginAttack(loginResponse.targets[0], true));
					
					eventSystem.enabled = true;
					
					yield break;
				}
				Debug.Log("------->target NULL");
				break;
			case UserStates.steal:
				FXManager.instance.LoadingFX((int)UserStates.steal);
				yield return StealManager.instance.BeginSteal(loginResponse.targets, true);
				eventSystem.enabled = true;
				break;
			default:
				Debug.LogError("Invalid state?");
				break;
		}
		eventSystem.enabled = true;
	}
	
	#endregion

}
