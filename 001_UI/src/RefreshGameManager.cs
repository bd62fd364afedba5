/*
 * When the app regains focus, checks whether the local user's last activity is older than
 * Constants.GameRefreshMilSeconds. If so, it starts GameManager's data refresh coroutine and logs
 * a server metric. The ok callback refreshes the user info UI from the response and reloads news.
 */
using UnityEngine;
using System.Collections.Generic;
using Messages;
using Utils;
using Core;
using UI;
using Metrics;
using Screen = UI.UIManager.Screen;

public class RefreshGameManager : MonoBehaviour {
  void OnApplicationFocus( bool focusStatus )
  {    
    if(focusStatus)
    {
      string last_activity = GameManager.instance.localUser.lastActivity;
      // A missing or empty last-activity value skips the refresh.
      if(!string.IsNullOrEmpty(last_activity))
      {
        if(TimeHelper.HasMilSecondsPass(last_activity, Constants.GameRefreshMilSeconds))
        {
          RefreshGame();
        }
      }
    }
  }

  private void RefreshGame()
  {
    StartCoroutine(GameManager.instance.RefreshGameData(ok));
    // This runs once the coroutine first yields, not after the refresh finishes.
    SendMetric();
  }

  private void SendMetric()
  {
    //custom data
    List<string> customData = new List<string>();
    customData.Add("RefreshTime=" + Constants.GameRefreshMilSeconds.ToString());
    AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "RefreshFatCat", customData);
  }

  private static void ok(LoginPayload req, LoginPayload res)
  {
    UIManager.instance.ActivateUserInfoUI(res);
    GameManager.instance.LoadNews(GameManager.instance.localUser, true);
  }
}
