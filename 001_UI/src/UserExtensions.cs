/*
 * Extension helpers for Messages.User: inventory slot lookup, a display name fallback and avatar
 * loading. Avatars come either from GameManager's built-in list or from GetFacebookAvatar, which
 * asks FacebookHelper for a picture URL, downloads it through Util.GetPicture on a GameManager
 * coroutine and caches sprites statically by social id. SetUserEmail pushes the Facebook email to
 * the server when the local user has none.
 */
using System.Collections.Generic;
using UnityEngine;

public static class UserExtensions {

  private static System.Action<bool, Sprite> om;
  private static System.Action<bool, string, string, string> oo;

  public static int GetInventoryItem (this Messages.User user, int index) {
    // Slots 0 to 4 map to item0 through item4; any other index logs an error and reads as 0.
    if (index < 0 || index > 4) {
      Debug.LogError("Invalid index");
      return 0;
    }
    if (index == 0) {
      return user.item0;
    }
    else if (index == 1) {
      return user.item1;
    }
    else if (index == 2) {
      return user.item2;
    }
    else if (index == 3) {
      return user.item3;
    }
    else if (index == 4) {
      return user.item4;
    }
    return 0;
  }

  public static string Name (this Messages.User user) {
    if (string.IsNullOrEmpty(user.name)) {
      // Without a name, the id up to its first hyphen is used, e.g. "ab12-77" gives "ab12".
      return user.id.Substring(0, user.id.IndexOf("-"));
    }
    return user.name;
  }

  public static void GetAvatar (this Messages.User user, System.Action<bool, Sprite> callback) {
    int avatar = user.avatar;
    // Values above the list size clamp to Count, and the list is then read at avatar - 1, so 3
    // selects avatars[2]; 0 or a negative value clamps to 0 and means the Facebook picture.
    avatar = Mathf.Clamp(avatar, 0, GameManager.instance.avatarList.avatars.Count);
    if (avatar == 0) { //facebook avatar
      user.GetFacebookAvatar(callback);
    }
    else {
        if (callback != null)
            callback(true, GameManager.instance.avatarList.avatars[avatar - 1]);
    }
  }

    public static void GetAvatar(string socialId, System.Action<bool, Sprite> callback)
    {
        GetFacebookAvatar(socialId, callback);
    }


    public static void GetFacebookAvatar (this Messages.User user, System.Action<bool, Sprite> callback) {
        GetFacebookAvatar(user.socialId, callback);
  }

    private static Dictionary<string, Sprite> s_CachedPictures = new Dictionary<string, Sprite>();

    static int s_MaxCache = 75;



    public static void GetFacebookAvatar(string socialId, System.Action<bool, Sprite> callback)
    {
        // A no-op replaces a null callback so it can be combined with the cache delegate below.
        callback = callback ?? ((success, sprite) => { });

        System.Action<bool, Sprite> cacheCallback = (success, sprite) =>
        {
            if (!success) return;

            // Once 75 entries are reached, the whole cache is emptied rather than one entry being
            // evicted.
            if (s_CachedPictures.Count >= s_MaxCache)
            {
                Debug.Log("Clearing avatar cache");

                s_CachedPictures.Clear();
            }

            Sprite cachedSprite;

            // Two downloads for the same id can both finish; this check keeps Add from throwing on
            // the duplicate key.
            if (s_CachedPictures.TryGetValue(socialId, out cachedSprite)) return;

            s_CachedPictures.Add(socialId, sprite);
        };

        // In the combined delegate the cache step runs first, then the caller's callback, on every
        // exit below, including failures, which the cache step ignores.
        callback = cacheCallback + callback;

        if (string.IsNullOrEmpty(socialId) || socialId == "null")
        {
            if (callback != null) callback(false, GameManager.instance ? GameManager.instance.defaultAvatar : null);
            return;
        }

        Sprite cached;

        if (s_CachedPictures.TryGetValue(socialId, out cached))
        {
            if (callback != null) callback(true, cached);
            return;
        }

        // The fourth value passed back is used as the picture URL to download.
        Utils.FacebookHelper.GetUserPicture(socialId, (success, name, email, url) =>
        {
            if (success)
            {
                if (GameManager.instance)
                {
                    GameManager.instance.StartCoroutine(Utils.Util.GetPicture(url, (sprite) =>
                    {
                        if (sprite)
                        {
                            if (callback != null) callback(true, sprite);
                        }
                        else
                        {
                            if (callback != null) callback(false, GameManager.instance ? GameManager.instance.defaultAvatar : null);
                        }
                    }));

                }
                else
                {
                    Debug.LogError("No GameManager dudes..");

                    if (callback != null) callback(false, GameManager.instance ? GameManager.instance.defaultAvatar : null);
                }
            }
            else
            {
                if (callback != null) callback(false, GameManager.instance ? GameManager.instance.defaultAvatar : null);
            }
        });
    }

  public static void SetUserEmail() {
    if (Utils.FacebookHelper.IsLoggedIn) {
      Utils.FacebookHelper.GetUserInfo((bool success, string fbname, string fbemail, string fbpicture) => {
        if (success) {
          CameraController.instance.StartCoroutine(
            Network.Client.instance.SetUserEmail(GameManager.instance.localUser.id, fbemail, null)
          );
        }
      });
    }
  }

  public static void SetUserEmail(this Messages.User localUser) {
     Debug.Log("------->email=" + localUser.email);
     // Only a user without a stored email triggers the Facebook lookup and server update.
     if (string.IsNullOrEmpty(localUser.email)) {
      UserExtensions.SetUserEmail(); // this should run only once...
    }
  }
}
