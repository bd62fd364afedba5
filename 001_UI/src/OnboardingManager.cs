/*
 * Drives a numbered tutorial by turning the current step into calls to methods named Step,
 * Step<from> and Step<to> on this GameObject. ExecuteCurrentStep compares the step read from the
 * local user, or from the debug fields, with the last step it ran. On a change it adjusts HUD and
 * navigation, turns the old step off and the new one on. When the tutorial ends, it turns the last
 * step off and runs OnboardingFinished once. Steps restrict input through the Whitelist, show tap
 * or drag hints, and run coroutines that wait for screen changes, spins or purchases.
 */
using UnityEngine;
using System.Collections;
using Core;
using UI;
using Messages;
using Metrics;
using Town;

public class OnboardingManager : Singleton<OnboardingManager>
{
	/// <summary>
	/// Records whether the previous call saw the tutorial active, so the finish sequence runs only
	/// on the change from active to finished.
	/// </summary>
	private bool m_LastHasOnboarding = false;
	
	/// <summary>
	/// -1 means no step has run yet; the first transition therefore sends Step-1, which has no
	/// receiver.
	/// </summary>
	private int m_LastExecutedStep = -1;
	
	/// <summary>
	/// HUD contents indexed by destination step; while the tutorial runs, steps past the end reuse
	/// the last entry.
	/// </summary>
	private HudScreen.HudObject[] m_StepsWithHud = {
		HudScreen.HudObject.None,
		HudScreen.HudObject.Coins,
		HudScreen.HudObject.Coins | HudScreen.HudObject.Shields | HudScreen.HudObject.XP
	};
	
	/// <summary>
	/// Indexed by destination step; of the five entries only step 4 enables navigation, and through
	/// the last entry so does every later tutorial step.
	/// </summary>
	private bool[] m_StepsWithNavigation = {
		false, false, false, false, true
	};
			
	[SerializeField]
	private bool m_Debug;
	
	[SerializeField]
	private int m_DebugStep;
	
	[SerializeField]
	private int m_DebugLastStep;
	
	[SerializeField]
	[Header("Refs")]
	private Follow m_Tap;
	
	[SerializeField]
	private Follow m_TapFlip;
	
	[SerializeField]
	private Follow m_Drag;

	[SerializeField]
	private Animator m_DragAnimator;

	[SerializeField]
	private Animator m_Logo;

	[SerializeField]
	private Transform m_TownIntro;

	[SerializeField]
	private NameScreen m_NameScreen;
	
	[SerializeField]
	private Transform m_InventoryAnchor;

	[SerializeField]
	private GameObject skyraysPrefab;
	
	/// <summary>
	/// In debug mode the tutorial counts as active while the debug step is at or below the debug
	/// last step.
	/// </summary>
	public bool hasOnboarding
	{
		get
		{
			if (m_Debug)
			{
				return m_DebugStep <= m_DebugLastStep;
			}			
			else
			{
				return !GameManager.instance.localUser.isTutorialFinished;
			}
		}
	}
	
	public int currentStep
	{
		get
		{
			if (m_Debug)
			{
				return m_DebugStep;
			}
			else
			{
				return GameManager.instance.localUser.tutorialStep;
			}
		}
	}
					
