/*
 * Keeps a PreferenceData object in PlayerPrefs. Save serializes it with the shared protobuf type
 * model, encrypts the bytes and stores them Base64-encoded under one key; Read reverses those
 * steps. Both methods log the exception and return false when encryption, decryption, decoding or
 * storage fails.
 */
using Core;
using Messages;
using ProtoBuf.Meta;
using System;
using System.IO;
using UnityEngine;

namespace Utils
{
    public class PreferenceManager : Singleton<PreferenceManager>
    {
        private const string k_Password = "<preferences-password>";
        private const string k_PlayerPrefKey = "preferences";

		[SerializeField] string m_PrefFileName;

        private PreferenceData m_Data = new PreferenceData();

        public PreferenceData data {
			get { return m_Data; }
		}
        
        /// <summary>
        /// Serialization runs outside the try block, so its exceptions propagate. Only encryption
        /// and storage are caught.
        /// </summary>
        public bool Save()
        {
            using (var stream = new MemoryStream())
            {
                TypeModel model = Serialization.Serializer.instance.typeModel;
                model.Serialize(stream, m_Data);

                try {
                    byte[] bytes = Cryptography.Encrypt(stream.ToArray(), k_Password);
                    PlayerPrefs.SetString(k_PlayerPrefKey, Convert.ToBase64String(bytes));
                    PlayerPrefs.Save();
                    return true;
                } catch (Exception e)
                {
                    Debug.LogException(e);
                    return false;
                }
            }
        }

        public bool Read()
        {
            // A missing or empty value counts as success and leaves m_Data as it was, e.g. default
            // values on first launch.
            var data = PlayerPrefs.GetString(k_PlayerPrefKey, null);
            if (string.IsNullOrEmpty(data))
                return true;

            try
            {
                byte[] bytes = Convert.FromBase64String(data);

                using (var stream = new MemoryStream(Cryptography.Decrypt(bytes, k_Password)))
                {
                    TypeModel model = Serialization.Serializer.instance.typeModel;
                    // Deserializes into the existing m_Data instance rather than replacing it.
                    model.Deserialize(stream, m_Data, typeof(PreferenceData));
                    return true;
                }
            }
            catch(Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Editor menu entry. It deletes every PlayerPrefs key, including the stored preferences
        /// and the "gs_autoLog", "Locals" and "Push" keys used elsewhere.
        /// </summary>
        [ContextMenu("Reset PlayerPrefs")]
        void ResetPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
        }
    }
}
