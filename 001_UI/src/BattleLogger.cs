/*
 * Stores a user's battle log ids in PlayerPrefs as the base64 of a protobuf-serialized News
 * object, and reads them back. Load prefers an encrypted entry under the "b:" key and otherwise
 * reads the plain "b2:" entry. Save always writes "b2:" and deletes "b:", so the first save after
 * loading legacy data migrates it.
 */
using UnityEngine;
using System;
using System.IO;
using Core;
using ProtoBuf;
using Serialization;
using Serializer = Serialization.Serializer;
using Messages;
using System.Collections.Generic;
public class BattleLogger : Singleton<BattleLogger> {
    /// <summary>
    /// This is the key passed to Cryptography.Decrypt, and only for the legacy encrypted entry;
    /// Save never encrypts.
    /// </summary>
    const string k_Password = "PASSWORD_PLACEHOLDER";
    public bool Save(User u, List<BattleLog> b) 
    {
        using (var stream = new MemoryStream())
        {
            var data = new News ();
            // Only the ids are stored, not the whole BattleLog entries.
            data.ids = new List<int>(b.Count);
            for (int i = 0; i < b.Count;++i)
                data.ids.Add(b[i].id);
            Serializer.instance.typeModel.Serialize(stream, data);
            try  {
                var serialized = stream.ToArray();
                PlayerPrefs.SetString("b2:" + u.id, Convert.ToBase64String(serialized));
                PlayerPrefs.DeleteKey("b:" + u.id);
                PlayerPrefs.Save();
                return true;
            }
            catch(Exception e) {
                Debug.LogException(e);
                return false;
            }
        }
    }
    public News Load(User u) {
        var serialized = (string)null;
        var isDeprecated = false;
        // The legacy key wins whenever both keys exist.
        if (PlayerPrefs.HasKey ("b:" + u.id)) {
            serialized = PlayerPrefs.GetString ("b:" + u.id, null);
            isDeprecated = true;
        } else
            serialized = PlayerPrefs.GetString ("b2:" + u.id, null);
        
        // A missing key yields null here, and any decoding or deserialization failure below also
        // yields null.
        if (string.IsNullOrEmpty(serialized))
            return null;
        var result = new News();
        try 
        {
            var decoded = Convert.FromBase64String(serialized);
            if (isDeprecated)
            {
                using (var stream = new MemoryStream(Cryptography.Decrypt(decoded, k_Password))) 
                {
			        Serializer.instance.typeModel.Deserialize(stream, result, typeof(News));
			        return result;
		        }
            }
            else 
            {
		        using(var stream = new MemoryStream(decoded)) 
                {
			        Serializer.instance.typeModel.Deserialize(stream, result, typeof(News));
			        return result;
		        }
            }
        }
        catch(Exception e) {
            Debug.LogException(e);
            return null;
        }
    }
}
