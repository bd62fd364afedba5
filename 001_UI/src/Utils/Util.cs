/*
 * Static device and platform helpers: a core count and memory check for high-end settings, an
 * animator end test, a coroutine that downloads an image URL and hands back a sprite, or null on
 * error, and platform-aware strings and URL opening. GetPicture must be run through
 * StartCoroutine, as UserExtensions does.
 */
using UnityEngine;

namespace Utils {
  public static class Util {

//min cores for higher settings
  private static int MIN_CORES_HIGH_END = 4;
//min memoory for higher settings
  private static int MIN_MEMORY_HIGH_END = 1500;//1.5Gb


// check for high device
    public static bool IsHighEndDevice()
    {
        if (SystemInfo.processorCount >= MIN_CORES_HIGH_END)
        {

            // Both limits must be met, with memory in megabytes: 4 cores with 2048 MB is high end,
            // 8 cores with 1024 MB is not.
            if (SystemInfo.systemMemorySize >= MIN_MEMORY_HIGH_END)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
	
    public static bool HasAnimationEnded(UnityEngine.Animator animator) 
    {
        // Only layer 0 is checked; normalizedTime reaches 1 at the end of the first full play and
        // keeps rising for looping states.
        return animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
    }

    public static System.Collections.IEnumerator GetPicture(string url, System.Action<Sprite> callback)
    {

      WWW www = new WWW(url);
      yield return www;
      if (www.isDone && string.IsNullOrEmpty(www.error)) {
        // The sprite covers the whole downloaded texture, with its pivot at the centre.
        Sprite spriteResult = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));

        //get the texture and create a sprite

        if (callback != null) callback(spriteResult);
      } else {
        Debug.LogError("GetPicture Failed");
                if (callback != null) callback(null);
            }
      www.Dispose();
    }

    public static string GetDevicePlatform () {

            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                return Application.platform.ToString();
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                return SystemInfo.operatingSystem + "," + SystemInfo.deviceModel;
            }
            return Application.platform.ToString();
          
    }

    // open a URL with optional handling for the current platform (because Application.OpenURL doesn't work in some cases)
    public static void OpenUrl(string url) {
      if (Application.platform == RuntimePlatform.WebGLPlayer) {
        Application.ExternalCall("OpenUrl", url);
      } else {
        Application.OpenURL(url);
      }
    }
  }
}
