/*
 * Plays camera fly-through animations picked by index from the travellings array. When one ends,
 * it switches the camera state and UI to match where that path leads. LaunchSpecificCamPath
 * records the index and restarts that animator. OnEnable subscribes OnAnimationFinished to every
 * non-null animator's finish event, and the handler acts on the last launched index, not on which
 * animator fired. The static running flag is raised on launch and cleared in the handler, and then
 * the static OnAnimationPathFinished event is raised.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CamPathController : MonoBehaviour
{
    public delegate void CamPathAnimationEndedHandler();
    public static event CamPathAnimationEndedHandler OnAnimationPathFinished;

    public static bool running = false;

    /// <summary>
    /// Paths are addressed by position, and OnAnimationFinished gives meaning to indexes 0 to 6 and
    /// 8. Reordering this array in the inspector changes which state and UI each path ends in.
    /// </summary>
    public CameraPathAnimator[] travellings;
    public CameraPathAnimator fadeInWheel;
    public CameraPathAnimator fadeOutWheel;
    private CameraPathAnimator currentCampath;
    private int nPaths;

    /// <summary>
    /// Stays 0 until the first launch, so a finish event before any launch is handled as path 0.
    /// </summary>
    private int currentPathIndex;
	// First available travelling
	private int firstPath = 1;

    void Awake()
    {
        if (travellings != null)
        {
            nPaths = travellings.Length;

            for (int i = 0; i < nPaths; i++)
            {
                if (travellings[i] != null)
                {
                    // Keeps each path from starting by itself, so it waits to be started through
                    // LaunchSpecificCamPath.
                    travellings[i].playOnStart = false;
					if (firstPath == -1){
						firstPath = i;
                    }
                }
            }
            currentCampath = travellings[0];
        }
        else
        {
            currentCampath = null;
            nPaths = 0;
        }
    }

    public void LaunchSpecificCamPath(int pathToActivate)
    {
        // An index at or past the path count is ignored, and neither running nor the current path
        // changes.
        if( pathToActivate >= nPaths)
           return;
        
        running = true;
        currentCampath = travellings[pathToActivate];
        currentPathIndex = pathToActivate;
        ActivateCamPath();        
    }

    public void ActivateCamPath()
    {
        if (currentCampath != null)
        {     
            // Seeking to 0 before Play makes a relaunch start from the beginning instead of
            // resuming where the last run stopped.
            currentCampath.Seek(0.0f);
            currentCampath.Play();
        }
    }
    void OnEnable()
    {
        for (int i = 0; i < travellings.Length; i++)
        {
            if (travellings[i] != null)
            {
                travellings[i].AnimationFinishedEvent += OnAnimationFinished;   
            }
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < travellings.Length; i++)
        {
            if (travellings[i] != null)
            {
                travellings[i].AnimationFinishedEvent -= OnAnimationFinished;   
            }
        }
    }

    /// <summary>
    /// For example, LaunchSpecificCamPath(1) leads here to case 1, which resets the wheel, sets the
    /// state to "Wheel" and shows the wheel UI. Index 7 and indexes above 8 go to the default
    /// branch.
    /// </summary>
    public void OnAnimationFinished()
    {
        switch(currentPathIndex)
        {
            case 0:
                CameraController.instance.currentState = "Island";
                UI.UIManager.instance.SetActiveMyTownUI(true);
                break;
            case 1:
                CameraController.instance.ResetWheelAfterSwipe();
                
                CameraController.instance.currentState = "Wheel";                                
                UI.UIManager.instance.SetActiveWheelUI(true);
                break;
            case 2:
                    // The coroutine runs only up to its first yield before this returns. So
                    // running is cleared and OnAnimationPathFinished fires below while the move is
                    // still in progress, and the same holds for cases 4 and 6.
                    StartCoroutine(OnToAttackTravellingCompleted());
                break;
            case 3:
                CameraController.instance.ResetWheelAfterSwipe();
                CameraController.instance.currentState = "Wheel";                                    
                UI.UIManager.instance.SetActiveWheelUI(true);
                UI.UIManager.instance.ActivateHudAndMainMenu(true);
                break;
            case 4:
                    StartCoroutine(OnToStealTravellingCompleted());
                break;
            case 5:
                CameraController.instance.AvatarChangingAnimation();
                CameraController.instance.ResetWheelAfterSwipe();
                CameraController.instance.currentState = "Wheel";                                                    
                UI.UIManager.instance.SetActiveWheelUI(true);
                UI.UIManager.instance.ActivateHudAndMainMenu(true);
                break;
            case 6:
                StartCoroutine(OnToVisitTravellingCompleted());
                break;
            case 8:
                CameraController.instance.currentState = "Island";      
                UI.UIManager.instance.SetActiveMyTownUI(true);
                UI.UIManager.instance.ActivateHudAndMainMenu(true);

                if (UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.Collection) {
                    UI.UIManager.instance.ShowInventory();
                    UI.UIManager.instance.OpenInventory();
                }
                break;
            default:
                DisableTravellingCam();
                break;
        }
        running = false;
        if(OnAnimationPathFinished != null) {
            OnAnimationPathFinished();
        }
    }
    private void DisableTravellingCam()
    {
   }
    public bool IsPlaying() {
        if (currentCampath != null) {
            return currentCampath.isPlaying;
        }
        
        return false;

    }
    /// <summary>
    /// Sets the "Attack" state at once and waits for the world to reach the attack position. Only
    /// then does it show the attack HUD for the current opponent and play the catapult enter
    /// animation.
    /// </summary>
    private IEnumerator OnToAttackTravellingCompleted(){
        CameraController.instance.currentState = "Attack";

        yield return StartCoroutine(Town.TownManager.instance.WorldManager.MoveToAttackPosition());
        UI.UIManager.instance.ShowAttackHud(Manager.AttackManager.instance.CurrentOpponent);
        CameraController.instance.CatapultEnterAnimation();
    }

    private IEnumerator OnToVisitTravellingCompleted() {

        yield return StartCoroutine(Town.TownManager.instance.WorldManager.MoveToAttackPosition());

        VisitManager.instance.Open();
    }

    private IEnumerator OnToStealTravellingCompleted() {
        CameraController.instance.currentState = "Steal";
        yield return StartCoroutine(Town.TownManager.instance.WorldManager.MoveToStealPosition());

        UI.UIManager.instance.ActivateStealHud();
    }
}
