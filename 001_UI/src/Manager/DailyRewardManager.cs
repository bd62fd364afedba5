/*
 * Drives the daily-reward scene. It has a main view, a padlock close-up and a strongbox close-up.
 * Each view is entered through a method that moves the camera, toggles the hover objects and sets
 * UIManager's current screen, and m_DrView records which close-up to leave. Opening a padlock uses
 * the daily key when HasDailyKey is true, otherwise a ticket if any remain; it then asks the
 * server for a result and plays a timed coroutine that shows the reward. The strongbox follows the
 * same request-then-animation path. The integer result is cast to DRResultType, which picks the
 * coin or special effect shown.
 */
using System;
using System.Collections;
using UnityEngine;
using UI;
using Utils;
using Core;

using Network;
using Messages;

namespace Manager
{
	public class DailyRewardManager : MonoBehaviour 
	{
		#region SELECTED SECTIONS

		/// <summary>
		/// The close-up currently on screen; GoBackFromPadLocks reads it to choose which camera
		/// exit to run.
		/// </summary>
		private enum DRView
		{
			DRView_Main,
			DRView_Padlocks,
			DRView_Strongbox,
		}

		/// <summary>
		/// The server's integer result is cast straight to this enum, so the numeric values must
		/// match those results. In ShowResultFX, values 0–4 get the small coin effect, 5–8 the
		/// large one, and 9 and 10 get special effects.
		/// </summary>
		private enum DRResultType
		{   
			Money_10000   = 0,
			Money_25000   = 1,
			Money_50000   = 2,
			Money_100000  = 3,
			Money_250000  = 4,
			Money_500000  = 5,
			Money_750000  = 6,
			Money_1000000 = 7,
			Money_5000000 = 8,
			Defend        = 9,
			Ticket        = 10,
		}

		#endregion
		
		#region INSPECTOR

		[SerializeField] private KeyHover m_DailyKey;
		[SerializeField] private GeneralPadlockHover m_PadLocksParent;
		[SerializeField] private PadlockHover[] m_PadLocks;
		[SerializeField] private SafeBoxHover m_SafeBox;
		/// <summary>
		/// Serialized, but Init overwrites it with the main view, so the inspector value only
		/// matters before Init runs.
		/// </summary>
		[SerializeField] private DRView m_DrView;
		[SerializeField] private Animator strongBoxAnim;
		
		#endregion

		/// <summary>
		/// Resets the scene to the main view, hides the individual padlocks, shows the general
		/// padlock and strongbox, and closes the strongbox animator.
		/// </summary>
		public void Init ()
		{
			m_DrView = DRView.DRView_Main;

			ActivateKey ();
			ActivatePadLocks (false);
			ActivateGeneralPadLock (true);
			ActivateSpecialPrice ();
			ActivateStrongBox (true);

			m_SafeBox.SetNearSafeBox (false);
			strongBoxAnim.SetBool("isOpen", false);

			UIManager.instance.CurrentScreen = UIManager.Screen.DR;
		}

		/// <summary>
		/// Returns the parent of the general padlock object, one level above m_PadLocksParent
		/// itself.
		/// </summary>
		public Transform PadLockParentTransform 
		{ 
			get { return m_PadLocksParent.transform.parent; }
		}

		#region NAVIGATION
		
		public void GoToPadLocks ()
		{
			CameraController.instance.TravellingToPadlockBoxes ();

			ActivateKey ();
			ActivatePadLocks (true);
			ActivateGeneralPadLock (false);
			m_SafeBox.SetNearSafeBox (false);

			m_DrView = DRView.DRView_Padlocks;

			UIManager.instance.CurrentScreen = UIManager.Screen.DRP;
		}
		