	[ContextMenu("Execute")]
	public void ExecuteCurrentStep()
	{
		if (hasOnboarding == false)
		{
			if (m_LastHasOnboarding)
			{
				// Turns the last step off before the finish handler runs; the popup follows five
				// seconds later.
				SendMessage("Step" + m_LastExecutedStep, false, SendMessageOptions.DontRequireReceiver);
				SendMessage("OnboardingFinished", SendMessageOptions.DontRequireReceiver);
				Invoke("ShowConnectToFacebookPopUp", 5.0f);
			}
			
			m_LastHasOnboarding = false;
			
			return;
		}	
		
		m_LastHasOnboarding = hasOnboarding;
		
		int from = m_LastExecutedStep;
		
		m_LastExecutedStep = currentStep;
				
		// For a move from 2 to 3 this sends Step with (2, 3), then Step2(false), then Step3(true).
		// DontRequireReceiver lets numbers with no method, such as Step7, pass silently.
		if (currentStep != from)
		{
			TransitionData td = new TransitionData(from, currentStep);
			
			SendMessage("Step", td, SendMessageOptions.DontRequireReceiver);
			
			SendMessage("Step" + from, false, SendMessageOptions.DontRequireReceiver);

			SendMessage("Step" + currentStep, true, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Step(TransitionData td)
	{
		UIManager.instance.shouldActivateUI = true;

		// Example: to = 1 picks Coins. to = 6 is past the three entries, so while the tutorial
		// runs it takes the last one (coins, shields and XP), and after the tutorial ends it gets
		// the full HUD.
		if (td.to < m_StepsWithHud.Length)
		{
			UIManager.instance.SetHudState(m_StepsWithHud[td.to]);

			UIManager.instance.ActivateHud(m_StepsWithHud[td.to] != HudScreen.HudObject.None);
		}
		else if(hasOnboarding)
		{			
			UIManager.instance.SetHudState(m_StepsWithHud[m_StepsWithHud.Length - 1]);

			UIManager.instance.ActivateHud(m_StepsWithHud[m_StepsWithHud.Length - 1] != HudScreen.HudObject.None);
		}
		else
		{
			UIManager.instance.SetHudState(HudScreen.HudObject.Full);

			UIManager.instance.ActivateHud(true);
		}

		if (td.to < m_StepsWithNavigation.Length)
		{
			UIManager.instance.SetNavigation(m_StepsWithNavigation[td.to]);
		}
		else if(hasOnboarding)
		{
			UIManager.instance.SetNavigation(m_StepsWithNavigation[m_StepsWithNavigation.Length - 1]);
		}
		else
		{
			UIManager.instance.SetNavigation(true);
		}		

		UIManager.instance.ActivateMainMenu(false);

		// The flag is raised for the UI calls above and stays lowered while the tutorial is still
		// running.
		UIManager.instance.shouldActivateUI = !hasOnboarding;
	}
	
	private void Step0(bool active)
	{
		if (active)
		{
			Whitelist.instance.Clear();
			
			Whitelist.instance.Add(GameReferences.instance.spinnerButton);
			
			Whitelist.instance.use = true;
			
			UIManager.instance.SetHudState(HudScreen.HudObject.Coins);

			// The logo appears after 2.5 s and the spinner tap hint after a 12 s wait, while the
			// camera plays its intro animation.
			Invoke("ShowLogo", 2.5f);

			StartTap(GameReferences.instance.spinnerButtonFingerAnchor, Vector3.zero, 12.0f, 4.5f, 5.0f);

			StartCoroutine(CameraController.instance.Animate((int) CameraController.Animation.Intro));
		}
		else
		{
			Whitelist.instance.use = false;

			// Cancelling keeps a still-pending logo from showing after the step is left.
			CancelInvoke("ShowLogo");

			ShowLogo(false);

			StopTap();

			TownManager.instance.WorldManager.DeleteSecondWorldTiles();

			TownManager.instance.WorldManager.UpdateFirstAndLastPos();
		}
	}

	public void ShowLogo()
	{
		ShowLogo(true);
	}
	
	private void Step1(bool active)
	{
		if (active)
		{
			Whitelist.instance.Clear();
			
			Whitelist.instance.Add(GameReferences.instance.spinnerButton);
			
			Whitelist.instance.Add(GameReferences.instance.wheel);
			
			Whitelist.instance.use = true;
			
			UIManager.instance.SetHudState(HudScreen.HudObject.Coins);

			StartTap(GameReferences.instance.spinnerButtonFingerAnchor, Vector3.zero, 4.0f, 3.5f, 6.0f);
		}
		else
		{	
			StopTap();
		}
	}
		
	private void Step2(bool active)
	{
		if (active)
		{
			Whitelist.instance.Clear();
			
			Whitelist.instance.Add(GameReferences.instance.spinnerButton);
			
			Whitelist.instance.Add(GameReferences.instance.wheel);
			
			Whitelist.instance.use = true;
			
			UIManager.instance.SetHudState(HudScreen.HudObject.Coins);

			UIManager.instance.SetActiveWheelUI(true);

			StartTap(GameReferences.instance.spinnerButtonFingerAnchor, Vector3.zero, 4.0f, 3.5f, 6.0f);
		}
		else
		{
			Whitelist.instance.use = false;
			
			StopTap();
		}
	}
	
	private bool m_DoingGoToShop = false;
	
	/// <summary>
	/// Steps 3, 4 and 5 all run this. m_DoingGoToShop keeps one StepGoToShop coroutine running
	/// across those steps instead of starting a new one at each.
	/// </summary>
	private void Step3(bool active)
	{			
		if (active)
		{
			UIManager.instance.SetHudState(HudScreen.HudObject.Coins);

			if (m_DoingGoToShop == false)
			{
				StartCoroutine(StepGoToShop());
			}
		}
		else
		{
			
		}
	}
	
	private void Step4(bool active)
	{
		Step3(active);	
	}
	
	private void Step5(bool active)
	{
		Step3(active);
	}

	private void Step6(bool active)
	{
		if (active)
		{
			Whitelist.instance.use = true;

			StartCoroutine(SetNameStep());
		}
		else
		{
			Whitelist.instance.use = false;

			Whitelist.instance.Clear();

			// Pairs with the subscription in SetNameStep, so name changes after this step no
			// longer reach OnSubmitName.
			m_NameScreen.onNameChanged -= OnSubmitName;

			m_NameScreen.Close();
        }
    }	

    private void Step8(bool active)
    {
    	if (active)
    	{
			// Logs the spin-pressed event once the wheel starts spinning and hides the HUD once it
			// stops.
			StartCoroutine(WaitForSpinAndSendEvent("OB_SpinPressed"));

			StartCoroutine(WaitForHideHud());
		}
		else
		{
			UIManager.instance.shouldActivateUI = true;

			UIManager.instance.ActivateHud(true);

			UIManager.instance.shouldActivateUI = false;
		}
    }

	private void Step22(bool active)
	{
		if (active)
		{
			StartCoroutine(WaitForHideHud());
		}
		else
		{
			UIManager.instance.shouldActivateUI = true;

			UIManager.instance.ActivateHud(true);

			UIManager.instance.shouldActivateUI = false;
		}
	}

	/// <summary>
	/// Unlike steps 8 and 22, the flag is raised around both branches. WaitForHideHud runs up to
	/// its first yield inside this window.
	/// </summary>
	private void Step27(bool active)
	{
		UIManager.instance.shouldActivateUI = true;

		if (active)
		{
			StartCoroutine(WaitForHideHud());
		}
		else
		{
			UIManager.instance.ActivateHud(true);
		}

		UIManager.instance.shouldActivateUI = false;
	}

	/// <summary>
	/// Restores the full HUD and main menu, lifts input restrictions, and switches music and sound
	/// effects on in PlayerPrefs.
	/// </summary>
	private void OnboardingFinished()
	{
		UIManager.instance.shouldActivateUI = true;

		UIManager.instance.SetHudState(HudScreen.HudObject.Full);

		UIManager.instance.ActivateMainMenu(true);

		Whitelist.instance.Clear();

		Whitelist.instance.use = false;

		PlayerPrefs.SetInt("Music", 1);

		PlayerPrefs.SetInt("SFX", 1);
	}

	private void ShowConnectToFacebookPopUp()
	{
		UIManager.instance.ShowLinkToFacebookPopUp();
	}

	public void ShowLogo(bool active)
	{
		m_Logo.SetBool("Show", active);
	}
	
	private void OnSubmitName(bool success)
	{		
		// A failed submission, or one made away from the town screen, leaves the tutorial waiting.
		if (!success)
		{
			return;
		}	
		
		if (UIManager.instance.CurrentScreen != UIManager.Screen.Town) 
		{
			return;
		}
		
		Whitelist.instance.Clear();
		// Only swiping stays allowed while the swipe-to-wheel hint runs.
		Whitelist.instance.Add(Swiper.instance.transform);

		if (success)
		{
			UIManager.instance.TownInfoOpen(GameManager.instance.localUser);
		}
		
		StartCoroutine(SwipeFromIslandToWheel());
	}

	private void OnPickAfterFirstBuy(int islandLevel, int category, int level)
	{	  	
    }
    
    private IEnumerator WaitForSpinAndSendEvent(string e)
	{
		// Ends without logging when the wheel references are missing.
		if (GameReferences.instance == null || GameReferences.instance.wheelManager == null) yield break;

		while (!GameReferences.instance.wheelManager.spinning)
		{
			yield return null;
		}	

		AnalyticsHelper.instance.LogOnboarding(UIManager.instance.CurrentScreen, e);
	} 
	
	private IEnumerator WaitForHideHud()
	{
		UIManager.instance.shouldActivateUI = true;

		// With no wheel manager the wait ends at once and the HUD hides immediately.
		while (GameReferences.instance.wheelManager != null && GameReferences.instance.wheelManager.spinning)
		{
			yield return null;
		}	

		UIManager.instance.ActivateHud(false);

		UIManager.instance.shouldActivateUI = false;
	}

	private IEnumerator SetNameStep()
	{
		Whitelist.instance.use = true;
		
		Whitelist.instance.Clear();
		
		m_NameScreen.onNameChanged += OnSubmitName;
		
		// && binds before ||. With no pending pickups and no upgrades, or when off the town
		// screen, there is nothing to wait for; otherwise the first CatPickup.OnPick ends the
		// wait.
		bool picked = CatPickup.pickups.Count == 0 && TownItem.upgrading.Count == 0 || UIManager.instance.CurrentScreen != UIManager.Screen.Town;
		
		// The lambda captures the local flag, so the event can end the loop below.
		System.Action<int, int, int> onPick = (il, c, l) => {
			picked = true;
		};
		
		CatPickup.OnPick += onPick;
		
		while (!picked)
		{
			yield return null;
		}
		
		// Unsubscribed before the name screen opens, so this step's handler does not outlive the
		// wait.
		CatPickup.OnPick -= onPick;
		
		AnalyticsHelper.instance.LogOnboarding(UIManager.instance.CurrentScreen, "OB_NamePopupDisplayed");
		
		Whitelist.instance.Add(m_NameScreen.transform);
		
		m_NameScreen.gameObject.SetActive(true);
		
		m_NameScreen.Open();
    }

	private IEnumerator SwipeFromIslandToWheel()
	{		
		yield return new WaitForSeconds(1.5f);
		
		if (UIManager.instance.CurrentScreen != UIManager.Screen.Town) yield break;
		
		// Mobile shows a backwards drag animation; other platforms show the flipped tap hint 30
		// units above the wheel button.
		if (Application.isMobilePlatform)
		{
			StartDrag(true);
		}
		else
		{
			StartTap(UIManager.instance.navigationPanel.wheelButton.transform, Vector3.up * 30.0f, 0.5f, 2.5f, 3.0f, true);
		}
		
		// Waits until the player leaves town, then logs the event and removes the hint.
		while (UIManager.instance.CurrentScreen == UIManager.Screen.Town)
		{
			yield return null;
		}
		
		AnalyticsHelper.instance.LogOnboarding(UIManager.instance.CurrentScreen, "OB_GoToWheel");
		
		if (Application.isMobilePlatform)
		{
			StopDrag();
		}
		else
		{
			StopTap();
		}
	}
	
	private IEnumerator StepGoToShop()
	{
		m_DoingGoToShop = true;
		
		Whitelist.instance.use = true;
		
		Whitelist.instance.Clear();
		
		// The camera travels to the wheel from menu, town or collection. Starting on any other
		// screen, such as the wheel itself, skips the camera move.
		switch (UIManager.instance.CurrentScreen)
		{
			case UIManager.Screen.Menu:
				UIManager.instance.AnimateMainMenu(false);
				CameraController.instance.TravellingFromTownToWheel();
				break;
			case UIManager.Screen.Town:
				 CameraController.instance.TravellingFromTownToWheel();
				break;
            case UIManager.Screen.Collection:
                UIManager.instance.CloseInventory();

				CameraController.instance.TravellingFromTownToWheel();
                break;
		}
		
		UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;

		// Lets one frame pass before checking the spin state, then waits out any running spin
		// before enabling navigation.
		yield return null;
		
		while (EventManager.instance.spinning)
		{
			yield return null;
		}

		UIManager.instance.shouldActivateUI = true;
		UIManager.instance.SetNavigation(true);
		UIManager.instance.shouldActivateUI = false;
		
		// Swiping, spinning and the my-town button are allowed, so the player can spin and then
		// head to town.
		Whitelist.instance.Add(Swiper.instance.transform);
		
		Whitelist.instance.Add(GameReferences.instance.spinnerButton);
		
		Whitelist.instance.Add(GameReferences.instance.wheel);
				
				Whitelist.instance.Add(UIManager.instance.navigationPanel.myTownButton.transform);
				
				if (Application.isMobilePlatform)
                    {
					StartDrag(false);
				}
				else
				{
			StartTap(UIManager.instance.navigationPanel.myTownButton.transform, Vector3.zero, 0.5f, 2.5f, 3.0f, true);
		}
		
		bool disableSpins = false;
		
		while (UIManager.instance.CurrentScreen != UIManager.Screen.Town)
		{			
			// Once energy reaches zero, spinning is removed from the whitelist a single time and
			// the spin button is hidden. That leaves swiping and the town button as the allowed
			// actions.
			if (!disableSpins && GameManager.instance.localUser.energy <= 0)
			{	
				disableSpins = true;
				
				Whitelist.instance.Remove(GameReferences.instance.spinnerButton);
				
				Whitelist.instance.Remove(GameReferences.instance.wheel);

				if (CameraController.instance.buttonIn != null)
					{
					CameraController.instance.buttonState = CameraController.ButtonState.Hidden;
					CameraController.instance.buttonIn.Play();
				}
			}
			
			yield return null;
		}
		
		AnalyticsHelper.instance.LogOnboarding(UIManager.instance.CurrentScreen, "OB_GoToTown");
		
		if (Application.isMobilePlatform)
		{
		StopDrag();
		}
		else
		{
			StopTap();
		}
		
		Whitelist.instance.Clear ();
		Whitelist.instance.Add (UIManager.instance.inventoryPanel.tab);

		// Waits 1 s, places the sky-ray effect at a fixed world position, then after another
		// second shows the town intro and the tap hint on the inventory.
		yield return new WaitForSeconds (1.0f);
		Instantiate (skyraysPrefab, new Vector3(3.5f, -7.0f, 2.0f), skyraysPrefab.transform.rotation);
		yield return new WaitForSeconds (1.0f);
		m_TownIntro.gameObject.SetActive (true);
		StartTap (m_InventoryAnchor, Vector3.zero, 0.5f, 2.5f, 3.0f);
		
		while (UIManager.instance.CurrentScreen != UIManager.Screen.Collection) 
		{
			yield return null;
		}
		
		AnalyticsHelper.instance.LogOnboarding(UIManager.instance.CurrentScreen, "OB_CollectionButtonPressed");
		
		m_TownIntro.gameObject.SetActive(false);
		StopTap ();
		bool bought = false;
		// Failed purchases are ignored; only a successful buy ends the wait below.
		System.Action<bool> onBuyComplete = (success) => {
			if (success)
			bought = true;
		};
		UIManager.instance.inventoryPanel.OnBuyComplete += onBuyComplete;
		// Inventory item (2, 0) is the one the player is guided to buy, and it alone stays
		// whitelisted.
		UIManager.instance.inventoryPanel.WhitelistItem(2, 0);

		Transform item = UIManager.instance.inventoryPanel.GetInventoryItem(2, 0).transform;

		Whitelist.instance.Clear();
		Whitelist.instance.Add(item);
		StartTap(item , Vector3.right * 10 + Vector3.down * 5, 1.0f, 2.0f, 3.0f);

		while (!bought)
		{
			yield return null;
		}

		AnalyticsHelper.instance.LogOnboarding(UIManager.instance.CurrentScreen, "OB_ObjectPressed");

		StopTap();
		UIManager.instance.inventoryPanel.OnBuyComplete -= onBuyComplete;
		// Clearing the flag lets a later step 3, 4 or 5 start this coroutine again.
		m_DoingGoToShop = false;
	}
    
	public void LogOutOnboarding()
	{
		// The next ExecuteCurrentStep then treats the user's step as new and runs it again as a
		// move from -1.
		m_LastExecutedStep = -1;
	}
		
	public void StartTap(Transform target, Vector2 screenOffset, float delay1, float delay2, float delay3, bool flip = false)
	{
		// Stopping first keeps a single tap-hint loop running.
		StopTap();
		
		m_TapRoutine = TapHelper(target, screenOffset, delay1, delay2, delay3, flip);
		
		StartCoroutine(m_TapRoutine);
	}
	
	public void StopTap()
	{
		if (m_TapRoutine != null)
		{
			StopCoroutine(m_TapRoutine);
		}
		
		// Both tap objects are hidden, since either may have been in use.
		m_TapFlip.gameObject.SetActive(false);
		
		m_Tap.gameObject.SetActive(false);
	}
	
	public void StartDrag(bool backwards = false)
	{
		StopDrag();
		
		m_Drag.gameObject.SetActive(true);
		
		m_DragAnimator.SetBool("Backwards", backwards);
	}
	
	public void StopDrag()
	{
		m_DragAnimator.StopPlayback();
		
		m_Drag.gameObject.SetActive(false);
	}
	
	private IEnumerator m_TapRoutine;

	/// <summary>
	/// Waits delay1, then loops until stopped: points the hint at the target, waits a frame before
	/// showing it, keeps it visible delay2 seconds and hidden delay3. Step0's 12, 4.5 and 5 show it
	/// first after about 12 s, then roughly every 9.5 s.
	/// </summary>
	private IEnumerator TapHelper(Transform t, Vector2 o, float delay1, float delay2, float delay3, bool flip = false)
	{
		Follow tap = flip ? m_TapFlip : m_Tap;
				
		yield return new WaitForSeconds(delay1);
		
		while (true)
		{	
			tap.target = t;
			
			tap.screenOffset = o;
			
			yield return null;
			
			tap.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(delay2);
			
			tap.gameObject.SetActive(false);
			
			yield return new WaitForSeconds(delay3);
		}			
	}
	
	/// <summary>
	/// Carries a step change from ExecuteCurrentStep to Step, which reads only to.
	/// </summary>
	private struct TransitionData
	{
		public int from;

		public int to;

		public TransitionData(int f, int t) { from = f; to = t; }
	}
}
