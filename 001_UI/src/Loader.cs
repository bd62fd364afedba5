/*
 * Runs the startup login flow. After the Facebook SDK initialises, it reads stored preferences and
 * picks a path: Facebook login, server login with a stored local id, or the new-game screen. Every
 * server login goes through ConnectWitServer, which first waits for the Facebook friends request
 * and then calls Client.instance. Results arrive in LoginCallback or SetSocialIdCallback and are
 * settled in ManageLoginCallback, which raises OnLoadingEnded on success or shows a popup whose
 * buttons re-enter through InitCallback, LinkUserWithFB or ConnectWitServer.
 * GameManager.instance.localUser and the last-used ids in PreferenceManager.instance.data are the
 * state that the branches share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Manager;
using Messages;
using Metrics;
using Network;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Random = UnityEngine.Random;

public class Loader : BaseBehaviour
{
    /// <summary>
    /// Raised with null when no stored user is found and the new-game screen opens, and with the
    /// server payload after a successful login, so subscribers must accept null.
    /// </summary>
    public static event Action<LoginPayload> OnLoadingEnded;
    
    protected override void Start()
    {
        base.Start();

        // Registers this instance on GameManager before any login step starts.
        GameManager.instance.Loader = this;

        // The success flag is ignored, so InitCallback runs whether or not Facebook initialisation
        // succeeded.
        FacebookHelper.InitFacebook((success) =>
        {
            InitCallback();
        });
    }

    private void InitCallback()
    {
        // If preferences fail to load, login is not attempted, and both popup buttons restart the
        // flow through RetryLogin.
        if (PreferenceManager.instance.Read())
        {
            StartCoroutine(Login());
        }
        else
        {
            Debug.Log("Reading Preferences error");
            UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_LOGIN_ERROR_TITLE"), Language.Get("POPUP_LOGIN_ERROR_TEXT"), Language.Get("TRY_AGAIN_BUTTON"), () => RetryLogin(),() => RetryLogin());
        }
    }
    
    private IEnumerator Login()
    {
        User localUser = GameManager.instance.LoadPreferenceData();
        // Checks run in order: a stored socialId wins over a stored local id. For example, a user
        // with both id "a" and socialId "b" goes through Facebook, not straight to the server.
        if (!string.IsNullOrEmpty(localUser.socialId))
        {
            Debug.Log("Login has socialId="+localUser.socialId+",connectWithFB");
            ConnectWithFB();
        }
        else if (!string.IsNullOrEmpty(localUser.id))
        {
            Debug.Log("Login has id="+localUser.id+" ,socialId="+localUser.socialId+",end");
            UIManager.instance.loadingScreen.UpdateProgress("Begin loading");
            yield return StartCoroutine(ConnectWitServer(localUser.id,localUser.socialId,LoginCallback));
        }
        else if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Debug.Log("No user found but in WebGL, Connect with FB");
            ConnectWithFB();
        }
        else
        {
            Debug.Log("No user found, show create user UI");

            // A null payload signals that loading has ended without a logged-in user.
            if (OnLoadingEnded != null)
                OnLoadingEnded(null);

            UIManager.instance.newGameScreen.SetActiveNewGameScreen(true, () => LoginWithNewUser(), () => ConnectWithFB());
            yield return null;
        }
    }
    
    private void LoginWithNewUser(bool isLinking = false)
    {
        // If a previous account's ids were stored, for example by SaveOldUser, a conflict dialog
        // appears first. Both of its branches log in with those stored last ids rather than
        // creating a fresh account.
        if (!string.IsNullOrEmpty(PreferenceManager.instance.data.lastId) || !string.IsNullOrEmpty(PreferenceManager.instance.data.lastSocialId))
        {
            if (!isLinking)
                UIManager.instance.newGameScreen.SetActiveConflictDialog(true, GameManager.instance.localUser, () =>
                {
                    UIManager.instance.loadingScreen.SetProgressActive(true);
                    UIManager.instance.newGameScreen.SetActiveNewGameScreen(false);
                    UIManager.instance.loadingScreen.UpdateProgress("Creating new user");
                    StartCoroutine(ConnectWitServer(PreferenceManager.instance.data.lastId, PreferenceManager.instance.data.lastSocialId,
                        LoginCallback));
                }, () => ConnectWithFB());
            else
                UIManager.instance.newGameScreen.SetActiveConflictDialog(true, GameManager.instance.localUser,null,()=>
                {
                    UIManager.instance.loadingScreen.SetProgressActive(true);
                    UIManager.instance.newGameScreen.SetActiveNewGameScreen(false);
                    UIManager.instance.loadingScreen.UpdateProgress("Creating new user");
                    StartCoroutine(ConnectWitServer(PreferenceManager.instance.data.lastId, PreferenceManager.instance.data.lastSocialId,
                        LoginCallback));
                });
        }
        else
        {
            UIManager.instance.loadingScreen.SetProgressActive(true);
            UIManager.instance.newGameScreen.SetActiveNewGameScreen(false);
            UIManager.instance.loadingScreen.UpdateProgress("Creating new user");
            // Both ids are null, so ConnectWitServer takes the LoginNoFb route with no local id.
            StartCoroutine(ConnectWitServer(null, null, LoginCallback));
        }
    }

    private void ConnectWithFB(bool linking=false)
    {
        Debug.Log("ConnectWithFB begin, linking="+linking);
        UIManager.instance.loadingScreen.SetProgressActive(true);
        UIManager.instance.newGameScreen.SetActiveNewGameScreen(false);
        UIManager.instance.loadingScreen.UpdateProgress("Connecting with facebook");
        FacebookHelper.LoginFacebook(linking,(succsess,fbId) =>
        {
            Debug.Log("FB login="+succsess);

            // When linking, the current account's ids are copied into preferences before the
            // outcome is checked, so they are saved on failure as well as on success.
            if (linking)
                SaveOldUser();

            if (succsess)
            {
                // This metric is sent on any successful SDK login, even one that then fails the
                // permission check below.
                SendFBLoginMetric("AcceptFBPermissions");
                if (!FacebookHelper.HasAllRequiredPermissions())
                {
                    ManageNoPermissionGranted(linking);
                }
                else
                {
                    ManageConnectWithFBOk(linking, fbId);
                }
            }
            else
            {
                // Passes isFbLogin as true with a null payload so that ManageLoginCallback chooses
                // the Facebook-specific error popups.
                ManageLoginCallback(true,null,linking);
            }
        });

    }
    
    private IEnumerator ConnectWitServer(string localId, string socialId, Action<LoginPayload, LoginPayload> callback)
    {
        // The flag is set only by the GetFriends callback. The loop yields once per frame until it
        // fires, so the server call always comes after the friends request has answered.
        bool gotFriends = false;
        FacebookHelper.GetFriends(f =>
        {
            gotFriends=true;
        });
        
        Debug.Log("[LOADER] Waiting for FB friends");
        while (!gotFriends)
        {
            yield return null;
        }
        Debug.Log("[LOADER] End waiting for FB friends");
        // An empty or null socialId selects LoginNoFb, otherwise Login. Both receive the same
        // arguments and callback.
        if(string.IsNullOrEmpty(socialId))
            yield return StartCoroutine(Client.instance.LoginNoFb(localId, socialId, callback));
        else
            yield return StartCoroutine(Client.instance.Login(localId, socialId, callback));
    }

    public void LinkUserWithFB()
    {
        // Progress is reset first because this can be called after an earlier login has already
        // advanced the loading bar.
        UIManager.instance.loadingScreen.ResetProgress();
        UIManager.instance.loadingScreen.SetProgressActive(true);
        UIManager.instance.loadingScreen.UpdateProgress("Linking user with Facebook");
        // Initialises the SDK only when needed; either way it continues with ConnectWithFB in
        // linking mode.
        if (FacebookHelper.IsInitialized)
        {
            ConnectWithFB(true);
        }
        else
        {
            FacebookHelper.InitFacebook((success) =>
            {
                ConnectWithFB(true);
            });
        }
    }

    private void SaveOldUser()
    {
        // Only non-empty values are copied, so stored values that already exist are kept when the
        // current user lacks an id or socialId.
        if (!string.IsNullOrEmpty(GameManager.instance.localUser.id))
        {
            PreferenceManager.instance.data.lastId = GameManager.instance.localUser.id;
            PreferenceManager.instance.data.lastName = GameManager.instance.localUser.Name();
        }
        if (!string.IsNullOrEmpty(GameManager.instance.localUser.socialId))
        {
            PreferenceManager.instance.data.lastSocialId = GameManager.instance.localUser.socialId;
        }
    }

    public void DisconnectFromFB()
    {
        FacebookHelper.LogOut();
        // When earlier account ids are stored, the new-game screen adds a "continue as" text built
        // from the stored lastName.
        if (!string.IsNullOrEmpty(PreferenceManager.instance.data.lastId) || !string.IsNullOrEmpty(PreferenceManager.instance.data.lastSocialId))
            UIManager.instance.newGameScreen.SetActiveNewGameScreen(true,()=>LoginWithNewUser(),
                () => ConnectWithFB(),
                string.Format(Language.Get("NEW_GAME_CONTINUE_AS_TEXT"),PreferenceManager.instance.data.lastName));
        else
            UIManager.instance.newGameScreen.SetActiveNewGameScreen(true,()=>LoginWithNewUser(),
                () => ConnectWithFB(), null);
    }

    private void ManageConnectWithFBOk(bool linking, string fbId)
    {
        UIManager.instance.loadingScreen.UpdateProgress("Login FB user");
        string localId = null;
        // localId stays null when there is no local user or it has no id, so a plain Facebook
        // login then sends only the fbId.
        if(GameManager.instance.localUser != null && !string.IsNullOrEmpty(GameManager.instance.localUser.id))
            localId = GameManager.instance.localUser.id;
            
        if (linking)
        {
            string token= GameManager.instance.localUser.token;
            Debug.Log("Setting socilaId="+fbId+" for localID="+localId);
            // Linking attaches fbId to the existing local account using its token. The result goes
            // to SetSocialIdCallback, which then logs in again.
            StartCoroutine(Client.instance.SetSocialId(localId, fbId, token, SetSocialIdCallback));
        }
        else
        {
            StartCoroutine(ConnectWitServer(localId, fbId, LoginCallback));
        }
    }

    private void ManageNoPermissionGranted(bool linking)
    {

        // Cancelling logs out of Facebook and restarts either the linking flow or the whole
        // startup flow.
        UnityEngine.Events.UnityAction cancelAction = () =>
            
        {
            FacebookHelper.LogOut();
            if (linking)
                LinkUserWithFB();
            else 
                RetryFacebookLogin();
        };
        // While linking, "try again" falls back to a server login with the stored last ids, which
        // SaveOldUser wrote. Otherwise both buttons run cancelAction.
        UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_FB_CONNECT_PERMISSIONS_TITLE"),
            Language.Get("POPUP_FB_CONNECT_PERMISSIONS_TEXT"),
            Language.Get("TRY_AGAIN_BUTTON"), linking ? ()=>
        {
            StartCoroutine(ConnectWitServer(PreferenceManager.instance.data.lastId, PreferenceManager.instance.data.lastSocialId,
                LoginCallback));
        } : cancelAction, cancelAction);

    }
    
    /// <summary>
    /// A public coroutine that repeats the full server login, including the friends wait, with a
    /// caller-supplied callback.
    /// </summary>
    public IEnumerator RefreshUserData(string localId, string socialId, Action<LoginPayload, LoginPayload> callback)
    {
        yield return StartCoroutine(ConnectWitServer(localId, socialId, callback));
    }
    
    private void LoginCallback(LoginPayload requestData, LoginPayload responseData)
    {
        Debug.Log("Login Response received");
        UIManager.instance.loadingScreen.UpdateProgress("Login completed");
        if (responseData != null)
        {
            // The user is saved to preferences only when the server returned a payload. A null
            // payload goes on as a failure.
            GameManager.instance.SavePreferenceData(responseData.user);
        }

        ManageLoginCallback(false,responseData);
    }

    

    /// <summary>
    /// Settles every login attempt. Success registers push notifications and raises OnLoadingEnded.
    /// Failure resets the progress bar and shows exactly one popup chosen by the checks below.
    /// </summary>
    private void ManageLoginCallback(bool isFbLogin,LoginPayload responseData, bool isLinkingFB = false)
    {
        if (responseData != null)
        {
            FacebookHelper.GetAppLink();
            SendFBLoginMetric("LoginFinished");
            // Push registration is skipped only when the "Push" key exists with a value other than
            // 1. A missing key counts as opted in.
            if (PlayerPrefs.HasKey("Push"))
            {
                if(PlayerPrefs.GetInt("Push")==1)
                {
                    Debug.Log("[PUSH] Registering...");
                    NotificationsManager.instance.RegisterForRemoteNotifications();
                }
            }
            else
            {
                NotificationsManager.instance.RegisterForRemoteNotifications();
            }
            if (OnLoadingEnded != null)
                OnLoadingEnded(responseData);
        }
        else
        {
            Debug.Log("Login Failed");
            UIManager.instance.loadingScreen.UpdateProgress("Login Failed");
            UIManager.instance.loadingScreen.ResetProgress();

            // Facebook-specific popups are used only for a Facebook attempt where the SDK reports
            // not logged in. Within that case, maintenance is checked before linking.
            if (isFbLogin && !FacebookHelper.IsLoggedIn)
            {
                if (Client.instance.maintenance)
                {
                    UIManager.instance.ShowBasicPopUp(Language.Get("MAINT_TITLE"), Language.Get("MAINT_TEXT"),
                        Language.Get("TRY_AGAIN_BUTTON"),
                        () => RetryFacebookLogin(), () => RetryFacebookLogin());
                }
                else if (isLinkingFB)
                {
                    UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_FB_CONNECT_ERROR_TITLE"), Language.Get("POPUP_FB_CONNECT_LINK_ERROR_TEXT"),
                        Language.Get("TRY_AGAIN_BUTTON"),
                        () => StartCoroutine(ConnectWitServer(PreferenceManager.instance.data.lastId, PreferenceManager.instance.data.lastSocialId, LoginCallback)), () => LinkUserWithFB());
                }
                else
                {
                    UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_FB_CONNECT_ERROR_TITLE"), Language.Get("POPUP_FB_CONNECT_ERROR_TEXT"),
                        Language.Get("TRY_AGAIN_BUTTON"),
                        () => RetryFacebookLogin(), () => RetryFacebookLogin());
                }
            }
            else if (Client.instance.maintenance)
            {
                UIManager.instance.ShowBasicPopUp(Language.Get("MAINT_TITLE"), Language.Get("MAINT_TEXT"),
                    Language.Get("TRY_AGAIN_BUTTON"),
                    () => RetryLogin(), () => RetryLogin());
            }
            else if (Client.instance.invalidVersion)
            {
                // On WebGL the text keys get a "_FB" suffix; for example, the text key becomes
                // "INVALID_VERSION_TEXT_FB".
                bool isFB = Application.platform == RuntimePlatform.WebGLPlayer ? true : false;
                UIManager.instance.ShowBasicPopUp(Language.Get("INVALID_VERSION_TITLE"), Language.Get("INVALID_VERSION_TEXT" + (isFB ? "_FB" : string.Empty)),
                    Language.Get("INVALID_VERSION_BUTTON" + (isFB ? "_FB" : string.Empty)),
                    () => Client.instance.GoToStore(), () => Client.instance.GoToStore());
            }
            else
            {
                UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_LOGIN_ERROR_TITLE"), Language.Get("POPUP_LOGIN_ERROR_TEXT"),
                    Language.Get("TRY_AGAIN_BUTTON"),
                    () => RetryLogin(), () => RetryLogin());
            }
        }
    }

    private void SendFBLoginMetric(string eventName) {
        // WebGL builds send the event to the hosting page's JavaScript logEvent function. Other
        // platforms log it through AnalyticsHelper with the Facebook platform tag.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Application.ExternalCall("logEvent", eventName);
        }
        else
        {
            AnalyticsHelper.instance.Log(eventName, eventName, string.Empty, 0, null, AnalyticsHelper.Platform.Facebook);
        }
    }
    
    private void RetryFacebookLogin(bool isLinking=false)
    {
        Debug.Log("RetryFBLogin");
        // Resets and reshows progress, then re-enters InitCallback, initialising the SDK first if
        // it is not ready.
        UIManager.instance.loadingScreen.ResetProgress();
        UIManager.instance.loadingScreen.SetProgressActive(true);
        UIManager.instance.loadingScreen.UpdateProgress("Retry Login");
        if (FacebookHelper.IsInitialized)
        {
            InitCallback();
        }
        else
        {
            FacebookHelper.InitFacebook((success) =>
            {
                InitCallback();
            });
        }
    }

    /// <summary>
    /// Does the same as RetryFacebookLogin: it restarts from InitCallback instead of repeating only
    /// the failed call.
    /// </summary>
    private void RetryLogin()
    {
        Debug.Log("RetryLogin");
        UIManager.instance.loadingScreen.ResetProgress();
        UIManager.instance.loadingScreen.SetProgressActive(true);
        UIManager.instance.loadingScreen.UpdateProgress("Retry Login");
        if (FacebookHelper.IsInitialized)
        {
            InitCallback();
        }
        else
        {
            FacebookHelper.InitFacebook((success) =>
            {
                InitCallback();
            });
        }
    }

    private void SetSocialIdCallback(FbConnectPayload requestData, FbConnectPayload responseData)
    {
        UIManager.instance.loadingScreen.UpdateProgress("Login completed");
        // On success it logs in again with the ids the server returned, so the session uses the
        // linked account. A null response goes to the generic failure popup, because isFbLogin is
        // false.
        if (responseData != null)
        {
            UIManager.instance.loadingScreen.UpdateProgress("Begin loading");
            StartCoroutine(ConnectWitServer(responseData.user.id, responseData.user.socialId, LoginCallback)); 
        }
        else
        {
            ManageLoginCallback(false,null);
        }
    }

}
