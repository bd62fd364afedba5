/*
 * Drives the settings panel. The music, sound-effect, push and local-notification toggles apply
 * their change at once and store 1 or 0 in PlayerPrefs. Open syncs every toggle and the Facebook
 * labels from saved values and login state, moves the camera toward the wheel and scales the
 * window in. Close scales the window down and, only when that tween completes, returns to the
 * wheel and hides the panel. Other handlers build a support email that carries the serialized
 * local user, route the Facebook button by login state, and press-scale button labels.
 */
#define UNITY_IOS

using System;
using System.IO;
using ProtoBuf;
using Core;
using Messages;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;
using Serialization;
using Serializer = Serialization.Serializer;
using Metrics;

using Prime31.ZestKit;

namespace UI
{
    public class SettingsManager : Singleton<SettingsManager>
    {
        /// <summary>
        /// Shown by Open and hidden only in Close's tween completion handler, together with the
        /// panel itself.
        /// </summary>
        [SerializeField] private Button                 m_Disabling                 = null;
        [SerializeField] private Toggle                 m_FbConnected               = null;
        [SerializeField] private Text                   m_FbConnectedText           = null;
        [SerializeField] private Button                 m_FbDisconnect              = null;
        [SerializeField] private Button                 m_LikeConnect               = null;
        [SerializeField] private Text                   m_LikeConnectText           = null;
        [SerializeField] private Text                   m_VersionText               = null;
        [SerializeField] private Toggle                 musicToggle                 = null;
        [SerializeField] private Toggle                 fxToogle                    = null;
        [SerializeField] private Toggle                 pushToggle                  = null;
        [SerializeField] private Toggle                 localsToggle                = null;

        /// <summary>
        /// Open scales this to one and Close scales it to 0.01; both tweens last 0.3 seconds.
        /// </summary>
        [SerializeField] private RectTransform          m_ContentWindowTransform    = null;
        /// <summary>
        /// Exactly one of these two groups is active: the FB group on WebGL, the mobile group on
        /// every other platform.
        /// </summary>
        [SerializeField] private GameObject             m_MiscButtonsFB             = null;
        [SerializeField] private GameObject             m_MiscButtonsMobile         = null;

        /// <summary>
        /// The category volume is set to 1 or 0, and the same value is saved under the key SFX,
        /// which SetMusicAndFxBtnStates reads back to set the toggle.
        /// </summary>
        public void EnableSFX(bool enable)
        {
            AudioController.Play("sfxBtnClick");            
            if (enable)
            {
                AudioController.SetCategoryVolume("SFX", 1);
                PlayerPrefs.SetInt("SFX", 1);
            }
            else
            {
                AudioController.SetCategoryVolume("SFX", 0);
                PlayerPrefs.SetInt("SFX", 0);
            }
            // Writes the preference to disk immediately instead of leaving it to Unity's save at
            // quit.
            PlayerPrefs.Save();
        }

