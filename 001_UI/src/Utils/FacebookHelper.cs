/*
 * Wraps the Facebook Unity SDK in one static class that game code calls for init, login, profile
 * data, friends, invites, feed posts, canvas payments and app events. Most request methods store
 * the caller's delegate in a static field, start an asynchronous SDK call, and let a private
 * callback parse the reply and invoke that stored delegate. When the user is not logged in, most
 * of them call the delegate at once with false. Each kind of request has only one field, so a
 * second request of the same kind made before the first reply replaces the earlier delegate. Login
 * chains into a permissions request that fills the permission cache read by HasPermission, and
 * GetFriends fills the friend cache read by GetFriendsIds and IsFriend.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;
using Network;
using Core;

namespace Utils
{
	public static class FacebookHelper
	{
        /// <summary>
        /// Delegate for InitFacebook, invoked by OnInitCompleteCallback with the SDK's initialized
        /// state.
        /// </summary>
        private static Action<bool> m_InitCallback = null;
        /// <summary>
        /// Login delegate. The permission lambdas read this field when the permissions reply
        /// arrives, so a later LoginFacebook call redirects an earlier pending result.
        /// </summary>
        private static Action<bool, string> m_LoginCallback = null;
        private static Action<bool, string, string, string> m_UserInfoCallback = null;
        private static Action<bool, List<object>> m_InvitableFriendsCallback = null;
        private static Action<bool, List<string>> m_PermisionsCallback = null;
        private static Action<bool, List<string>> m_InviteCallback = null;
        private static Action<bool> m_BragCallback = null;
        private static Action<bool, string, string> m_BuyCallback = null;
        private static Action<bool, string, float> m_CurrencyCallback = null;
        private static Action<bool, System.Object> m_productsInfoCallback = null;
        /// <summary>
        /// Names of granted permissions from the last successful permissions reply. It is null
        /// until then and emptied by LogOut, and HasPermission returns false while it is null.
        /// </summary>
        private static List<string> m_Permisions = null;
		/// <summary>
		/// Raw friend entries, each a dictionary with an "id" key, from the last /me/friends reply.
		/// </summary>
		private static List<object> m_Friends = null;
		/// <summary>
		/// Empty means FB.Init reads the app id from the SDK settings. SetAppId fills it.
		/// </summary>
		private static string m_AppIdToUse = string.Empty;
		
		/// <summary>
		/// Read permissions requested at login and checked one by one by HasAllRequiredPermissions.
		/// </summary>
		private static string[] s_Permissions = {"public_profile", "email", "user_friends"};

		public static List<object> Friends { get { return m_Friends; } }
		
		#region FB Unity Services
		/// <summary>
		/// If the SDK is already initialized, FB.Init is skipped and the completion handler runs
		/// synchronously, so the callback fires before this method returns. Otherwise an empty
		/// m_AppIdToUse selects the settings-based Init overload, and a set id selects the explicit
		/// one.
		/// </summary>
		public static void InitFacebook(Action<bool> initCallback)
		{
			m_InitCallback = initCallback;

			if (!FB.IsInitialized)
			{
                // Initialize the Facebook SDK
                if (string.IsNullOrEmpty(m_AppIdToUse))
                {
                    FB.Init(OnInitCompleteCallback, OnHideUnity);
                }
                else
                {
                    // Explicit app id overload. The locale argument is fixed, and the hide and
                    // completion handlers are passed as the last two arguments.
                    FB.Init(m_AppIdToUse, true, true, true, false, true, null, "en_US", OnHideUnity, OnInitCompleteCallback);
                }
			}
            else
            {
                OnInitCompleteCallback();
			}
		}

        /// <summary>
        /// Polls FB.IsInitialized once per second for up to maxWait seconds. With maxWait at 1 it
        /// yields at most once, then runs the completion handler whether or not init finished.
        /// </summary>
        private static IEnumerator WaitTillInit()
        {
            Debug.Log("Hack to wait till init, FB.IsInitialized=" + FB.IsInitialized);

            int maxWait = 1;
            int secs = 0;
            while (!FB.IsInitialized && secs < maxWait)
            {
                yield return new WaitForSeconds(1);
                secs++;
            }

            OnInitCompleteCallback();
        }

		/// <summary>
		/// With force set, the login dialog always opens. Without it, an existing session with a
		/// user id skips the dialog, refreshes permissions and then reports. That report comes
		/// after the permissions reply, whatever that request's outcome.
		/// </summary>
		public static void LoginFacebook(bool force, Action<bool, string> loginCallback)
		{
            m_LoginCallback = loginCallback;

			if (force)
			{
				FB.LogInWithReadPermissions(new List<string>(s_Permissions), LoginCallback);
			}
			else
			{
				if (!FB.IsLoggedIn)
				{
					FB.LogInWithReadPermissions(new List<string>(s_Permissions), LoginCallback);
				}
				else
				{
					// An existing session whose token has an empty UserId reports failure instead
					// of refreshing permissions.
					if (!string.IsNullOrEmpty(AccessToken.CurrentAccessToken.UserId))
					{
						GetPermisions((bool succes, List<string> permisionsList) =>
						              {
							if (m_LoginCallback != null)
							{
                                m_LoginCallback(FB.IsLoggedIn, AccessToken.CurrentAccessToken.UserId);
							}
						});
					}
					else
					{
						if (m_LoginCallback != null)
						{
                            m_LoginCallback(false, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Requests first name, picture and email. UserInfoCallback reports them as (success, first
		/// name, email or null, picture url).
		/// </summary>
		public static void GetUserInfo(Action<bool, string, string, string> userInfoCallback)
        {
            if (FB.IsLoggedIn)
			{
				m_UserInfoCallback = userInfoCallback;
	            //api call to get my first name, profile pic and exact email
	            FB.API("/me?fields=first_name,picture,email", HttpMethod.GET, UserInfoCallback);
            }
			else
			{
				if (userInfoCallback != null)
				{
					userInfoCallback(false, null, null, null);
				}
			}
		}

		/// <summary>
		/// Shares m_UserInfoCallback with GetUserInfo, so calling both before either reply arrives
		/// leaves only the later delegate. On success the first two strings are empty and the last
		/// is the 128x128 picture url.
		/// </summary>
		public static void GetUserPicture(Action<bool, string, string, string> userInfoCallback)
		{
			if (FB.IsLoggedIn)
			{
				m_UserInfoCallback = userInfoCallback;
				FB.API("/me?fields=picture.width(128).height(128)", HttpMethod.GET, UserAvatarCallback);
			}
			else
			{
				if (userInfoCallback != null)
				{
					userInfoCallback(false, null, null, null);
				}
			}
		}

        /// <summary>
        /// Unlike the other overload, this one does no login check and keeps the delegate in a
        /// closure instead of a static field. Concurrent requests for different ids each reach
        /// their own callback. With a null callback the reply is dropped.
        /// </summary>
        public static void GetUserPicture(string fbId, Action<bool, string, string, string> userInfoCallback)
        {
            FB.API("/" + fbId + "?fields=picture.width(128).height(128)", HttpMethod.GET, (IGraphResult res) =>
            {
                if (userInfoCallback != null)
                {
                    UserAvatarCallback(res, userInfoCallback);
                }
            });
        }

		/// <summary>
		/// Asks for at most 50 invitable friends. InvitableFriendsCallback passes on the raw "data"
		/// list of the reply.
		/// </summary>
		public static void GetInvitableFriends(Action<bool, List<object>> invitableFriendsCallback)
		{
			if (FB.IsLoggedIn)
			{
				m_InvitableFriendsCallback = invitableFriendsCallback;
				FB.API("/me?fields=invitable_friends.limit(50)", HttpMethod.GET, InvitableFriendsCallback);
			}
			else
			{
				if (invitableFriendsCallback != null)
				{
					invitableFriendsCallback(false, null);
				}
			}
		}
		
		/// <summary>
		/// Opens the app request dialog for friendsId with localized text and title. InviteCallback
		/// turns the reply's "to" field into the list of recipient ids.
		/// </summary>
		public static void InviteFriends(List<string> friendsId, Action<bool, List<string>> inviteCallback)
		{
			if (FB.IsLoggedIn)
			{
				m_InviteCallback = inviteCallback;
				FB.AppRequest(Language.Get("INVITE_FACEBOOK_DIALOG_TEXT"), friendsId, null, null, null, string.Empty, Language.Get("INVITE_FACEBOOK_DIALOG_TITLE"), InviteCallback);
			}
			else
			{
				if (inviteCallback != null)
				{
					inviteCallback(false, null);
				}
			}
		}

		public static bool IsLoggedIn
		{
			get { return FB.IsLoggedIn; }
		}

        public static bool IsInitialized
        {
            get { return FB.IsInitialized; }
        }
		#endregion

		#region Facebook Permissions
		/// <summary>
		/// On a good reply, PermisionsCallback replaces m_Permisions with the granted names before
		/// invoking this delegate.
		/// </summary>
		public static void GetPermisions(Action<bool, List<string>> permisionsCallback)
		{
			if (FB.IsLoggedIn)
			{
				m_PermisionsCallback = permisionsCallback;
				FB.API("/me?fields=permissions", HttpMethod.GET, PermisionsCallback);
			}
			else
			{
				if (permisionsCallback != null)
				{
					permisionsCallback(false, null);
				}
			}
		}

        /// <summary>
        /// Reads only the cache from the last permissions reply and never queries the SDK for
        /// permissions.
        /// </summary>
        public static bool HasPermission(string facebookPermision)
        {
			if (FB.IsLoggedIn && m_Permisions != null)
            {
				return m_Permisions.Contains(facebookPermision);
            }

            return false;
        }

        /// <summary>
        /// True only when every entry of s_Permissions is in the cache. It is therefore false while
        /// logged out or before any permissions reply.
        /// </summary>
        public static bool HasAllRequiredPermissions()
        {
            for (int i = 0; i < s_Permissions.Length; ++i)
            {
                if (!HasPermission(s_Permissions[i]))
                {
                    return false;
                }
            }

            return true;
        }
		#endregion
		
		#region Facebook Friends
		/// <summary>
		/// The callback receives null when logged out. An error reply leaves m_Friends untouched,
		/// so the callback then gets the ids from the previous cache, or null if there was none.
		/// </summary>
		public static void GetFriends(Action<List<string>> callback = null)
		{
			if (FB.IsLoggedIn)
			{
				FB.API("/me/friends", HttpMethod.GET, (r) =>
				{
					FriendsCallback(r);
					if (callback != null)
					{
						callback(GetFriendsIds());
					}
				});
			}
			else
			{
				if (callback != null)
				{
					callback(null);
				}
			}
		}

		/// <summary>
		/// Casts each entry to a dictionary and reads "id". A non-string id adds null. A new list
		/// is built on every call.
		/// </summary>
		public static List<string> GetFriendsIds()
        {
			List<object> userFriends = Friends;

			if (userFriends != null)
            {
                List<string> returnValue = new List<string>();
				for (int i = 0; i < userFriends.Count; ++i)
                {
					Dictionary<string, object> friend = (Dictionary<string, object>)userFriends[i];
                    returnValue.Add(friend["id"] as string);
                }

                return returnValue;
            }

            return null;
        }

		/// <summary>
		/// Rebuilds the whole id list on every call, so each check is linear in the number of
		/// friends.
		/// </summary>
		public static bool IsFriend(string socialId)
		{
			if (FB.IsLoggedIn && m_Friends != null)
			{
				List<string> friends = GetFriendsIds();
				return friends.Contains(socialId);
			}

			return false;
		}
		#endregion

		#region Facebook Location
		/// <summary>
		/// The reply is only logged by UserLocationCallback. Nothing is stored or returned to the
		/// caller.
		/// </summary>
		public static void GetUserLocation()
		{
			if (FB.IsLoggedIn)
			{
				Debug.Log("----->Getting location");
				FB.API("/me?fields=location", HttpMethod.GET, UserLocationCallback);
			}
		}
		#endregion

		#region Facebook Brag
		/// <summary>
		/// Chooses localized title, story, description and image for bragType and posts them with
		/// FeedShare to friendsId. titleExtra is formatted into the story only for Steal,
		/// AttackAndDamage and AttackAndDestroy.
		/// </summary>
		public static void Brag(string friendsId, BragTypes bragType, string titleExtra, Action<bool> bragCallback)
		{
            if (FB.IsLoggedIn)
            {
				m_BragCallback = bragCallback;
				string title;
				string story;
				string description;
				string picture;

				switch (bragType)
				{
					case BragTypes.Steal:
					{
                        title = Language.Get("BRAG_STEAL_NAME");
						story = string.Format(Language.Get("BRAG_STEAL_TITLE"), titleExtra);
						description = Language.Get("BRAG_STEAL_DESCRIPTION");
						picture = Constants.FBStealBragImage;
						break;
					}
					case BragTypes.AttackAndDamage:
					{
						title = Language.Get("BRAG_ATTACK_NAME");
						story = string.Format(Language.Get("BRAG_ATTACK_DAMAGE_TITLE"), titleExtra);
						description = Language.Get("BRAG_ATTACK_DAMAGE_DESCRIPTION");
						picture = Constants.FBAttackAndDamageImage;
						break;
					}
					case BragTypes.AttackAndDestroy:
					{
						title = Language.Get("BRAG_ATTACK_NAME");
						story = string.Format(Language.Get("BRAG_ATTACK_DESTROY_TITLE"), titleExtra);
						description = Language.Get("BRAG_ATTACK_DESTROY_DESCRIPTION");
						picture = Constants.FBAttackAndDestroyImage;
						break;
					}
					case BragTypes.AttackWithShield:
					{
						title = Language.Get("BRAG_ATTACK_NAME");
						story = Language.Get("BRAG_ATTACK_SHIELD_TITLE");
						description = Language.Get("BRAG_ATTACK_SHIELD_DESCRIPTION");
						picture = Constants.FBAttackWithShieldImage;
						break;
					}
					// Any other value reuses the attack-damage texts without formatting and uses
					// the steal image.
					default:
					{
                        title = Language.Get("BRAG_ATTACK_NAME");
						story = Language.Get("BRAG_ATTACK_DAMAGE_TITLE");
						description = Language.Get("BRAG_ATTACK_DAMAGE_DESCRIPTION");
						picture = Constants.FBStealBragImage;
						break;
					}
				}

				// new Uri(picture) throws UriFormatException if the image constant is not an
				// absolute URI, before FeedShare is reached.
				FB.FeedShare(
					friendsId,
					new Uri("https://www.facebook.com/"),
					story,
					title,
					description,
					new Uri(picture),
					string.Empty,
					BragCallback
					);
            }
			else
			{
				if (bragCallback != null)
				{
					bragCallback(false);
				}
			}
		}
		#endregion

		/// <summary>
		/// In a WebGL build outside the editor, calls the hosting page's GetAppLink function.
		/// Elsewhere, only when logged in, the SDK's app link result reaches ParseAppLink through
		/// PreParseAppLing.
		/// </summary>
		public static void GetAppLink()
		{
            if (Application.platform == RuntimePlatform.WebGLPlayer && !Application.isEditor)
            {
				Application.ExternalCall("GetAppLink");
            }
            else if (FB.IsLoggedIn)
			{
				FB.GetAppLink(PreParseAppLing);
			}
		}

		/// <summary>
		/// Walks result["picture"]["data"]["url"]. A missing key throws KeyNotFoundException and a
		/// different shape throws InvalidCastException.
		/// </summary>
		public static string GetPictureUrl(IDictionary<string, object> result)
        {
            IDictionary<string, object> info = (IDictionary<string, object>)result["picture"];
            IDictionary<string, object> data = (IDictionary<string, object>)info["data"];
			return data["url"].ToString();
        }

		/// <summary>
		/// Starts from the settings app id. When useSettings is false, Local and Development take
		/// AppIds[0], Preproduction and Production take AppIds[1], and any other target keeps the
		/// settings id. It only matters if called before InitFacebook first runs FB.Init.
		/// </summary>
		public static void SetAppId(Server.Target target, bool useSettings)
		{
			m_AppIdToUse = FacebookSettings.AppId;

			if (!useSettings)
			{
				switch (target)
				{
					case Server.Target.Local:
					case Server.Target.Development:
					{
						m_AppIdToUse = FacebookSettings.AppIds[0];
					}
						break;
					case Server.Target.Preproduction:
					case Server.Target.Production:
					{
						m_AppIdToUse = FacebookSettings.AppIds[1];
					}
						break;
				}
			}

			Debug.Log("User FB appID=" + m_AppIdToUse);
		}

		/// <summary>
		/// Empties the caches in place instead of nulling them. Any list earlier obtained through
		/// Friends is the same instance and is emptied as well.
		/// </summary>
		public static void LogOut()
		{
			if (FB.IsLoggedIn)
			{
				FB.LogOut();
				
				if (m_Permisions != null)
				{
					m_Permisions.Clear();
				}

				if (m_Friends != null)
				{
					m_Friends.Clear();
				}
			}
		}
		
		/// <summary>
		/// Events sent before the SDK finishes initializing are dropped without notice.
		/// </summary>
		public static void LogEvent(string logEvent, float? valueToSum = default(float?), Dictionary<string, object> parameters = null)
		{
			if (IsInitialized)
			{
				FB.LogAppEvent(logEvent, valueToSum, parameters);
			}
		}
		
		/// <summary>
		/// Passes straight to the SDK with no initialization check, unlike LogEvent.
		/// </summary>
		public static void LogPurchase(float amount, string currency = null, Dictionary<string, object> parameters = null)
		{
			FB.LogPurchase(amount, currency, parameters);
		}

		/// <summary>
		/// Reads CurrentAccessToken without a check, so it assumes a current session exists.
		/// </summary>
		public static string GetAccessToken()
		{
			return AccessToken.CurrentAccessToken.TokenString;
		}

		/// <summary>
		/// Starts a canvas payment of quantity 1 for productUrl with the "purchaseitem" action,
		/// tagged with requestId. BuyProductCallback reports (success, payment id, status).
		/// </summary>
		public static void BuyProduct(string productUrl, string requestId, Action<bool, string, string> buyCallback)
		{
			if (FB.IsLoggedIn)
			{
				m_BuyCallback = buyCallback;
				FB.Canvas.Pay(productUrl, "purchaseitem", 1, default(int?), default(int?), requestId, null, null, BuyProductCallback);
			}
			else
			{
				if (buyCallback != null)
				{
					buyCallback(false, null, null);
				}
			}
		}

		/// <summary>
		/// Every failure path reports an exchange rate of 1, so a caller multiplying prices by it
		/// keeps them unchanged.
		/// </summary>
		public static void GetUserCurrency(Action<bool, string, float> currencyCallback)
		{
			if (FB.IsLoggedIn)
			{
				m_CurrencyCallback = currencyCallback;
				FB.API("/me?fields=currency", HttpMethod.GET, CurrencyCallback);
			}
			else
			{
				if (currencyCallback != null)
				{
					currencyCallback(false, null, 1);
				}
			}
		}

		/// <summary>
		/// Joins the ids into one Graph request, e.g. {"p1","p2"} gives "?ids=p1,p2".
		/// ProductsInfoCallback hands back the whole result dictionary unparsed.
		/// </summary>
		public static void GetProductsInfo(string[] productIds, Action<bool, System.Object> productCallback)
		{
			if (FB.IsLoggedIn)
			{
				m_productsInfoCallback = productCallback;
				string id = string.Join(",", productIds);
				FB.API(@"?ids=" + id, HttpMethod.GET, ProductsInfoCallback);
			}
			else
			{
				if (productCallback != null)
				{
					productCallback(false, null);
				}
			}
		}
		#region Callbacks
		/// <summary>
		/// Runs from the SDK or directly from InitFacebook. ActivateApp is called only after a
		/// successful init, but the delegate receives the init state in both cases.
		/// </summary>
		private static void OnInitCompleteCallback()
		{
			Debug.Log("InitFacebook completed");

			if (IsInitialized)
			{
                // Activate the app for analytics
                FB.ActivateApp();
			}
			else
			{
				Debug.Log("Failed to Initialize the Facebook SDK");
			}
			
			if (m_InitCallback != null)
			{
				m_InitCallback(IsInitialized);
			}
		}
		
		/// <summary>
		/// FB.Init requires this handler. It only logs and ignores isGameShown.
		/// </summary>
		private static void OnHideUnity(bool isGameShown)
		{
			Debug.Log("OnHideUnity");
		}

		/// <summary>
		/// Errors and cancellation both report (false, null). Success chains GetPermisions, so
		/// m_Permisions is filled before the login delegate runs, and that delegate gets
		/// FB.IsLoggedIn, not the permission outcome.
		/// </summary>
		private static void LoginCallback(IResult result)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.Log("LoginCallback error=" + result.Error);

				if (m_LoginCallback != null)
				{
                    m_LoginCallback(false, null);
				}
			}
			else if (result.Cancelled)
			{
				if (m_LoginCallback != null)
				{
                    m_LoginCallback(false, null);
				}
			}
			else
			{
				GetPermisions((bool succes, List<string> permisionsList) =>
                              {
					if (m_LoginCallback != null)
					{
                        m_LoginCallback(FB.IsLoggedIn, AccessToken.CurrentAccessToken.UserId);
					}
				});
			}
		}

        /// <summary>
        /// first_name is read without a key check and email is optional. When ResultDictionary is
        /// null, the delegate is not called at all.
        /// </summary>
        private static void UserInfoCallback(IGraphResult result)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError(result.Error);
				if (m_UserInfoCallback != null)
				{
					m_UserInfoCallback(false, null, null, null);
				}
				return;
            }
			else
			{
				if (result.ResultDictionary != null)
				{
					string userEmail = null;
					if (result.ResultDictionary.ContainsKey("email"))
					{
						Debug.Log("I have your email=" + result.ResultDictionary["email"]);
						userEmail = result.ResultDictionary["email"].ToString();
					}

					if (m_UserInfoCallback != null)
					{
						m_UserInfoCallback(true, result.ResultDictionary["first_name"].ToString(), userEmail, GetPictureUrl(result));
					}
				}
			}
        }

		/// <summary>
		/// Shared by both GetUserPicture overloads. Success passes two empty strings and then the
		/// picture url, matching the four-value shape used by GetUserInfo.
		/// </summary>
		private static void UserAvatarCallback(IGraphResult result, Action<bool, string, string, string> callback)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError("AvatarFail=" + result.Error);
				if (callback != null)
				{
					callback(false, null, null, null);
				}

				return;
			}
			else
			{
				if (result.ResultDictionary != null)
				{
					if (callback != null)
					{
						callback(true, string.Empty, string.Empty, GetPictureUrl(result));
					}
				}
			}
		}

		private static void UserAvatarCallback(IGraphResult result)
		{
            UserAvatarCallback(result, m_UserInfoCallback);
		}

		/// <summary>
		/// An error, a null dictionary or a missing "invitable_friends" key each report (false,
		/// null). Success passes the "data" list as returned.
		/// </summary>
		private static void InvitableFriendsCallback(IGraphResult result)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError(result.Error);
				if (m_InvitableFriendsCallback != null)
				{
					m_InvitableFriendsCallback(false, null);
				}
				return;
			}
			else
			{
				if (result.ResultDictionary != null)
				{
					if (result.ResultDictionary.ContainsKey("invitable_friends"))
					{
						IDictionary<string, object> inviteInfo = (IDictionary<string, object>)result.ResultDictionary["invitable_friends"];
						List<object> data = (List<object>)inviteInfo["data"];
				
						if (m_InvitableFriendsCallback != null)
						{
							m_InvitableFriendsCallback(true, data);
						}
					}
					else
					{
						if (m_InvitableFriendsCallback != null)
						{
							m_InvitableFriendsCallback(false, null);
						}
					}
				}
				else
				{
					if (m_InvitableFriendsCallback != null)
					{
						m_InvitableFriendsCallback(false, null);
					}
				}
			}
		}

		/// <summary>
		/// Builds a fresh list and replaces the cache only when "permissions" is present. Entries
		/// whose status is not "granted" are skipped. For example, [{email, granted},
		/// {user_friends, declined}] caches ["email"].
		/// </summary>
		private static void PermisionsCallback(IGraphResult result)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError(result.Error);
				if (m_PermisionsCallback != null)
				{
					m_PermisionsCallback (false, null);
				}
				return;
			}
			else
			{
                if (result.ResultDictionary != null)
                {
					if (result.ResultDictionary.ContainsKey("permissions"))
					{
						IDictionary<string, object> permissions = (IDictionary<string, object>)result.ResultDictionary["permissions"];
						List<object> data = (List<object>)permissions["data"];
                
						m_Permisions = new List<string>();
						foreach (object item in data)
						{
							IDictionary<string, object> permision = (IDictionary<string, object>)item;

							if (permision["status"].Equals("granted"))
							{
								m_Permisions.Add(permision["permission"] as string);
							}
						}
				
						if (m_PermisionsCallback != null)
						{
							m_PermisionsCallback(true, m_Permisions);
						}
					}
					else
					{
						if (m_PermisionsCallback != null)
						{
							m_PermisionsCallback(false, null);
						}
					}
                }
				else
				{
					if (m_PermisionsCallback != null)
					{
						m_PermisionsCallback(false, null);
					}
				}
			}
		}

		/// <summary>
		/// The "to" field may arrive as a list or as one comma-joined string, and both become a
		/// list of id strings. A missing "to", an empty result or a null dictionary reports (false,
		/// null).
		/// </summary>
		private static void InviteCallback(IAppRequestResult result)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError(result.Error);

				if (m_InviteCallback != null)
				{
					m_InviteCallback(false, null);
				}
				return;
			}

			if (result.ResultDictionary != null)
			{
				if (result.ResultDictionary.ContainsKey("to"))
				{
					List<string> receptibleIds = new List<string>();
					//iOS
					List<object> to = result.ResultDictionary["to"] as List<object>;
					if (to != null && to.Count > 0)
					{
						Debug.Log("-------->iOS Way");
						for (int i = 0; i < to.Count; ++i)
						{
							receptibleIds.Add(to[i].ToString());
						}
					}
					else
					{
						//Android
						string toAndr = Convert.ToString(result.ResultDictionary["to"]);
						if (toAndr != null)
						{
							Debug.Log("-------->Android Way");
							// String form, e.g. "111,222" gives ["111","222"].
							string[] ids = toAndr.Split(',');
							for (int i = 0; i < ids.Length; ++i)
							{
								receptibleIds.Add(ids[i]);
							}
						}
					}
					
					if (m_InviteCallback != null)
					{
						if (receptibleIds.Count > 0)
						{
							m_InviteCallback(true, receptibleIds);
						}
						else
						{
							m_InviteCallback(false, null);
						}
						
						return;
					}
				}
			}

			if (m_InviteCallback != null)
			{
				m_InviteCallback(false, null);
			}
		}

		/// <summary>
		/// Same walk as the public overload, applied to result.ResultDictionary, with the same
		/// exceptions if the shape differs.
		/// </summary>
		private static string GetPictureUrl(IGraphResult result)
		{
			IDictionary<string, object> info = (IDictionary<string, object>)result.ResultDictionary["picture"];
			IDictionary<string, object> data = (IDictionary<string, object>)info["data"];
			return data["url"].ToString();
		}

		/// <summary>
		/// Replaces m_Friends only when the reply has "data". On an error or missing key the
		/// previous cache stays.
		/// </summary>
		private static void FriendsCallback(IGraphResult result)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError(result.Error);
				return;
			}
			else
			{
				if (result.ResultDictionary != null)
				{
					if (result.ResultDictionary.ContainsKey("data"))
					{
						m_Friends = (List<object>)result.ResultDictionary["data"];
					}
				}
			}
		}

		/// <summary>
		/// Success means no error, no cancellation and a non-empty raw result. An empty reply
		/// counts as failure.
		/// </summary>
		private static void BragCallback(IResult result)
		{
			bool isSucceeded = false;
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.Log("Error Response:\n" + result.Error);
			}
			else if (result.Cancelled)
			{		
				Debug.Log("Cancelled Response:\n" + result.RawResult);
			}
			else if (!string.IsNullOrEmpty(result.RawResult))
			{			
				Debug.Log("Success Response:\n" + result.RawResult);
				isSucceeded = true;
			}
			else
			{		
				Debug.Log("Empty Response\n");
			}

			if (m_BragCallback != null)
			{
				m_BragCallback(isSucceeded);
			}
		}
		
		private static void UserLocationCallback(IGraphResult result)
		{
			Debug.Log("----->Getting location received");
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError(result.Error);
				return;
			}
			else
			{
				if (result.ResultDictionary != null)
				{
					if (result.ResultDictionary.ContainsKey("data"))
					{
						Debug.Log("----->Getting location data");
					}
					else
					{
						Debug.Log("----->Getting location no data");
					}
				}
				else
				{
					Debug.Log("----->Getting location no data");
				}
			}
		}

		// Facebook app linking
		private static void PreParseAppLing(IAppLinkResult result)
		{
			ParseAppLink(result.Url);
		}
		
		/// <summary>
		/// Returns without sending when url is empty. Otherwise it builds the campaign list in a
		/// fixed order (campaign, ad_set, ad_names, fb_source), using an empty string for a missing
		/// key. For example, "...?campaign=c1&amp;fb_source=ad" gives ["c1","","","ad"]. A url with
		/// no query sends an empty list. Exceptions are logged, not rethrown.
		/// </summary>
		public static void ParseAppLink(string url)
		{
			try
			{
				if (string.IsNullOrEmpty(url))
				{
					Debug.Log("------>Url burla'");
					return;
				}

				List<string> campaign = new List<string>();
				Debug.Log("Deep Link URL: " + url);
				if (!string.IsNullOrEmpty(url))
				{
					var uri = new Uri(url);
					var query = uri.Query.Replace("?", string.Empty);
					if (!string.IsNullOrEmpty(query))
					{
						var pairs = from q in query.Split('&') select q.Split('=');
						// A pair without '=' throws IndexOutOfRangeException and a repeated key
						// makes ToDictionary throw ArgumentException. Both land in the catch, and
						// nothing is sent. Values are used as they appear, without URL decoding.
						var eventData = pairs.ToDictionary(k => k[0], v => v[1]);
						string campaignVal = string.Empty;
						campaign.Add(eventData.TryGetValue("campaign", out campaignVal) ? campaignVal : string.Empty);
						string adSetVal = string.Empty;
						campaign.Add(eventData.TryGetValue("ad_set", out adSetVal) ? adSetVal : string.Empty);
						string adNameVal = string.Empty;
						campaign.Add(eventData.TryGetValue("ad_names", out adNameVal) ? adNameVal : string.Empty);
						string fbSrcVal = string.Empty;
						campaign.Add(eventData.TryGetValue("fb_source", out fbSrcVal) ? fbSrcVal : string.Empty);
				    }
				}
				// Sends the collected values for the local user through the network client.
				Singleton<Network.Client>.instance.DoSendCampaign(Singleton<GameManager>.instance.localUser, campaign, null);
			}
			catch (System.Exception exception)
			{
				UnityEngine.Debug.LogException(exception);
			}
		}

		/// <summary>
		/// Success is judged only by a non-empty payment_id, and status is passed through as text.
		/// On an error the delegate is invoked, and a non-null ResultDictionary is then still
		/// examined below.
		/// </summary>
		private static void BuyProductCallback(IPayResult result)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
                Debug.LogError(result.Error);
				if (m_BuyCallback != null)
				{
					m_BuyCallback(false, null, null);
				}
			}

			if (result.ResultDictionary != null)
			{
				System.Object obj = null;
				string transactionId = null;
				string status = null;
				if (result.ResultDictionary.ContainsKey("payment_id"))
				{
					obj = result.ResultDictionary["payment_id"];
					transactionId = obj.ToString();
				}
				if (result.ResultDictionary.ContainsKey("status"))
				{
					obj = result.ResultDictionary["status"];
					status = obj.ToString();
				}

				if (m_BuyCallback != null)
				{
					if (!string.IsNullOrEmpty(transactionId))
					{
						m_BuyCallback(true, transactionId, status);
					}
					else
					{
						m_BuyCallback(false, transactionId, status);
					}
				}
			}
			else
			{
				if (m_BuyCallback != null)
				{
					m_BuyCallback(false, null, null);
				}
			}
		}

		/// <summary>
		/// Expects currency.user_currency and currency.usd_exchange. The exchange value is
		/// converted to double and then narrowed to float.
		/// </summary>
		private static void CurrencyCallback(IGraphResult result)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError(result.Error);
				if (m_CurrencyCallback != null)
				{
					m_CurrencyCallback(false, null, 1);
				}
				return;
			}
			else
			{
				if (result.ResultDictionary != null)
				{
					if (result.ResultDictionary.ContainsKey("currency"))
					{
						IDictionary<string, object> currency = (IDictionary<string, object>)result.ResultDictionary["currency"];
						var userCurrency = (string)currency["user_currency"];
						var exchange = currency["usd_exchange"];
						double dExchange = Convert.ToDouble(exchange);
				
						if (m_CurrencyCallback != null)
						{
							m_CurrencyCallback(true, userCurrency, (float)dExchange);
						}
					}
					else
					{
						if (m_CurrencyCallback != null)
						{
							m_CurrencyCallback(false, null, 1);
						}
					}
				}
				else
				{
					if (m_CurrencyCallback != null)
					{
						m_CurrencyCallback(false, null, 1);
					}
				}
			}
		}

		/// <summary>
		/// Passes the entire result dictionary as an object, and the caller must know its shape.
		/// </summary>
		private static void ProductsInfoCallback(IGraphResult result)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError(result.Error);
				if (m_productsInfoCallback != null)
				{
					m_productsInfoCallback(false, null);
				}
				return;
			}
			else
			{
				if (result.ResultDictionary != null)
				{
					if (m_productsInfoCallback != null)
					{
						m_productsInfoCallback(true, result.ResultDictionary);
					}
				}
				else
				{
					if (m_productsInfoCallback != null)
					{
						m_productsInfoCallback(false, null);
					}
				}
			}
        }
		#endregion
	}
}