		/// <summary>
		/// Handles leaving either close-up. From the main view neither camera exit runs, but the
		/// objects and screen are still reset to the main state.
		/// </summary>
		public void GoBackFromPadLocks ()
		{
			switch (m_DrView) 
			{
			case DRView.DRView_Padlocks:	CameraController.instance.ExitPadlockBoxes (); break;
			case DRView.DRView_Strongbox:	CameraController.instance.ExitStrongBox (); break;
			}

			ActivateKey ();
			ActivatePadLocks (false);
			ActivateGeneralPadLock (true);
			ActivateSpecialPrice ();
			ActivateStrongBox (true);

			m_SafeBox.SetNearSafeBox (false);

			m_DrView = DRView.DRView_Main;

			UIManager.instance.CurrentScreen = UIManager.Screen.DR;
		}
		
		/// <summary>
		/// Unlike GoToPadLocks, this does not call ActivateKey, so the key keeps its current state
		/// and text.
		/// </summary>
		public void GoToStrongBox ()
		{
			CameraController.instance.TravellingToStrongBox ();

			ActivateStrongBox (true);
			ActivatePadLocks (false);
			ActivateGeneralPadLock (false);

			m_DrView = DRView.DRView_Strongbox;

			UIManager.instance.CurrentScreen = UIManager.Screen.DRSBox;

			m_SafeBox.SetNearSafeBox (true);
		}
		
		#endregion
		
		#region DAILY BONUS

		/// <summary>
		/// padLockNum must be a valid index into m_PadLocks. The daily key is checked before
		/// tickets, so a ticket is only requested when HasDailyKey is false. On a null response
		/// only a log is written and no result animation runs.
		/// </summary>
		public void OpenDailyTicket (int padLockNum)
		{
			if (HasDailyKey ()) 
			{
				m_PadLocks[padLockNum].Shake (true);
				StartCoroutine (Core.Singleton<Client>.instance.DailyReward (

						GameManager.instance.localUser.id, 
						(req, res) => 
						{
							if(res == null) 
							{ 
								Debug.Log("OpenDailyTicket server error");
								return; 
							}

							StartCoroutine(DailyResultAnimation(padLockNum, res.result));

						}
					)
				); 
			} 
			else if (GameManager.instance.localUser.tickets > 0) 
			{
				m_PadLocks[padLockNum].Shake (true);

				Debug.Log ("------>REMAINIG TICKETS (BEFORE): " + GameManager.instance.localUser.tickets);

				StartCoroutine (Core.Singleton<Network.Client>.instance.DailyRewardConsumeTicket (

					GameManager.instance.localUser.id, 
					(req, res) => 
					{
						if(res == null) 
						{ 
							Debug.Log("OpenDailyTicket server error");
							return; 
						}

						StartCoroutine(DailyResultAnimation(padLockNum, res.result));

					}
					)
				); 
			}  
			else 
			{
				// Neither a daily key nor a ticket is available, so the padlock only gets the
				// warning shake.
				ShowDailyWarning(padLockNum);
			}
		}

		/// <summary>
		/// Tickets plus one for the daily key; for example, 2 tickets with the daily key available
		/// gives 3.
		/// </summary>
		public int AvailableKeys()
		{
			return GameManager.instance.localUser.tickets 
				 + (HasDailyKey() ? 1 : 0);
		}

		public bool HasDailyKey()
		{
			int lastDailyReward = GameManager.instance.localUser.lastDailyReward;

			// Zero means no reward has ever been recorded, so the key is available without a date
			// check.
			if(lastDailyReward == 0) //has never got the reward
			{
				return true;
			}

			Debug.Log("--------------->LastDaily=" + lastDailyReward);

			// The stored integer is passed as a string to TimeHelper.IsFromToday, and its result
			// is returned unchanged.
			return TimeHelper.IsFromToday(Convert.ToString(lastDailyReward));
		}

		#endregion

		#region SPECIAL PRICE