        public void EnableMusic(bool enable)
        {
            AudioController.Play("sfxBtnClick");           
            if (enable)
            {
                AudioController.SetCategoryVolume("Music", 1);
                PlayerPrefs.SetInt("Music", 1);
                // Turning music on also starts the musicGame track when GameManager reports the
                // game loaded with no sound; otherwise only the volume changes.
                if(GameManager.instance.loadedWithNoSound)
                {
                    AudioController.PlayMusic("musicGame");                    
                }
            }
            else
            {
                AudioController.SetCategoryVolume("Music", 0);
                PlayerPrefs.SetInt("Music", 0);
            }
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Saves the choice under Push and registers or unregisters remote notifications. It then
        /// sets pushToggle to match, so a call made from code also leaves the toggle showing the
        /// stored state.
        /// </summary>
        public void EnablePush(bool enable)
        {
            AudioController.Play("sfxBtnClick");



            if (enable)
            {
                PlayerPrefs.SetInt("Push", 1);                
                NotificationsManager.instance.RegisterForRemoteNotifications();                
            }
            else
            {
                PlayerPrefs.SetInt("Push", 0);
                NotificationsManager.instance.UnregisterForRemoteNotifications();
            }
            pushToggle.isOn = enable;
            PlayerPrefs.Save();
        }

        public void EnableLocals(bool enable)
        {
            AudioController.Play("sfxBtnClick");
            if (enable)
            {
                PlayerPrefs.SetInt("Locals", 1);
            }
            else
            {
                // Turning local notifications off also calls ClearLocals; turning them on only
                // saves the flag.
                NotificationsManager.instance.ClearLocals();
                PlayerPrefs.SetInt("Locals", 0);
            }
            localsToggle.isOn = enable;
            PlayerPrefs.Save();
        }
        public void Open()
        {

            bool isLoggedIn = FacebookHelper.IsLoggedIn;
            m_FbConnected.isOn = isLoggedIn;
            if (isLoggedIn)
            {
                m_FbConnectedText.text = Language.Get("SETTINGS_FACEBOOK_CONNECTED");
            }
            else
            {
                m_FbConnectedText.text = Language.Get("SETTINGS_FACEBOOK_DISCONNECTED");
            }

            if (isLoggedIn)
            {
                m_LikeConnectText.text = Language.Get("SETTINGS_FACEBOOK_LIKE");
            }
            else
            {
                m_LikeConnectText.text = Language.Get("SETTINGS_FACEBOOK_CONNECT");
            }

            SetVersionNumber();
            SetMusicAndFxBtnStates();
            SetNotificationState();
            // focus camera

            if (CameraController.instance.currentState == "DailyReward")
            {
                // The daily reward view uses its dedicated return path, and any other view except
                // Wheel runs camera animation 1. That coroutine is started on UIManager because
                // this panel's object may still be inactive here: Close deactivates it, it is
                // re-enabled below, and Unity cannot start a coroutine on an inactive object.
                CameraController.instance.ReturnToWheelFromDailyReward();
            }
            else if (CameraController.instance.currentState != "Wheel")
            {
                UIManager.instance.StartCoroutine(CameraController.instance.Animate(1));

            }

            // AnimateMainMenu(false) is called only while the screen is still Menu, before
            // CurrentScreen is switched to Settings at the end of Open.
            if (UIManager.instance.CurrentScreen == UIManager.Screen.Menu)
            {
                UIManager.instance.AnimateMainMenu(false);
            }


            m_MiscButtonsFB.SetActive(Application.platform == RuntimePlatform.WebGLPlayer);
            m_MiscButtonsMobile.SetActive(!(Application.platform == RuntimePlatform.WebGLPlayer));


            // Disconnect is offered only outside WebGL and only while logged in.
            m_FbDisconnect.gameObject.SetActive(Application.platform != RuntimePlatform.WebGLPlayer && isLoggedIn);
            m_Disabling.gameObject.SetActive(true);
            gameObject.SetActive(true);

            // The window grows from the 0.01 scale left by Close to full size with a BackOut ease.
            m_ContentWindowTransform.ZKlocalScaleTo(Vector3.one, 0.3f)
                .setEaseType(EaseType.BackOut)
                .start();

            UIManager.instance.CurrentScreen = UIManager.Screen.Settings;
        }

        /// <summary>
        /// A missing key counts as on, so on a fresh install both toggles show enabled; any stored
        /// value other than 1 shows off.
        /// </summary>
        public void SetMusicAndFxBtnStates()
        {
            int musicOn;
            if (PlayerPrefs.HasKey("Music"))
            {
                musicOn = PlayerPrefs.GetInt("Music");
            }
            else
            {
                musicOn = 1;
            }

            int fxOn;
            if (PlayerPrefs.HasKey("SFX"))
            {
                fxOn = PlayerPrefs.GetInt("SFX");
            }
            else
            {
                fxOn = 1;
            }
            fxToogle.isOn = fxOn == 1 ? true : false;
            musicToggle.isOn = musicOn == 1 ? true : false;
        }

        /// <summary>
        /// On iOS and Android, push defaults to on when nothing is saved. On every other platform
        /// both toggles are forced off and made non-interactable.
        /// </summary>
        public void SetNotificationState()
        {
            // is enabled & availble only on mobile
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                if (PlayerPrefs.HasKey("Push"))
                {
                    pushToggle.isOn = PlayerPrefs.GetInt("Push", 0) == 1 ? true : false;
                }
                else
                {
                    pushToggle.isOn = true;
                }

                // The GetInt default applies only when Locals was never saved; the toggle then
                // follows IsRegisteredForNotifications, so a registered device reads 1 and shows
                // on.
                localsToggle.isOn = PlayerPrefs.GetInt("Locals", NotificationsManager.instance.IsRegisteredForNotifications() ? 1 : 0) == 1 ? true : false;
            }
            else
            {
                pushToggle.interactable = false;
                pushToggle.isOn = false;
                localsToggle.interactable = false;
                localsToggle.isOn = false;
            }
        }

