/*
 * Initializes Unity Ads with the platform's game id and manages rewarded videos that grant energy.
 * ShowVideoReward plays an ad, and a finished view asks the server for the reward and then counts
 * the view. After VideoRewardAmountPerDay views, a cooldown start time is stored.
 * IsVideoRewardEnabled reads that time, schedules one reminder while the cooldown runs and clears
 * the keys once it has passed; CoolDownTime formats the remaining time from the values that check
 * set. UpdateEnergy tells UIManager whether the video panel may show as energy crosses 10.
 */
using UnityEngine;
using System;
using Core;
using System.Collections.Generic;
using Messages;
using UI;
using Metrics;
using Network;

using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

namespace Utils
{
    public class VideoRewardManager : Singleton<VideoRewardManager>
    {
        [SerializeField]
        private bool m_EnableTestMode;
        [SerializeField]
        private string m_IosGameId = "<IOS_GAME_ID>";
        [SerializeField]
        private string m_AndroidGameId = "<ANDROID_GAME_ID>";
      
        private DateTime m_CurrentDate;
        private DateTime m_OldDate;
        private TimeSpan m_DifferenceTime;
        private TimeSpan m_CooldownSpan;

        /// <summary>
        /// -1 means no energy has been seen yet, so the first UpdateEnergy call always counts as a
        /// change.
        /// </summary>
        private int m_LastEnergy = -1;

        /// <summary>
        /// Every platform other than Android uses the iOS id, and nothing is initialized where ads
        /// are not supported.
        /// </summary>
        protected override void Start()
        {
            string gameId = null;
            if (Application.platform == RuntimePlatform.Android)
            {
                gameId = m_AndroidGameId;
            }
            else
            {
                gameId = m_IosGameId;
            }

            if (!Advertisement.isSupported)
                return;

            if (String.IsNullOrEmpty(gameId))
            {
                Debug.LogError("Failed to initialize Unity Ads. Game ID is null or empty.");
            }
            else if (!Advertisement.isSupported)
            {
                Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
            }
            else if (Advertisement.isInitialized)
            {
                Debug.Log("Unity Ads is already initialized.");
            }
            else
            {
                Debug.Log(String.Format("Initialize Unity Ads using Game ID {0} with Test Mode {1}.",
                    gameId, (m_EnableTestMode ? "enabled" : "disabled")));
                Advertisement.Initialize(gameId, m_EnableTestMode);
            }
        }

        /// <summary>
        /// Calls to this method are compiled out of any calling file where neither UNITY_IOS nor
        /// UNITY_ANDROID is defined.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_IOS")]
        [System.Diagnostics.Conditional("UNITY_ANDROID")]
        public void UpdateEnergy(bool tryShowButton)
        {
            int energy = GameManager.instance.localUser.energy;
            // UIManager is told only on a change that lands below 10 or crosses up from below 10.
            // For example, 12 to 9 sends true, 9 to 12 sends false, and 12 to 15 sends nothing; a
            // first call with 15 sends false because -1 counts as below 10.
            if (energy != m_LastEnergy)
            {
                if (energy < 10)
                {
                    UIManager.instance.CanShowVideoRewardPanel(energy < 10);
                }
                else if (m_LastEnergy < 10)
                {
                    UIManager.instance.CanShowVideoRewardPanel(energy < 10);
                }

                m_LastEnergy = energy;
            }

            if (tryShowButton)
            {
                UIManager.instance.ShowVideoRewardPanel();
            }
            
        }
        public void ShowVideoReward()
        {
            if (Advertisement.IsReady())
            {
                var options = new ShowOptions();
                // The result is matched by its enum name; any value other than Finished, Skipped
                // or Failed gets the failure popup and no metric.
                options.resultCallback = (result) =>
                {
                    string resultText = result.ToString();
                    if (resultText == "Finished")
                    {
                        SendMetric("VideoFinished");
                        // The effects run only on a non-null response, in this order: feedback,
                        // then view counting, then an energy refresh that also shows the panel.
                        StartCoroutine(Client.instance.VideoReward(GameManager.instance.localUser.id, (req, res) =>
                        {
                            if (res != null)
                            {
                                FXManager.instance.ShowEnergyRewardFeedback();
                                UpdateVideoViewCount();
                                UpdateEnergy(true);
                            }
                        }));
                    }
                    else if (resultText == "Skipped")
                    {
                        UIManager.instance.ShowBasicPopUp(Language.Get("VIDEO_REWARD_TITLE"), Language.Get("VIDEO_REWARD_SKIPPED"),true);
                        SendMetric("VideoSkipped");
                    }
                    else if (resultText == "Failed")
                    {
                        UIManager.instance.ShowBasicPopUp(Language.Get("VIDEO_REWARD_TITLE"), Language.Get("VIDEO_REWARD_FAILED"), true);
                        SendMetric("VideoFailed");
                    }
                    else
                    {
                        UIManager.instance.ShowBasicPopUp(Language.Get("VIDEO_REWARD_TITLE"), Language.Get("VIDEO_REWARD_FAILED"), true);
                    }
                };

                Advertisement.Show(null, options);
            }
            else
            {
                UIManager.instance.ShowBasicPopUp(Language.Get("VIDEO_REWARD_TITLE"), Language.Get("VIDEO_REWARD_FAILED"), true);
            }
        }

