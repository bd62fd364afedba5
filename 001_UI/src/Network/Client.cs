/*
 * Sends the game's requests to a server picked from a target setting and turns each reply into
 * updated local state and UI. Every service method builds a payload holding the user id, token and
 * bundle version, plus a "fixer" delegate that stores the returned user in GameManager before the
 * caller's callback runs. Call hands the payload to PrepareRequest, which serializes it into form
 * data and wraps it in a Request whose handler runs when the reply arrives. That handler first
 * resets the maintenance and invalid-version flags, then parses either an error message or the
 * reply, shows popups, calls the callback, refreshes the UI through SuperRefresh and runs the
 * current onboarding step. SuperRefresh ends by rescheduling the local energy notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UI;

using UnityEngine;

using Utils;

namespace Network
{
	/// <summary>
	/// A single scene-wide instance reached through Core.Singleton; the server must be chosen in
	/// Awake before any service method builds a URI from m_CurrentServer.
	/// </summary>
	[DisallowMultipleComponent]
	public class Client : Core.Singleton<Client>
	{
		/// <summary>
		/// Inspector-set target; ChangeServer overwrites it with the target of the server actually
		/// resolved, so after Awake it matches m_CurrentServer.
		/// </summary>
		[ChangeCheckAttribute("OnTargetChanged", ChangeCheckFlags.RuntimeOnly | ChangeCheckFlags.SceneOnly)]
		[SerializeField]
		private Server.Target m_Target;
		/// <summary>
		/// Resolved server whose address prefixes every request path in Call; null until Awake has
		/// run ChangeServer.
		/// </summary>
		private Server m_CurrentServer;

		/// <summary>
		/// Both last-error fields are cleared when each reply is handled and set again only in the
		/// error branch, so they describe the most recent completed request alone.
		/// </summary>
		private Messages.Error m_LastError;
		private string m_LastWwwError;
		/// <summary>
		/// Handle returned by NotificationsManager; null means nothing is scheduled, and it decides
		/// between Schedule and Reschedule.
		/// </summary>
		private string m_Notification = null;

		[SerializeField]
		private bool m_Debug = false;
		/// <summary>
		/// Inspector switches that force the error branch of every reply handler and make the
		/// matching public property report true.
		/// </summary>
		[SerializeField]
		private bool m_ForceMaintenance;
		[SerializeField]
		private bool m_ForceInvalidVersion;
		/// <summary>
		/// Set from the error id of the latest error reply and reset to false at the start of each
		/// reply handler.
		/// </summary>
		private bool m_Maintenance;
		private bool m_InvalidVersion;
		/// <summary>
		/// Taken from the active field of a login reply (Login or LoginNoFb) and exposed as
		/// sneakyRate.
		/// </summary>
		private bool m_SneakyRate;

		/// <summary>
		/// Raised at the end of each ChangeServer, after m_CurrentServer and m_Target are updated.
		/// </summary>
		public event Action OnServerChanged;

		public bool sneakyRate { get { return m_SneakyRate; } }
		public Server server { get { return m_CurrentServer; } }
		public Messages.Error lastError { get { return m_LastError; } }
		public string lastWwwError { get { return m_LastWwwError; } }

		/// <summary>
		/// The inspector override wins; otherwise the value comes from the error id of the last
		/// error reply.
		/// </summary>
		public bool maintenance
		{
			get
			{
				if (m_ForceMaintenance)
					return true;

				return m_Maintenance;
			}
		}

		public bool invalidVersion
		{
			get
			{
				if (m_ForceInvalidVersion)
					return true;

				return m_InvalidVersion;
			}
		}


		/// <summary>
		/// Referenced by name from the ChangeCheckAttribute on m_Target; it forwards the new target
		/// to ChangeServer so the server and the listeners update together.
		/// </summary>
		private void OnTargetChanged(Server.Target target)
		{
			ChangeServer(target);
		}


		/// <summary>
		/// Change Server
		/// </summary>
		public void ChangeServer(Server.Target target)
		{
			// Resolves the server, then writes its target back into m_Target so the field shows
			// the target that was really used.
			m_CurrentServer = Server.ServerFromTarget(target);
			m_Target = m_CurrentServer.target;
			if (Debug.isDebugBuild)
				Debug.Log("Using server=" + m_Target + ",with ip=" + m_CurrentServer.address);

			// Listeners run synchronously, so the new server is already in place when they are
			// called.
			if (OnServerChanged != null)
				OnServerChanged();
		}

		private IEnumerator PingForInternetz(string err, System.Action<bool> coolbak)
		{
			var e = err.ToLower();
			var errs = new string[] { "timed out", "timedout", "timeout", "time out", "refused", "refuse" };
			var maint = false;
			foreach (var i in errs)
				if (e.Contains(i))
				{
					maint = true;
					break;
				}

			if (coolbak != null)
				coolbak(maint);

			yield break;
		}

		/// <summary>
		/// Base Awake runs first, then the server is resolved from the serialized target, so
		/// requests built later have an address.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			ChangeServer(m_Target);
		}

		/// <summary>
		/// Event, Campaign and LoadingEvent pad their parameter lists with empty strings up to this
		/// count; longer lists are left as they are.
		/// </summary>
		private int NUM_SERVER_PARAMS = 4;

		/// <summary>
		/// Schedules one local notification for the time energy should be full again, based on the
		/// synced energy timer. During onboarding it does nothing; at full energy it cancels any
		/// scheduled notification and clears the handle.
		/// </summary>
		public void RefreshEnergyNotification() {

			if(Core.Singleton<OnboardingManager>.instance && Core.Singleton<OnboardingManager>.instance.hasOnboarding)
				return;

			var energy = Core.Singleton<GameManager>.instance.localUser.energy;
			var energyTimer = Core.Singleton<GameManager>.instance.localUser.energyRefillTimer;

			var maxSpinAmount = Constants.MaxSpinAmount;
			var timeframe = Constants.EnergyTimeFrame;
			var amount = Constants.EnergyAmountPerTimeFrame;

			// For example, with energy 10 and max 10 there is nothing to wait for, so the pending
			// notification is dropped.
			if (energy >= maxSpinAmount) {
				Core.Singleton<NotificationsManager>.instance.Cancel (m_Notification);
				m_Notification = null;
				return;
			}

			// Remaining time of the tick in progress: the gap to the timer, wrapped into one
			// timeframe, then divided by 1000. With a timeframe of 300000 and a gap of 120000 this
			// gives 120.
			var currentStateTime = (energyTimer - TimeHelper.SyncedTime ()) % timeframe / 1000;
			var spinsToRefill = maxSpinAmount - energy;
			// The tick in progress is counted by currentStateTime, so it is subtracted from the
			// ticks, a part tick counting as one. For example, max 10, energy 7 and amount 1 give
			// 3 spins and 2 steps.
			var steps = Mathf.Max(0, Mathf.CeilToInt ((float)spinsToRefill / amount) - 1);
			// Full ticks after the current one plus the current remainder; with 2 steps, a
			// timeframe of 300000 and a remainder of 120 this is 600 + 120 = 720, which the debug
			// log reports as seconds.
			long timeToNotify = (long)(((steps * timeframe) / 1000) + currentStateTime);

			if (m_Debug) {

				Debug.Log("[LOCALS_SPIN] Prepping spins notifications to launch after " + timeToNotify + " seconds");
				Debug.Log("[LOCALS_SPIN] Time to next step was " + currentStateTime);
				Debug.Log("[LOCALS_SPIN] Full Steps" + steps);
			}

			// The first call schedules and keeps the handle; later calls move the same
			// notification, so at most one spins notification is tracked here.
			if (m_Notification == null)
				m_Notification = Core.Singleton<NotificationsManager>.instance.Schedule (timeToNotify, Language.Get ("NOTIFICATION_SPINS"), "icon.png", "sound.wav");
			else
				m_Notification = Core.Singleton<NotificationsManager>.instance.Reschedule (m_Notification, timeToNotify, Language.Get ("NOTIFICATION_SPINS"));
		}

		/// <summary>
		/// On WebGL this calls a page function named "Refresh" in place of opening the store page.
		/// </summary>
		public void GoToStore() {
			var webgl = Application.platform == RuntimePlatform.WebGLPlayer;
			if(webgl)
				Application.ExternalCall("Refresh");
			else
				Utils.Util.OpenUrl(Constants.AppStoreGamesPage);
		}

		/// <summary>
		/// Shows one popup whose texts come from the current flags: maintenance wins over invalid
		/// version, and anything else counts as a lost connection.
		/// </summary>
		public void ShowErrorPopup() {
			string text = null;
			string desc = null;

			var close = Language.Get("OK_BUTTON");

			UnityEngine.Events.UnityAction okAction = null;
			UnityEngine.Events.UnityAction closeAction = null;

			// Reads the properties, so the inspector force switches pick the popup too.
			if (maintenance) {
				text = Language.Get("MAINT_TITLE");
				desc = Language.Get("MAINT_TEXT");
			} else if (invalidVersion) {

				var webgl = Application.platform == RuntimePlatform.WebGLPlayer;

				text = Language.Get("INVALID_VERSION_TITLE");
				// On WebGL the text and button keys take an "_FB" suffix, for example
				// "INVALID_VERSION_TEXT_FB".
				desc = Language.Get("INVALID_VERSION_TEXT" + (webgl ? "_FB" : string.Empty));
				close = Language.Get("INVALID_VERSION_BUTTON" + (webgl ? "_FB" : string.Empty));

				// In the invalid-version case both buttons lead to GoToStore; the other popups
				// pass null actions.
				closeAction = GoToStore;
				okAction = GoToStore;

			} else {
				text = Language.Get("LOST_CONNECTION_TITLE");
				desc = Language.Get("LOST_CONNECTION_TEXT");
			}

			Core.Singleton<UIManager>.instance.ShowBasicPopUp (text, desc,close ,okAction, closeAction);

		}

		/// <summary>
		/// Pushes the current local user into the island, inventory, energy, shield, coins, level
		/// and news views, then reschedules the energy notification. It does nothing until both
		/// GameManager and its local user exist.
		/// </summary>
		public void SuperRefresh(int spinnerResult = -1)
		{
			if (Core.Singleton<GameManager>.instance != null && Core.Singleton<GameManager>.instance.localUser != null)
			{
				Core.Singleton<GameManager>.instance.RefreshIsland();

				if (Core.Singleton<UIManager>.instance && Core.Singleton<UIManager>.instance.inventoryPanel)
					Core.Singleton<UIManager>.instance.inventoryPanel.Refresh();

				// Energy and shield are left alone while the wheel is spinning, so the display is
				// not changed in the middle of a spin.
				if(!Core.Singleton<GameReferences>.instance.wheelManager || !Core.Singleton<GameReferences>.instance.wheelManager.spinning) {


					Core.Singleton<UIManager>.instance.UpdateEnergy(Core.Singleton<GameManager>.instance.localUser.energy);

					// True only when the user state is none and the camera is in the "Wheel"
					// state.
					var inWheelState = Core.Singleton<GameManager>.instance.localUser.state == (int)GameManager.UserStates.none  && Core.Singleton<CameraController>.instance.currentState == "Wheel";
					Core.Singleton<VideoRewardManager>.instance.UpdateEnergy(inWheelState);

					// SuperRefresh() with no argument passes -1, which is not Defend, so the
					// shield is refreshed.
					if(spinnerResult != (int)Spinner.SpinnerResult.ResultType.Defend)
						Core.Singleton<UIManager>.instance.UpdateUserShield();
				}

				// Coins, level, news and the notification are updated even while the wheel spins.
				Core.Singleton<UIManager>.instance.UpdateUserCoins();
				Core.Singleton<UIManager>.instance.UpdateUserLevel();

				Core.Singleton<GameManager>.instance.RefreshNews();

				RefreshEnergyNotification();
			}
		}

		/// <summary>
		/// Sends requestData as protobuf form data and builds the Request whose completion handler
		/// processes the reply. The callback receives the filled responseData on success, and
		/// default(TResponse) on any error or on an exception before that.
		/// </summary>
		private Request PrepareRequest<TRequest, TResponse>(Uri uri, TRequest requestData, TResponse responseData, Action<TRequest, TResponse> callback, bool refresh = true, bool lostWarning = true)
		{
			// Only the request bytes are needed; ToArray copies them into the form before the
			// finally block disposes the stream.
			var stream = new MemoryStream();

			try
			{
				Core.Singleton<Serialization.Serializer>.instance.typeModel.Serialize(stream, requestData);

				WWWForm form = new WWWForm();
				// The server receives the serialized payload as a file field named "request".
				form.AddBinaryData("request", stream.ToArray(), "request.bin", "application/x-protobuf");
				return new Request(new WWW(uri.ToString(), form), (request) =>
				{
					// Set once the callback has the reply, so a later exception does not call it again.
					bool answered = false;
					try
					{
						// The flags and last errors are reset on every reply, so a success clears
						// a maintenance or invalid-version state left by an earlier request.
						m_Maintenance = false;
						m_InvalidVersion = false;

						m_LastError = null;
						m_LastWwwError = null;

						// The force switches send even a successful reply down this branch, where
						// it is read as an error message.
						if (!string.IsNullOrEmpty(request.www.error) || m_ForceMaintenance || m_ForceInvalidVersion)
						{
							request.m_Error = new Messages.Error();
							m_LastError = request.m_Error;
							m_LastWwwError = request.www.error;
							string responseCode = null;
							// An empty body cannot hold an error message, so this case keeps the
							// blank Error created above and all flags false.
							if (request.www.bytes.Length == 0)
							{
								Debug.LogError("0-length response received from server: " + request.www.error);
							}
							else
							{
								using (var mem = new MemoryStream(request.www.bytes))
								{
									try
									{
										Core.Singleton<Serialization.Serializer>.instance.typeModel.Deserialize(mem, request.m_Error, typeof(Messages.Error));

										// An error reply may carry the user; it replaces the local
										// user only when the request allows refreshing.
										if (request.m_Error.user != null)
										{
											if (Core.Singleton<GameManager>.instance && refresh)
											{
												Core.Singleton<GameManager>.instance.localUser = request.m_Error.user;
												Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
											}
										}
                                        
										// Error id 69696 marks maintenance and error id 426 marks
										// an invalid version; any other id leaves both false.
										m_Maintenance = request.m_Error != null && request.m_Error.id == 69696;
										m_InvalidVersion = request.m_Error != null && request.m_Error.id == 426;

										Debug.LogError("Proper error received from server: " + request.m_Error.description);

									}
									catch
									{
										Debug.LogError("Fatal error received from server: " + request.www.error);
									}
								}
							}
                            
							// Builds one log entry listing every response header, or "null" or
							// "None" when there are none.
							if (m_Debug)
							{
								string debugHeader = "Error Headers: \n";
								if (request.www.responseHeaders == null)
								{
									debugHeader += "null";
								}
								else if (request.www.responseHeaders.Count == 0)
								{
									debugHeader += "None";
								}
								else
								{
									foreach (KeyValuePair<string, string> entry in request.www.responseHeaders)
										debugHeader += entry.Key + ": " + entry.Value + '\n';
								}
								Debug.Log(debugHeader);
							}
							// Without a STATUS header the reply is treated as a lost connection:
							// the callback gets default(TResponse), a popup shows if lostWarning
							// is set, and the method returns before refreshing or running
							// onboarding.
							if (request.www.responseHeaders.TryGetValue("STATUS", out responseCode))
							{
							}
							else
							{
								// With lostWarning set, ShowErrorPopup picks the maintenance,
								// invalid-version or lost-connection text from the current flags.
								if (lostWarning)
								{
									if (callback != null)
										callback(requestData, default(TResponse));

									ShowErrorPopup();

									return;
								}
								else
								{
									if (callback != null)
										callback(requestData, default(TResponse));

									return;
								}
							}

							// With a STATUS header a popup appears only for maintenance or an
							// invalid version; other server errors show nothing here.
							if (lostWarning)
							{
								if (maintenance)
								{
									Debug.Log("Lost Warning + Maint");
									Core.Singleton<UIManager>.instance.ShowBasicPopUp(Language.Get("MAINT_TITLE"), Language.Get("MAINT_TEXT"));
								}
								else if (invalidVersion)
								{
									Debug.Log("Lost Warning + Invalid Vers");
									Core.Singleton<UIManager>.instance.ShowBasicPopUp(Language.Get("INVALID_VERSION_TITLE"), Language.Get("INVALID_VERSION_TEXT"), Language.Get("INVALID_VERSION_BUTTON"), null, null);
								}
							}

							// The callback still runs with default(TResponse); since Call needs a
							// class type this is null, and every fixer skips a null result.
							if (callback != null)
								callback(requestData, default(TResponse));

							// Refreshing happens after the callback, so the UI shows any changes
							// the callback made to the local user.
							if (refresh)
								SuperRefresh();

							//Show call to actions 
							Core.Singleton<OnboardingManager>.instance.ExecuteCurrentStep();
						}
						else
						{
							if (m_Debug)
							{
								string debugHeader = "Headers: \n";
								if (request.www.responseHeaders == null)
								{
									debugHeader += "null";
								}
								else if (request.www.responseHeaders.Count == 0)
								{
									debugHeader += "None";
								}
								else
								{
									foreach (KeyValuePair<string, string> entry in request.www.responseHeaders)
										debugHeader += entry.Key + ": " + entry.Value + '\n';
								}
								Debug.Log(debugHeader);
							}

							// The reply is read into the responseData instance; through Call this
							// is the same object that was sent.
							using (MemoryStream mem = new MemoryStream(request.www.bytes))
							{
								Core.Singleton<Serialization.Serializer>.instance.typeModel.Deserialize(mem, responseData, typeof(TResponse));
							}

							answered = true;
							// The caller's delegate chain runs here; for service methods this is
							// the fixer first, then the caller's callback.
							if (callback != null)
								callback(requestData, responseData);

							if (refresh)
								SuperRefresh();

							//Show call to actions 
							Core.Singleton<OnboardingManager>.instance.ExecuteCurrentStep();
						}
					}
					catch (Exception e)
					{
						// Exceptions from parsing, from the callback or from the refresh all end
						// here and do not escape the handler.
						Debug.LogException(e);

						// After an exception the UI is still refreshed and onboarding is still
						// advanced, as on the normal paths.
						if (callback != null && !answered)
							callback(requestData, default(TResponse));

						if (refresh)
							SuperRefresh();

						//Show call to actions 
						Core.Singleton<OnboardingManager>.instance.ExecuteCurrentStep();
					}
				});
			}
			finally
			{
				if (stream != null)
					stream.Dispose();
			}
		}

		/// <summary>
		/// Passes the payload as both request and response object, so the callback gets the one
		/// instance, now holding the reply, as both arguments. The URL is the server address joined
		/// directly with the service path.
		/// </summary>
		public Request Call<TPayload>(API service, TPayload payload, System.Action<TPayload, TPayload> callback, bool refresh = true, bool lostWarning = true) where TPayload : class
		{
			return PrepareRequest(new Uri(m_CurrentServer.address + service.path), payload, payload, callback, refresh, lostWarning);
		}

		#region Services

		/// <summary>
		/// Login
		/// </summary>
		public Request Login(string id, string socialId, System.Action<Messages.LoginPayload, Messages.LoginPayload> callback)
		{
			// Sends the user id and social id, plus the Facebook access token when one exists and
			// the friends' ids. It uses lostWarning false, so a failure shows no popup from the
			// handler.
			var payload = new Messages.LoginPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.socialId = socialId;


			var token = Utils.FacebookHelper.GetAccessToken();
			if (token != null)
				payload.fbToken = token;
			payload.friends = Utils.FacebookHelper.GetFriendsIds();
			payload.version = Config.CurrentBundleVersion.platformVersion;

			// The fixer stores the returned user and the active flag before the caller's callback
			// runs, because += keeps the fixer first in the invocation list; a null callback
			// leaves only the fixer.
			System.Action<Messages.LoginPayload, Messages.LoginPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					m_SneakyRate = res.active;
				}
			};
			fixer += callback;
			return Call(API.Login,
				payload,
				fixer,
				lostWarning:false);
		}

		/// <summary>
		/// Spin
		/// </summary>
		public Request Spin(string id, System.Action<Messages.SpinPayload, Messages.SpinPayload> callback, string wheelMethod)
		{
			// The false given by position is the refresh argument, so this request skips
			// SuperRefresh while lostWarning stays true.
			var payload = new Messages.SpinPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			// Updates the local user and reloads its news from the reply; on error the result is
			// null and nothing changes.
			System.Action<Messages.SpinPayload, Messages.SpinPayload> fixer = (req, res) =>
			{
				if (res != null) {
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Spin,
				payload,
				fixer,
				false);
		}

		/// <summary>
		/// Attack
		/// </summary>
		public Request Attack(string id, int itemSelected, int bonus, System.Action<Messages.AttackPayload, Messages.AttackPayload> callback)
		{
			// Sends only the chosen item index as selection; like Spin, it passes refresh false by
			// position.
			var payload = new Messages.AttackPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.selection = itemSelected;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.AttackPayload, Messages.AttackPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			
			fixer += callback;

			return Call(API.Attack,
				payload,
				fixer,
				false);
		}

		/// <summary>
		/// Ranking
		/// </summary>
		public Request Ranking(string id, System.Action<Messages.RankingPayload, Messages.RankingPayload> callback)
		{
			// Sends the user alone, without targets; both Ranking overloads use API.Rankings and
			// refresh the UI afterwards.
			var payload = new Messages.RankingPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.RankingPayload, Messages.RankingPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Rankings,
				payload,
				fixer);
		}

		/// <summary>
		/// Each friend id becomes a User that has only socialId set; an empty list sends an empty
		/// target list.
		/// </summary>
		public Request Ranking(string id, List<string> friendIds, System.Action<Messages.RankingPayload, Messages.RankingPayload> callback)
		{
			var payload = new Messages.RankingPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;

			var targets = new List<Messages.User>();
			foreach (var f in friendIds)
			{
				var target = new Messages.User();
				target.socialId = f;
				targets.Add(target);
			}

			payload.targets = targets;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.RankingPayload, Messages.RankingPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Rankings,
				payload,
				fixer);
		}

		/// <summary>
		/// Buy
		/// </summary>
		public Request BuyItem(string id, int itemToBuy, System.Action<Messages.BuyPayload, Messages.BuyPayload> callback)
		{
			// The item index goes in selection; the returned user and its news replace the local
			// ones.
			var payload = new Messages.BuyPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.selection = itemToBuy;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.BuyPayload, Messages.BuyPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Buy,
				payload,
				fixer);
		}

		/// <summary>
		/// Repair
		/// </summary>
		public Request RepairItem(string id, int itemToReapir, System.Action<Messages.RepairPayload, Messages.RepairPayload> callback)
		{
			// Same payload shape as BuyItem, sent to API.Repair.
			var payload = new Messages.RepairPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.selection = itemToReapir;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.RepairPayload, Messages.RepairPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			}; 
			fixer += callback;

			return Call(API.Repair,
				payload,
				fixer);
		}

		/// <summary>
		/// Steal
		/// </summary>
		public Request Steal(string id, int selection, int userSelection, System.Action<Messages.StealPayload, Messages.StealPayload> callback)
		{
			// Sends two selections and the friends' ids, and passes refresh false by position like
			// the other combat requests.
			var payload = new Messages.StealPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.selection = selection;
			payload.userSelection = userSelection;
			payload.version = Config.CurrentBundleVersion.platformVersion;
			payload.friends = Utils.FacebookHelper.GetFriendsIds();

			System.Action<Messages.StealPayload, Messages.StealPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Steal,
				payload,
				fixer,
				false);
		}

		/// <summary>
		/// Rate
		/// </summary>
		public Request Rate(string id, System.Action<Messages.RatePayload, Messages.RatePayload> callback)
		{
			// Sends only id, token and version; the reply's user replaces the local user.
			var payload = new Messages.RatePayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.RatePayload, Messages.RatePayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Rate,
				payload,
				fixer);
		}

		/// <summary>
		/// Set username
		/// </summary>
		public Request SetUserName(string id, string name, System.Action<Messages.NamePayload, Messages.NamePayload> callback) {

			// The new name goes inside the user record, not in a separate field.
			var payload = new Messages.NamePayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.user.name = name;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.NamePayload, Messages.NamePayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Name,
				payload,
				fixer);
		}

		/// <summary>
		/// Set avatar
		/// </summary>
		public Request SetAvatar(string id, int avIdx, System.Action<Messages.AvatarPayload, Messages.AvatarPayload> callback) {

			// The avatar index goes inside the user record.
			var payload = new Messages.AvatarPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.user.avatar = avIdx;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.AvatarPayload, Messages.AvatarPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Avatar,
				payload,
				fixer);
		}

		/// <summary>
		/// Requests the info of this same user by listing its own id as the only target.
		/// </summary>
		public Request GetMyInfo(string id, System.Action<Messages.InfoPayload, Messages.InfoPayload> callback) {

			var payload = new Messages.InfoPayload();

			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;

			payload.targets = new List<Messages.User>();

			var targetGuy = new Messages.User();
			targetGuy.id = id;

			payload.targets.Add(targetGuy);
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.InfoPayload, Messages.InfoPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Info,
				payload,
				fixer);
		}

		/// <summary>
		/// The same API.Info request as GetMyInfo, with the other user's id as the target.
		/// </summary>
		public Request VisitTown(string id,string targetId, System.Action<Messages.InfoPayload, Messages.InfoPayload> callback) {

			var payload = new Messages.InfoPayload();

			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;

			payload.targets = new List<Messages.User>();

			var targetGuy = new Messages.User();
			targetGuy.id = targetId;

			payload.targets.Add(targetGuy);
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.InfoPayload, Messages.InfoPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Info,
				payload,
				fixer);
		}

		/// <summary>
		/// One target per social id, each with only socialId set; the reply's user still replaces
		/// the local user.
		/// </summary>
		public Request GetFriendsInfo(string id, List<string> socialIds, System.Action<Messages.InfoPayload, Messages.InfoPayload> callback) {

			var payload = new Messages.InfoPayload();

			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;

			payload.targets = new List<Messages.User>();

			Messages.User targetUser = null;
			for (int i = 0; i < socialIds.Count; i++) {
				targetUser = new Messages.User();
				targetUser.socialId = socialIds[i];
				payload.targets.Add(targetUser);
			}

			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.InfoPayload, Messages.InfoPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Info,
				payload,
				fixer);
		}

		/// <summary>
		/// Revenge
		/// </summary>
		public Request Revenge(string id, string targetId, int itemSelected, int bonus, System.Action<Messages.RevengePayload, Messages.RevengePayload> callback)
		{
			// The target user is set by id alone; refresh is passed false by position.
			var payload = new Messages.RevengePayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.selection = itemSelected;
			payload.target = new Messages.User();
			payload.target.id = targetId;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.RevengePayload, Messages.RevengePayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			}; 
			fixer += callback;

			return Call(API.Revenge,
				payload,
				fixer,
				false);
		}

		/// <summary>
		/// Built like Revenge but sent to API.Target.
		/// </summary>
		public Request Target(string id, string targetId, int itemSelected, int bonus, System.Action<Messages.TargetPayload, Messages.TargetPayload> callback)
		{
			var payload = new Messages.TargetPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.selection = itemSelected;
			payload.target = new Messages.User();
			payload.target.id = targetId;

			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.TargetPayload, Messages.TargetPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			
			fixer += callback;

			return Call(API.Target,
				payload,
				fixer,
				false);
		}

		/// <summary>
		/// Replaces the local user from the reply but does not reload news.
		/// </summary>
		public Request SetUserEmail(string id, string email, System.Action<Messages.EmailPayload, Messages.EmailPayload> callback) {
			var payload = new Messages.EmailPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.user.email = email;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.EmailPayload, Messages.EmailPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
				}
			};
			fixer += callback;

			return Call(API.Email, payload, fixer);
		}

		/// <summary>
		/// Targets are built from social ids as in GetFriendsInfo; channel is always "Facebook" and
		/// all records whether every friend was invited.
		/// </summary>
		public Request InviteFriend(string id, List<string> socialIds, bool allInvited, System.Action<Messages.InvitePayload, Messages.InvitePayload> callback) {

			var payload = new Messages.InvitePayload();

			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;

			payload.targets = new List<Messages.User>();

			Messages.User targetUser = null;
			for (int i = 0; i < socialIds.Count; i++) {
				targetUser = new Messages.User();
				targetUser.socialId = socialIds[i];
				payload.targets.Add(targetUser);
			}

			payload.version = Config.CurrentBundleVersion.platformVersion;
			payload.all = allInvited;
			payload.channel = "Facebook";

			System.Action<Messages.InvitePayload, Messages.InvitePayload> fixer = (req, res) => {
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			}; 
			fixer += callback;

			return Call(API.Invite,
				payload,
				fixer);
		}


		/// <summary>
		/// The token passed in goes into the user record in place of the local user's token;
		/// lostWarning is false.
		/// </summary>
		public Request SetSocialId(string id, string socialId, string token, System.Action<Messages.FbConnectPayload, Messages.FbConnectPayload> callback) {

			var payload = new Messages.FbConnectPayload();

			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.socialId = socialId;
			payload.version = Config.CurrentBundleVersion.platformVersion;
			payload.user.token = token;

			System.Action<Messages.FbConnectPayload, Messages.FbConnectPayload> fixer = (req, res) => {
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call (API.SetFb,
				payload,
				fixer,lostWarning:false);
		}

		/// <summary>
		/// Sends the push token and device id with a platform tag; refresh and lostWarning are both
		/// off, and the fixer leaves the local user unchanged.
		/// </summary>
		public Request RegisterToken(string token,string deviceId, System.Action<Messages.DevicePayload, Messages.DevicePayload> callback) {

			var payload = new Messages.DevicePayload();

			payload.user = new Messages.User();
			payload.user.id = Core.Singleton<GameManager>.instance.localUser.id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.version = Config.CurrentBundleVersion.platformVersion;
			payload.token = token;
			payload.deviceId = deviceId;

			// Platforms not listed below keep "invalid"; for example, a Linux player sends
			// "invalid".
			var t = "invalid";

			if (Application.platform == RuntimePlatform.IPhonePlayer)
				t = "ios";
			else if(Application.platform == RuntimePlatform.Android)
				t = "android";
			else if(Application.platform == RuntimePlatform.WebGLPlayer)
				t = "webgl";
			else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
				t = "editor";
			
			payload.type = t;

			System.Action<Messages.DevicePayload, Messages.DevicePayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					
				}
			};
			fixer += callback;

			return Call (API.SetDevice,
				payload,
				fixer,refresh:false,lostWarning:false);
		}

		/// <summary>
		/// Login
		/// </summary>
		public Request LoginNoFb(string id, string socialId, System.Action<Messages.LoginPayload, Messages.LoginPayload> callback)
		{
			// Same as Login without the access token and friends list, sent to API.LoginNoFb.
			var payload = new Messages.LoginPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.socialId = socialId;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.LoginPayload, Messages.LoginPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					m_SneakyRate = res.active;
				}
			};
			fixer += callback;

			return Call(API.LoginNoFb,
				payload,
				fixer,
				lostWarning:false);
		}

		/// <summary>
		/// Store Products
		/// </summary>
		public Request GetInAppProducts(string id, string socialId, string token, System.Action<Messages.StorePayload, Messages.StorePayload> callback)
		{
			// Uses the social id and the token passed in, and updates only the local user without
			// news.
			var payload = new Messages.StorePayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.socialId = socialId;
			payload.user.token = token;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.StorePayload, Messages.StorePayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
				}
			};
			fixer += callback;

			return Call(API.Products,
				payload,
				fixer);
		}

		/// <summary>
		/// Request Product Validation
		/// </summary>
		public Request ValidateProductBuy(string id, string socialId, string token, string paymentId, System.Action<Messages.PurchasePayload, Messages.PurchasePayload> callback)
		{
			// The payment id travels in the payload field; origin is set only for Android, WebGL
			// and iPhone and stays unset on other platforms.
			var payload = new Messages.PurchasePayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.socialId = socialId;
			payload.user.token = token;
			payload.version = Config.CurrentBundleVersion.platformVersion;
			payload.payload = paymentId;

			if (Application.platform == RuntimePlatform.Android) {
				payload.origin = "android";
			} else if (Application.platform == RuntimePlatform.WebGLPlayer) {
				payload.origin = "facebook";
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				payload.origin = "ios";
			}

			System.Action<Messages.PurchasePayload, Messages.PurchasePayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			};
			fixer += callback;

			return Call(API.Validate,
				payload,
				fixer);
		}

		/// <summary>
		/// Request video reward
		/// </summary>
		public Request VideoReward(string id, System.Action<Messages.RatePayload, Messages.RatePayload> callback)
		{
			// Reuses the RatePayload shape for the API.VideoRewards endpoint.
			var payload = new Messages.RatePayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.RatePayload, Messages.RatePayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
					Core.Singleton<GameManager>.instance.LoadNews(Core.Singleton<GameManager>.instance.localUser, true);
				}
			}; 
			fixer += callback;

			return Call(API.VideoRewards,
				payload,
				fixer);
		}

		/// <summary>
		/// Request daily reward
		/// </summary>
		public Request DailyReward(string id, System.Action<Messages.RewardPayload, Messages.RewardPayload> callback)
		{
			// The three daily reward requests share the payload shape and update the local user
			// without reloading news.
			var payload = new Messages.RewardPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.RewardPayload, Messages.RewardPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
				}
			};
			fixer += callback;

			return Call(API.DailyRewards,
				payload,
				fixer);
		}

		/// <summary>
		/// Request daily reward ticket
		/// </summary>
		public Request DailyRewardConsumeTicket(string id, System.Action<Messages.RewardPayload, Messages.RewardPayload> callback)
		{
			// Same payload as DailyReward, sent to API.DailyRewardsTicket.
			var payload = new Messages.RewardPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.RewardPayload, Messages.RewardPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
				}
			};
			fixer += callback;

			return Call(API.DailyRewardsTicket,
				payload,
				fixer);
		}

		/// <summary>
		/// Request the daily reward special price
		/// </summary>
		public Request DailyRewardSpecialPrice(string id, System.Action<Messages.RewardPayload, Messages.RewardPayload> callback)
		{
			// Same payload as DailyReward, sent to API.SpecialPrice.
			var payload = new Messages.RewardPayload();
			payload.user = new Messages.User();
			payload.user.id = id;
			payload.user.token = Core.Singleton<GameManager>.instance.localUser.token;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			System.Action<Messages.RewardPayload, Messages.RewardPayload> fixer = (req, res) =>
			{
				if (res != null)
				{
					Core.Singleton<GameManager>.instance.localUser = res.user;
				}
			};
			fixer += callback;

			return Call(API.SpecialPrice,
				payload,
				fixer);
		}

		/// <summary>
		/// Record an Event
		/// </summary>
		public Request Event(Messages.User user, string origin, string type, List<string> parameters, System.Action<Messages.EventPayload, Messages.EventPayload> callback, bool logOnboarding = false)
		{

			// Only the user id is copied from the given user; origin and type describe the event.
			var payload = new Messages.EventPayload();
			payload.user = new Messages.User();
			payload.user.id = user.id;
			payload.origin = origin;
			payload.type = type;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			// A list passed in is used directly, so the padding below is added to the caller's own
			// list.
			if (parameters == null)
				payload.parameters = new List<string>();
			else
				payload.parameters = parameters;

			// For example, 1 parameter gives c = 3, and three empty strings are appended; 5
			// parameters give c = -1, and the loop does not run.
			var c = NUM_SERVER_PARAMS - payload.parameters.Count;
			for (int i = 0; i < c; i++) {
				payload.parameters.Add(string.Empty);
			}
				
			// During onboarding, unless logOnboarding is set, nothing is sent: the Request has no
			// WWW, and its handler only gives the unsent payload to the callback.
			if (!logOnboarding && Core.Singleton<OnboardingManager>.instance.hasOnboarding) {
				
				return new Request(null, (request) =>
				{
					if (callback != null)
						callback(payload, payload);
				});

			} else {
				return Call(API.Event,	payload, callback,refresh:false,lostWarning:false);
			}
			                    
		}

		/// <summary>
		/// Runs the Request returned by Campaign as a coroutine on this component and drops the
		/// reference.
		/// </summary>
		public void DoSendCampaign(Messages.User user, List<string> parameters, System.Action<Messages.EventPayload, Messages.EventPayload> callback)
		{
			StartCoroutine(Campaign(user,parameters,callback));
		}

		/// <summary>
		/// Copies both the user id and the social id and pads the parameters as Event does; it
		/// always sends, whatever the onboarding state.
		/// </summary>
		public Request Campaign(Messages.User user, List<string> parameters, System.Action<Messages.EventPayload, Messages.EventPayload> callback)
		{

			var payload = new Messages.EventPayload();
			payload.user = new Messages.User();
			payload.user.id = user.id;
			payload.user.socialId = user.socialId;
			payload.version = Config.CurrentBundleVersion.platformVersion;

			if (parameters == null)
				payload.parameters = new List<string>();
			else
				payload.parameters = parameters;

			var c = NUM_SERVER_PARAMS - payload.parameters.Count;
			for (int i = 0; i < c; i++) {
				payload.parameters.Add(string.Empty);
			}

			return Call(API.Campaign,
				payload, 
				callback,
				refresh:false,
				lostWarning:false);
		}

		/// <summary>
		/// Sends no user id, and a social id only when the given user has a non-empty one; there is
		/// no callback.
		/// </summary>
		public Request LoadingEvent(Messages.User user, string time)
		{
			var payload = new Messages.EventPayload();
			payload.user = new Messages.User();
			
			if (!string.IsNullOrEmpty(user.socialId))
			{
				payload.user.socialId = user.socialId;
			}
			payload.version = Config.CurrentBundleVersion.platformVersion;
            
			payload.parameters = new List<string>();
			// The list becomes "Second_Load", the time, and two empty strings from the padding.
			payload.parameters.Add("Second_Load");
			payload.parameters.Add(time);
				
			var c = NUM_SERVER_PARAMS - payload.parameters.Count;
			for (int i = 0; i < c; i++) {
				payload.parameters.Add(string.Empty);
			}
				
			return Call(API.Loading,
				payload, 
				null,
				refresh:false,
				lostWarning:false);
		}

		#endregion

	}
}