        /// <summary>
        /// The screen change and deactivation wait for the 0.3-second BackIn tween to complete, so
        /// the panel stays visible while it shrinks. The Facebook handlers also call this before
        /// connecting or disconnecting.
        /// </summary>
        public void Close()
        {
            AudioController.Play("sfxBtnClick");

            m_ContentWindowTransform.ZKlocalScaleTo(new Vector3(0.01f, 0.01f, 1f), 0.3f)
                .setEaseType(EaseType.BackIn)
                .setCompletionHandler((t) =>
                {
                    UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
                    m_Disabling.gameObject.SetActive(false);
                    gameObject.SetActive(false);
                })
                .start();
        }

        /// <summary>
        /// Serializes the local user with the shared type model and Base64-encodes the bytes. It
        /// places them between &gt;&gt;&gt; markers at the end of a mailto body, after lines for
        /// version, name, id, device and local time. Every piece is URL-escaped, and Util.OpenUrl
        /// opens the resulting link.
        /// </summary>
        public void GoSupport()
        {
            AudioController.Play("sfxBtnClick");

            string info = null;

            using (MemoryStream stream = new MemoryStream())
            {
                Serializer.instance.typeModel.Serialize(stream, GameManager.instance.localUser);
                info = Convert.ToBase64String(stream.ToArray());
            }

            string body = "mailto:" + Language.Get("SETTINGS_FACEBOOK_SUPPORT_EMAIL") + "?subject=" + WWW.EscapeURL("I need support!") +
                "&body=" + WWW.EscapeURL("Enter here your issue!\n\n") +
                WWW.EscapeURL("DO NOT MODIFY DATA BELOW\n") +
                WWW.EscapeURL("Version: " + Config.CurrentBundleVersion.platformVersion + "\n") +
                WWW.EscapeURL("User Name: " + GameManager.instance.localUser.name + "\n") +
                WWW.EscapeURL("User ID: " + GameManager.instance.localUser.id + "\n") +
                WWW.EscapeURL("Device: " + Util.GetDevicePlatform() + "\n") +
                WWW.EscapeURL("Date: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "\n") +
                WWW.EscapeURL(">>>\n") +
                WWW.EscapeURL(info + "\n") +
                WWW.EscapeURL(">>>\n");

            Util.OpenUrl(body);
        }

        /// <summary>
        /// The same button serves both states: logged in opens the games page, and logged out
        /// closes the panel and starts the connect flow.
        /// </summary>
        public void FacebookButtonClicked()
        {
            AudioController.Play("sfxBtnClick");

            bool isLoggedIn = FacebookHelper.IsLoggedIn;

            if (isLoggedIn)
            {
                FacebookButtonClickedConnected();
            }
            else
            {
                FacebookButtonClickedNotConnected();
            }
        }

        public void FacebookDisconnectClicked()
        {
            // Nothing changes until the lambda passed to the popup runs; it closes the panel
            // first, then asks GameManager to disconnect.
            UIManager.instance.ShowBasicPopUp(Language.Get("DISCONNECT_POPUP_TITLE"), Language.Get("DISCONNECT_POPUP_TEXT"), Language.Get("DISCONNECT_POPUP_BUTTON_DISCONNECT"), null, () =>
            {
                Close();
                GameManager.instance.DisconnectFromFB();
            }, true);
        }

        private void FacebookButtonClickedConnected()
        {
            Util.OpenUrl(Constants.FBGamesPage);
        }

        private void FacebookButtonClickedNotConnected()
        {
            Close();
            GameManager.instance.ConnectToFB();
        }

        private void SetVersionNumber()
        {
            m_VersionText.text = "v " + Config.CurrentBundleVersion.platformVersion;
        }

        /// <summary>
        /// Press feedback: the label shrinks to 0.95 on pointer down and BtnLikeOnPointerUp
        /// restores it to 1. The null check covers a button without a Text child.
        /// </summary>
        public void BtnLikeOnPointerDown()
        {
            AudioController.Play("sfxBtnClick");

            Text t = m_LikeConnect.GetComponentInChildren<Text>();
            if (t != null)
            {
                t.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
            }
        }

        public void BtnLikeOnPointerUp()
        {
            Text t = m_LikeConnect.GetComponentInChildren<Text>();
            if (t != null)
            {
                t.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        /// <summary>
        /// Same press feedback for the disconnect label, but without a click sound.
        /// </summary>
        public void BtnDisconnectOnPointerDown()
        {
            Text t = m_FbDisconnect.GetComponentInChildren<Text>();
            if (t != null)
            {
                t.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
            }
        }

        public void BtnDisconnectOnPointerUp()
        {
            Text t = m_FbDisconnect.GetComponentInChildren<Text>();
            if (t != null)
            {
                t.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
            
    }
}