		/// <summary>
		/// The lid animation opens before the request and stays open even if the response is null.
		/// HasSpecialKeys is not checked here; openability is only set on the safe box by
		/// ActivateSpecialPrice.
		/// </summary>
		public void OpenSpecialPrice ()
		{
			strongBoxAnim.SetBool("isOpen", true);
			StartCoroutine (Core.Singleton<Network.Client>.instance.DailyRewardSpecialPrice (

				GameManager.instance.localUser.id, 
				(req, res) => 
				{
					if(res == null) 
					{ 
						Debug.Log("OpenSpecialPrice server error");
						return; 
					}

					StartCoroutine(SpecialResultAnimation(res.result));

				}
			)); 
		}

		#endregion

		public void KeysPurchased()
		{
			ActivateKey ();
		}
		
		#region UI
		
		/// <summary>
		/// The text is only rewritten when keys are available, so a hidden key keeps whatever text
		/// it last had.
		/// </summary>
		private void ActivateKey ()
		{
			int availableKeys = AvailableKeys ();

			m_DailyKey.ActivateKey (availableKeys > 0);

			if (availableKeys > 0) 
			{
				m_DailyKey.SetAvailableKeysText ("x" + availableKeys);
			}
		}

		private bool HasInAppKeys()
		{
			return GameManager.instance.localUser.tickets > 0;
		}

		private void ActivateSpecialPrice ()
		{
			if(HasSpecialKeys())
			{
				m_SafeBox.ActivateSafeBox (true);
				m_SafeBox.SetRemainigDaysText ("OPEN");
				m_SafeBox.SetCanOpen (true);
			}
			else
			{
				m_SafeBox.ActivateSafeBox (false);								
				// The localized format receives the remaining-day count from
				// RemainingDaysTillSpecial.
				m_SafeBox.SetRemainigDaysText (string.Format(Language.Get("DAILY_REWARD_SPECIAL_TEXT"), RemainingDaysTillSpecial ()));
				m_SafeBox.SetCanOpen (false);
			}
		}

		private bool HasSpecialKeys()
		{
			return GameManager.instance.localUser.specialRewardCount >= Constants.DailyRewardDaysToSpecialPrice;
		}

		private int RemainingDaysTillSpecial()
		{
			Debug.Log("------->specialRewardCount=" + GameManager.instance.localUser.specialRewardCount);

			// For example, with DailyRewardDaysToSpecialPrice 7 and specialRewardCount 3 this
			// gives 4; a count of 9 would give -2, which is clamped to 0.
			return Mathf.Max (Constants.DailyRewardDaysToSpecialPrice - GameManager.instance.localUser.specialRewardCount, 0);
		}

		private void ActivateGeneralPadLock (bool active)
		{
			m_PadLocksParent.ActivateGeneralPadLock (active);
		}

		private void ActivatePadLocks (bool active)
		{
			for (int i = 0; i < m_PadLocks.Length; i++) 
			{
				m_PadLocks[i].ActivatePadLock(active);
			}
		}

		private void ActivateStrongBox (bool active)
		{
			// Only this helper null-checks m_SafeBox; the other direct calls on it do not.
			if(m_SafeBox != null)
			{
				m_SafeBox.ActivateSafeBox (active);
			}
		}

		private void UnlockPadLocks(int index, bool unlock)
		{
			m_PadLocks[index].Unlock(unlock);
		}

		#endregion

		#region BONUS ANIMATIONS

