/*
 * Keeps a per-user record of the invitation tokens sent today, the time of the last invite and a
 * reward-collected flag. The record is stored in PlayerPrefs as protobuf bytes that are encrypted
 * and then Base64-encoded. Init prefixes the storage key with a user id and loads the record. Read
 * decrypts and deserializes the record, then clears the list once a calendar day has passed since
 * the last invite. The record is saved when the app loses focus or quits.
 */
using UnityEngine;
using Core;
using System.IO;
using System.Collections.Generic;
using Serialization;
using Serializer = Serialization.Serializer;
using System;
using Messages;

namespace Utils
{
    public class SocialDataManager : Singleton<SocialDataManager>
    {
        [SerializeField]
        private string      m_PrefFileName;
        /// <summary>
        /// Init prepends the id on every call, so it is meant to run once per user: id 7 gives
        /// 7friendspreferences, and a second call gives 77friendspreferences.
        /// </summary>
        private string      m_PlayerPrefKey = "friendspreferences";
        const string        k_Password = "<ENCRYPTION_PASSWORD>";

        private SocialData  m_Data = new SocialData();

        public SocialData data
        {
            get { return m_Data; }
        }

        public void Init(string id)
        {
            
            m_PlayerPrefKey = id + m_PlayerPrefKey; 
            Read();
        }

        /// <summary>
        /// The stored string is the Base64 of the encrypted protobuf bytes; a failure while
        /// encrypting or storing is logged and returns false.
        /// </summary>
        public bool Save()
        {

            using (MemoryStream stream = new MemoryStream())
            {
                Serializer.instance.typeModel.Serialize(stream, m_Data);
                try
                {
                    var bytes = Core.Cryptography.Encrypt(stream.ToArray(), k_Password);
                    PlayerPrefs.SetString(m_PlayerPrefKey, Convert.ToBase64String(bytes));
                    PlayerPrefs.Save();
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return false;
                }

            }
        }

        public bool Read()
        {
            // An absent or empty entry counts as success and leaves m_Data at its defaults.
            string data = PlayerPrefs.GetString(m_PlayerPrefKey, null);
            if (String.IsNullOrEmpty(data)) // first time user possibility
            {
                return true;
            }

            try
            {
                var bytes = Convert.FromBase64String(data);
                using (MemoryStream stream = new MemoryStream(Core.Cryptography.Decrypt(bytes, k_Password)))
                {
                    // The record is merged into the existing m_Data instance, and LoadSocialData
                    // then applies the daily reset to what was read.
                    Serializer.instance.typeModel.Deserialize(stream, m_Data, typeof(SocialData));
                    LoadSocialData();
                    return true;
                }
            }
            catch (Exception e)
            {
                // A Base64, decryption or deserialization error is logged and reported as false.
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Compares calendar dates, not elapsed hours: an invite at 23:50 and a check at 00:10 the
        /// next day give TotalDays 1, which clears the list, the time and the reward flag. An
        /// invitationTime of 0 means no invite is recorded.
        /// </summary>
        public void LoadSocialData()
        {           
            if (data.invitationTime != 0)
            {
                DateTime previousInvitationDate = TimeHelper.GetDateFromEpoch(m_Data.invitationTime);
                DateTime currentDate = TimeHelper.GetEpochNowDate();
                TimeSpan tSpan = currentDate.Date.Subtract(previousInvitationDate.Date);

                if (tSpan.TotalDays >= 1 && m_Data.socialNames != null)
                {
                    Debug.Log("Invited more than 1 ago, erasing list");
                    m_Data.socialNames.Clear();
                    m_Data.invitationTime = 0;
                    m_Data.allInvitedRewardCollected = false;
                }
            }
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries not yet checked, keeping only
        /// the tokens still present in pendingInvites.
        /// </summary>
        public void UpdateInvitableList(List<string> pendingInvites)
        {
            if (m_Data != null && m_Data.socialNames != null)
            {
                for (int i = m_Data.socialNames.Count - 1; i >= 0; i--)
                {
                    if (!pendingInvites.Contains(m_Data.socialNames[i]))
                    {
                        m_Data.socialNames.RemoveAt(i);
                    }

                }
            }
        }

        /// <summary>
        /// A new token also restamps invitationTime, which LoadSocialData uses for the next-day
        /// reset; a duplicate token changes nothing.
        /// </summary>
        public void UpdateSocialData(string invitationToken)
        {
            SocialData data = m_Data;

            if (data.socialNames == null)
            {
                data.socialNames = new List<string>();
            }

            if (!data.socialNames.Contains(invitationToken))
            {
                data.socialNames.Add(invitationToken);
                data.invitationTime = TimeHelper.GetEpochNow();
            }
        }

        public bool IsFriendInvitedToday(string socialId)
        {
            if (m_Data.socialNames != null)
            {
                return m_Data.socialNames.Contains(socialId);
            }
            else
            {
                return false;
            }
        }

        public int NumberOfFriendsInvitedToday()
        {
            if (m_Data.socialNames != null)
            {
                return m_Data.socialNames.Count;
            }
            else
            {
                return 0;
            }
        }

        public void UpdateRewardCollected(bool allInvitationCollected)
        {
            m_Data.allInvitedRewardCollected = allInvitationCollected;
        }

        public bool IsRewardCollected()
        {
            return m_Data.allInvitedRewardCollected;
        }

        /// <summary>
        /// Saves whenever the app loses focus, not only on quit.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            if (!focusStatus)
            {
                Save();
            }
        }
        private void OnApplicationQuit()
        {
            Save();
        }
        #region debug
        [ContextMenu("Reset SocialPrefs")]
        public void ResetPlayerPrefs()
        {
            Debug.Log("----------->Removing Socail playerPrefs=");
            m_Data = null;
            if (PlayerPrefs.HasKey(m_PlayerPrefKey))
            {
                Debug.Log("-------->HasKey=" + m_PlayerPrefKey);
            }
            else
            {
                Debug.Log("-------->Dont have jey");
            }
            PlayerPrefs.DeleteKey(m_PlayerPrefKey);

            PlayerPrefs.SetString(m_PlayerPrefKey, null);
            PlayerPrefs.Save();
        }
        #endregion	
    }
}
