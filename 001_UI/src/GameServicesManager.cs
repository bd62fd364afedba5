/*
 * Wraps the native plugin's game services: sign-in and sign-out, the achievements and leaderboard
 * views, posting the user's level as a leaderboard score, and achievement progress reports. Public
 * entry points first check that a user is signed in, and otherwise do nothing. In builds without
 * UNITY_IOS or UNITY_ANDROID, calls to the [Conditional] methods are removed entirely, so their
 * callbacks never fire. A PlayerPrefs flag records a sign-out or a failed sign-in, and
 * AutoAuthenticate obeys it. Achievement percentages are cached after each sign-in and increased
 * locally before each report.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UI;
using UnityEngine;
using Debug = UnityEngine.Debug;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class GameServicesManager : Core.Singleton<GameServicesManager>
{

    /// <summary>
    /// Each member's name doubles as the achievement's global id, because CompleteAchievement
    /// reports ToString() of it; e.g. Pioneer reports "Pioneer".
    /// </summary>
    public enum AchievementId
    {
        Pioneer,
        PetCollector,
        TopRaider,
        Conqueror,
        TopCatJudge,
    }

    /// <summary>
    /// Set to 1 after a failed sign-in, a successful sign-out, or a services view closing while
    /// nobody is signed in. Set to 0 after a successful sign-in. Only AutoAuthenticate reads it.
    /// </summary>
    private static string s_AutoLogKey = "gs_autoLog";
    /// <summary>
    /// One leaderboard serves both for showing the board and for posting the level as the score.
    /// </summary>
    private static string s_LeaderboardId = "TopPlayers";

    /// <summary>
    /// Filled only by ExtractGID, in the same order as the plugin settings.
    /// </summary>
    private string[] m_leaderboardGIDList;
    private string[] m_achievementGIDList;

    /// <summary>
    /// Store the percentage of achievements which have been earned below this script. 
    /// The percentage of an achievement is key thing to report achievement score, you have to store it and increase its value when we earned a achievement a time. 
    /// </summary>
    private Dictionary<string,double> m_AchievementsPercentage;

    /// <summary>
    /// Subscribes to level changes while enabled. OnDisable removes the same handler, so a disabled
    /// instance posts no scores.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        UIManager.OnUserLevelChanged += HandleUserLevelChanged;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        UIManager.OnUserLevelChanged -= HandleUserLevelChanged;
    }

    /// <summary>
    /// Works as a toggle: a signed-in user is signed out, and anyone else goes through the sign-in
    /// flow. The callback gets the success of whichever operation ran.
    /// </summary>
    [Conditional("UNITY_IOS"), Conditional("UNITY_ANDROID")]
    public void Authenticate(System.Action<bool> callback)
    {
        if (IsAuthenticated())
        {
            SignOut(callback);
        }
        else
        {
            AuthenticateUser(callback);
        }
    }

    /// <summary>
    /// The silent sign-in is skipped, with callback(false), while the opt-out flag is 1, so a user
    /// who signed out is not signed back in. A flag of 0, or no flag at all, goes on to
    /// AuthenticateUser.
    /// </summary>
    [Conditional("UNITY_ANDROID"), Conditional("UNITY_IOS")]
    public void AutoAuthenticate(System.Action<bool> callback)
    {

        if (PlayerPrefs.GetInt(s_AutoLogKey, 0) == 1)
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        AuthenticateUser(callback);
    }

    /// <summary>
    /// Both view methods ignore the request, and never call closeCallback, when nobody is signed
    /// in.
    /// </summary>
    [Conditional("UNITY_IOS"), Conditional("UNITY_ANDROID")]
    public void ShowAchievements(System.Action closeCallback)
    {
        if (IsAuthenticated())
            ShowAchievementsUI(closeCallback);
    }

    [Conditional("UNITY_IOS"), Conditional("UNITY_ANDROID")]
    public void ShowLeaderboards(System.Action closeCallback)
    {
        if (IsAuthenticated())
            ShowLeaderboardUIWithGlobalID(s_LeaderboardId, closeCallback);
    }

    /// <summary>
    /// This method is not [Conditional], so it can return a value. On WebGL it returns false
    /// without touching the plugin.
    /// </summary>
    public bool IsGSAuthenticated()
    {
        if (Application.platform != RuntimePlatform.WebGLPlayer)
            return IsAuthenticated();

        return false;
    }

    /// <summary>
    /// Runs when a services view is dismissed. If no user is signed in at that point, it sets the
    /// opt-out flag so that AutoAuthenticate stays quiet afterwards.
    /// </summary>
    private void GameServicesUIClosed(System.Action closeCallback)
    {

        if (!IsAuthenticated())
        {
            PlayerPrefs.SetInt(s_AutoLogKey, 1);
        }

        if (closeCallback != null)
        {
            closeCallback();
        }
    }

    // A [Conditional] method cannot be a delegate target, so the event calls it through this one.
    private void HandleUserLevelChanged(string newLevel)
    {
        UserLevelChanged(newLevel);
    }

    /// <summary>
    /// newLevel must parse as an int: "12" posts a score of 12, text such as "abc" makes
    /// Convert.ToInt32 throw FormatException, and null becomes 0.
    /// </summary>
    [Conditional("UNITY_IOS"), Conditional("UNITY_ANDROID")]
    private void UserLevelChanged(string newLevel)
    {
        if (IsAuthenticated())
        {
            Debug.Log("ReportLeaderboard");
            ReportScoreWithGlobalID(s_LeaderboardId, System.Convert.ToInt32(newLevel));
        }
    }

    /// <summary>
    /// Reports one step of progress. A single-step achievement is sent as 100 percent, and a
    /// multi-step one adds its step share to the cached percentage.
    /// </summary>
    [Conditional("UNITY_ANDROID"), Conditional("UNITY_IOS")]
    public void CompleteAchievement(AchievementId achievementId)
    {
        if (IsAuthenticated())
        {
            ReportProgressWithGlobalID(achievementId.ToString());
        }
    }

    private bool IsAuthenticated()
    {
        return NPBinding.GameServices.LocalUser.IsAuthenticated;
    }

    /// <summary>
    /// There are three outcomes. If the plugin is available and nobody is signed in, it starts the
    /// asynchronous sign-in and the callback fires from its result. If the user is already signed
    /// in, it reloads the cache and calls back true at once. If the plugin is unavailable, it calls
    /// back false at once.
    /// </summary>
    private void AuthenticateUser(System.Action<bool> callback)
    {
        bool isAvailable = NPBinding.GameServices.IsAvailable();
        bool isAuthenticated = NPBinding.GameServices.LocalUser.IsAuthenticated;

        if (isAvailable && !isAuthenticated)
        {
            NPBinding.GameServices.LocalUser.Authenticate((_success, _error) =>
            {

                Debug.Log("Local user authentication finished success=" + _success);
                if (_success)
                {
                    Debug.Log("Sign-In Successfully");
                    Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
                    PlayerPrefs.SetInt(s_AutoLogKey, 0);
                    // Loads cached percentages after a successful sign-in (or below, when already
                    // signed in), because incremental achievements in ReportProgressWithGlobalID
                    // add onto them.
                    LoadAchievements();
                }
                else
                {
                    Debug.Log("Sign-In Failed with error " + _error);
                    PlayerPrefs.SetInt(s_AutoLogKey, 1);
                }

                if (callback != null)
                {
                    callback(_success);
                }
            });
        }
        else
        {
            if (isAuthenticated)
            {
                LoadAchievements();
            }

            if (callback != null)
            {
                callback(isAuthenticated);
            }
        }
    }

    /// <summary>
    /// The opt-out flag is set only when the sign-out succeeds; a failed sign-out leaves it as it
    /// was.
    /// </summary>
    private void SignOut(System.Action<bool> callback)
    {
        NPBinding.GameServices.LocalUser.SignOut((_success, _error) =>
        {
            if (_success)
            {
                Debug.Log("Local user is signed out successfully!");
                PlayerPrefs.SetInt(s_AutoLogKey, 1);
            }
            else
            {
                Debug.Log("Request to signout local user failed.");
                Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
            }

            if (callback != null)
            {
                callback(_success);
            }

        });
    }

    private void ReportScoreWithGlobalID(string _leaderboardGID, int score)
    {
        NPBinding.GameServices.ReportScoreWithGlobalID(_leaderboardGID, score, (_success, _error) =>
        {
            if (_success)
            {
                Debug.Log(string.Format("Request to report score to leaderboard with GID= {0} finished successfully.", _leaderboardGID));
                Debug.Log(string.Format("New score= {0}.", score));
            }
            else
            {
                Debug.Log(string.Format("Request to report score to leaderboard with GID= {0} failed.", _leaderboardGID));
                Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
            }
        });
    }

    /// <summary>
    /// The cache is replaced at once and filled only when the plugin answers, so until then
    /// GetAchievementPercentage starts from an empty cache.
    /// </summary>
    private void LoadAchievements()
    {
        m_AchievementsPercentage = new Dictionary<string, double>();
        NPBinding.GameServices.LoadAchievements((achievements, _error) =>
        {
            Debug.Log("Request to load achievements finished.");
            Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));

            if (achievements != null)
            {
                int _count = achievements.Length;
                Debug.Log(string.Format("Total loaded achievements= {0}.", _count));

                for (int _iter = 0; _iter < _count; _iter++)
                {
                    Debug.Log(string.Format("[Index {0}]: {1}", _iter, achievements[_iter]));
                    // Set, not added: a report made before the load returned has already stored the id.
                    m_AchievementsPercentage[achievements[_iter].GlobalIdentifier] = achievements[_iter].PercentageCompleted;
                }
            }
        });
    }

    /// <summary>
    /// Get the percentage of given achievement id
    /// </summary>
    private double GetAchievementPercentage(string globalAchievementId)
    {
        // An unknown id is stored with 0. This makes the result 0 and also guarantees that
        // UpdateAchievementPercentage finds the key afterwards.
        double _value = 0;
        if (m_AchievementsPercentage.TryGetValue(globalAchievementId, out _value))
        {
            return _value;
        }

        m_AchievementsPercentage.Add(globalAchievementId, _value);
        return _value;
    }

    /// <summary>
    /// Update the percentage of the given achievement id
    /// </summary>
    private void UpdateAchievementPercentage(string globalAchievementId, double newPercentage)
    {
        // Ids not yet cached are ignored. In ReportProgressWithGlobalID the
        // GetAchievementPercentage call just before this one has already inserted the id.
        if (m_AchievementsPercentage.ContainsKey(globalAchievementId))
        {
            m_AchievementsPercentage.Remove(globalAchievementId);
            m_AchievementsPercentage.Add(globalAchievementId, newPercentage);
        }
    }

    /// <summary>
    /// Report progress of achievement with the given global id
    /// </summary>
    private void ReportProgressWithGlobalID(string _achievementGID, int step = 1)
    {
        // Each call is worth step / steps × 100 percent. With 4 steps and step 1 that is 25, so a
        // cached 50 becomes 75, and 75 is both stored and reported. With a single step the value
        // is 100, and the cache is neither read nor written.
        int numberOfSteps = NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(_achievementGID);
        double newPercentage = ((double)step / (double)numberOfSteps) * 100;

        if (numberOfSteps > 1)
        {
            double currentPercentage = GetAchievementPercentage(_achievementGID); //Get the current percentage of current achievement , base on the ID.
            newPercentage = newPercentage + currentPercentage;                    //Calculate the new percentage by adding both percentage.
            UpdateAchievementPercentage(_achievementGID, newPercentage);          //Update the value of new Percentage
        }

        // The cache is updated before this request, so it keeps the new value whatever the
        // request's outcome.
        NPBinding.GameServices.ReportProgressWithGlobalID(_achievementGID, newPercentage, (_status, _error) =>
        {
            if (_status)
            {
                Debug.Log(string.Format("Request to report progress of achievement with GID= {0} finished successfully.", _achievementGID));
                Debug.Log(string.Format("Percentage completed= {0}.", newPercentage));
            }
            else
            {
                Debug.Log(string.Format("Request to report progress of achievement with GID= {0} failed.", _achievementGID));
                Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
            }
        });
    }

    private void ShowAchievementsUI(System.Action closeCallback)
    {
        Debug.Log("Sending request to show achievements view.");
        // Both views call GameServicesUIClosed from their dismissal callback, and that method then
        // runs closeCallback.
        NPBinding.GameServices.ShowAchievementsUI((_error) =>
        {
            Debug.Log("Achievements view dismissed.");
            Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
            GameServicesUIClosed(closeCallback);
        });
    }

    private void ShowLeaderboardUIWithGlobalID(string _leaderboadGID, System.Action closeCallback)
    {
        Debug.Log("Sending request to show leaderboard view.");
        // The leaderboard opens on the all-time scope.
        NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(_leaderboadGID, eLeaderboardTimeScope.ALL_TIME, (_error) =>
        {
            Debug.Log("Leaderboard view dismissed.");
            Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));

            GameServicesUIClosed(closeCallback);
        });
    }

    /// <summary>
    /// Copies the global ids from the plugin's leaderboard and achievement settings into the two
    /// arrays, in settings order; an empty collection yields an empty array.
    /// </summary>
    private void ExtractGID()
    {
        LeaderboardMetadata[] _leaderboardMetadataCollection = NPSettings.GameServicesSettings.LeaderboardMetadataCollection;
        int _leaderboardCount = _leaderboardMetadataCollection.Length;
        m_leaderboardGIDList = new string[_leaderboardCount];
        for (int i = 0; i < _leaderboardCount; i++)
        {
            m_leaderboardGIDList[i] = _leaderboardMetadataCollection[i].GlobalID;
        }

        AchievementMetadata[] _achievementMetadataCollection = NPSettings.GameServicesSettings.AchievementMetadataCollection;
        int _achievementCount = _achievementMetadataCollection.Length;
        m_achievementGIDList = new string[_achievementCount];
        for (int i = 0; i < _achievementCount; i++)
        {
            m_achievementGIDList[i] = _achievementMetadataCollection[i].GlobalID;
        }
    }
}