		/// <summary>
		/// Timeline: after 1 s the open sound and effect play, a notification is scheduled for the
		/// seconds left until tomorrow, and the padlock is locked away. After another 1 s the
		/// reward effect shows. After 2 s more the UI refreshes and the appear effect plays. After
		/// 0.15 s the padlock returns, about 4.15 s in all.
		/// </summary>
		private IEnumerator DailyResultAnimation(int selectedPadlock, int result)
		{
			yield return new WaitForSeconds(1.0f);

			AudioController.Play ("sfxGiftExplosion");

			FXManager.instance.InstantiateOpenFx(m_PadLocks[selectedPadlock].transform);
			
			int nextKeySeconds = (int)TimeHelper.RemainingSecondsTillTomorrow();
			NotificationsManager.instance.Schedule(nextKeySeconds, Language.Get("DAILY_REWARD_KEY_NOTIFICATION"), "icon.png", "sound.wav");

			UnlockPadLocks(selectedPadlock, false);

			yield return new WaitForSeconds(1.0f);

			ShowResultFX(result);

			yield return new WaitForSeconds(2.0f);

			UIManager.instance.UpdateDailyRewardUI();
			
			FXManager.instance.InstantiateAppearFx(m_PadLocks[selectedPadlock].transform);

			yield return new WaitForSeconds(0.15f);
			UnlockPadLocks(selectedPadlock, true);
		}
		
		private void ShowResultFX(int result)
		{
			AudioController.Play ("sfxOpenGiftReward");

			FXManager.instance.InstantiateRewardFx (null);
			
			// The cast has no range check; a value outside 0–10 matches no case and only gets the
			// generic sound and reward effect above.
			DRResultType resultType = (DRResultType)result;

			Debug.Log ("-----OpenDailyTicket response=" + result);
			
			string text = string.Empty;
			
			switch (resultType) 
			{
			case DRResultType.Money_10000: 
			case DRResultType.Money_25000:
			case DRResultType.Money_50000: 
			case DRResultType.Money_100000:
			case DRResultType.Money_250000: 
						
				text = ConvertText(result);

				FXManager.instance.InstantiateDailyRewardCoinsFX(text, false);

				break;

			case DRResultType.Money_500000: 
			case DRResultType.Money_750000:
			case DRResultType.Money_1000000: 
			case DRResultType.Money_5000000:

				text = ConvertText(result);
				
				FXManager.instance.InstantiateDailyRewardCoinsFX(text, true);

				break;

			case DRResultType.Defend:	
							
				Debug.Log ("-----OpenDailyTicket defend");
				FXManager.instance.InstantiateSpecialDailyRewardFX (1); //DEFEND
				
				break;
				
			case DRResultType.Ticket:	
				Debug.Log ("-----OpenDailyTicket key");
				FXManager.instance.InstantiateSpecialDailyRewardFX (2); //KEY
				break;
			}
		}

		private void ShowDailyWarning(int selectedPadlock)
		{
			m_PadLocks[selectedPadlock].Shake(false);
		}

		/// <summary>
		/// ActivateSpecialPrice runs after the UI refresh so the safe box reflects the updated
		/// special count.
		/// </summary>
		private IEnumerator SpecialResultAnimation(int result)
		{
			Debug.Log("------->YEIIIII=" + result);

			ShowResultFX(result);

			yield return new WaitForSeconds(2.0f);

			UIManager.instance.UpdateDailyRewardUI();

			ActivateSpecialPrice ();
		}

		/// <summary>
		/// Maps each money result to its fixed amount; Defend, Ticket and unknown values return an
		/// empty string.
		/// </summary>
		private string ConvertText(int result)
		{
			DRResultType resultType = (DRResultType)result;

			switch (resultType) 
			{
			case DRResultType.Money_10000: 
				return Formater.ToCurrency (10000);

			case DRResultType.Money_25000:
				return Formater.ToCurrency (25000);
				
			case DRResultType.Money_50000: 
				return Formater.ToCurrency (50000);

			case DRResultType.Money_100000:
				return Formater.ToCurrency (100000);
				
			case DRResultType.Money_250000:
				return Formater.ToCurrency (250000);
				
			case DRResultType.Money_500000: 
				return Formater.ToCurrency (500000);

			case DRResultType.Money_750000:
				return Formater.ToCurrency (750000);
				
			case DRResultType.Money_1000000: 
				return Formater.ToCurrency (1000000);
				
			case DRResultType.Money_5000000:
				return Formater.ToCurrency (5000000);	

			default: return string.Empty;
			}
		}

		#endregion
	}
}