        /// <summary>
        /// The stored value is a DateTime.ToBinary string written when the daily count ran out.
        /// With a 3,600,000 ms constant and 1000 seconds elapsed, this returns false and schedules
        /// the reminder 2600 seconds out, only once because of the notif key. From 3600 seconds on,
        /// all keys are deleted and it returns true.
        /// </summary>
        public bool IsVideoRewardEnabled()
        {
            if (PlayerPrefs.HasKey(c_PrefKey))
            {
                long temp = Convert.ToInt64(PlayerPrefs.GetString(c_PrefKey));
                m_OldDate = DateTime.FromBinary(temp);

                m_CurrentDate = DateTime.Now;
                // m_CooldownSpan and m_OldDate are set only here; CoolDownTime uses them, so call this
                // method first.
                m_CooldownSpan = TimeSpan.FromMilliseconds(Constants.VideoRewardCooldownMiliSeconds);
                m_DifferenceTime = m_CurrentDate.Subtract(m_OldDate);

                // Truncates to whole seconds, so 59.9 seconds elapsed counts as 59.
                long diffInSec = m_DifferenceTime.Ticks / TimeSpan.TicksPerSecond;
                int defaultInSec = Constants.VideoRewardCooldownMiliSeconds / 1000;
                if (diffInSec < defaultInSec)
                {
                    if (!PlayerPrefs.HasKey(c_PrefKeyNofif))
                    {
                        NotificationsManager.instance.Schedule(defaultInSec - diffInSec, Language.Get("VIDEO_REWARD_NOTIFICATION"), "icon.png", "sound.wav");
                        PlayerPrefs.SetInt(c_PrefKeyNofif, 1);
                    }
                    return false;
                }
                else if (diffInSec >= defaultInSec)
                {
                    DeleteKeys();
                    return true;
                }
                else
                {
                    DeleteKeys();
                    return true;
                }
            }


            return true;
        }

        /// <summary>
        /// Uses m_OldDate and m_CooldownSpan as last set by IsVideoRewardEnabled, and hasEnded
        /// becomes true once the remaining time is negative. Only hours, minutes and seconds are
        /// formatted, so 25 h 3 m 4 s shows as 01:03:04.
        /// </summary>
        public string CoolDownTime(out bool hasEnded)
        {
            m_CurrentDate = DateTime.Now;
            m_DifferenceTime = m_CurrentDate.Subtract(m_OldDate);
            TimeSpan leftTime = m_CooldownSpan.Subtract(m_DifferenceTime);
            hasEnded = leftTime.TotalMilliseconds < 0;
           
            return string.Format("{0:D2}:{1:D2}:{2:D2}", leftTime.Hours ,leftTime.Minutes, leftTime.Seconds);
        }

        /// <summary>
        /// Runs the cooldown check again, which schedules a reminder only if the notif key is
        /// absent and the cooldown is still running.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_ANDROID")]
        [System.Diagnostics.Conditional("UNITY_IOS")]
        public void ReScheduleNotification()
        {
            if (!Advertisement.isSupported)
                return;

            IsVideoRewardEnabled();
        }

        /// <summary>
        /// Logs the action to server analytics under the current screen and to analytics for the
        /// Facebook platform.
        /// </summary>
        private void SendMetric(string actionType)
        {
            List<string> actionArgs = new List<string>();
            actionArgs.Add(actionType);
            AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "VideoReward", actionArgs);
            AnalyticsHelper.instance.Log("VideoReward", "VideoReward", actionType, 0, null, AnalyticsHelper.Platform.Facebook);
        }

        /// <summary>
        /// Returns early during a cooldown, and drops the daily counter and its timestamp once a
        /// day has passed. The counter defaults to 1 and is raised after each view until it reaches
        /// VideoRewardAmountPerDay, when the cooldown start is stored instead. With a limit of 3,
        /// the first view stores 2, the second 3, and the third starts the cooldown.
        /// </summary>
        private void UpdateVideoViewCount()
        {
            if (!IsVideoRewardEnabled())
            {
                return;
            }

            string value;
            if (PlayerPrefs.HasKey(c_PrefKeyCountTime))
            {
                value = PlayerPrefs.GetString(c_PrefKeyCountTime);
                long valueInEpoch = Convert.ToInt64(value);
                if (TimeHelper.HasOneDayPass(valueInEpoch))
                {
                    PlayerPrefs.DeleteKey(c_PrefKeyCount);
                    PlayerPrefs.DeleteKey(c_PrefKeyCountTime);
                }
            }

            int val = 1;
            val = PlayerPrefs.GetInt(c_PrefKeyCount, 1);            
            if (val < Constants.VideoRewardAmountPerDay)
            {
                val++;
                PlayerPrefs.SetInt(c_PrefKeyCount, val);
                PlayerPrefs.SetString(c_PrefKeyCountTime, TimeHelper.GetEpochNow().ToString());
            }
            else
            {
                PlayerPrefs.SetString(c_PrefKey, DateTime.Now.ToBinary().ToString());
                PlayerPrefs.DeleteKey(c_PrefKeyCount);
                PlayerPrefs.DeleteKey(c_PrefKeyCountTime);
            }

            PlayerPrefs.Save();
        }

        #region Debug
        /// <summary>
        /// Clears every video-reward key, which ends any cooldown and resets the daily count;
        /// IsVideoRewardEnabled calls this once the cooldown has passed.
        /// </summary>
        [UnityEngine.ContextMenu("Delete Keys")]
        public void DeleteKeys()
        {
            PlayerPrefs.DeleteKey(c_PrefKey);
            PlayerPrefs.DeleteKey(c_PrefKeyCount);
            PlayerPrefs.DeleteKey(c_PrefKeyCountTime);
            PlayerPrefs.DeleteKey(c_PrefKeyNofif);            
            PlayerPrefs.Save();
        }

        private static string c_PrefKey = "vrSysNow";
        private static string c_PrefKeyCount = "vrSysCount";
        private static string c_PrefKeyCountTime = "vrSysCountTime";
        private static string c_PrefKeyNofif = "vrSysNotif";
        #endregion
    }
}
