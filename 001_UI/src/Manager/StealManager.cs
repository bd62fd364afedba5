/*
 * Runs the steal sequence as coroutines on this singleton. BeginSteal raises GameManager's steal
 * flag, builds the target towns, animates the camera and shows the steal HUD. EndSteal hides the
 * HUD, animates the camera back and returns the screen to the wheel. Each step yields on the
 * previous coroutine, so the steps run strictly in order.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Core;
using Messages;
using UI;
using Town;

namespace Manager
{
    public class StealManager : Singleton<StealManager>
    {
        public Coroutine BeginSteal(List<Messages.User> targets, bool comeFromLogin = false)
        {
            GameManager.instance.goingToSteal = true;
           return StartCoroutine(DoBeginSteal(targets,comeFromLogin));
        }

        IEnumerator DoBeginSteal(List<Messages.User> targets, bool comeFromLogin = false)
        {
            // Shuffle is called before StealPanel.places is read, so the towns are created against
            // whatever order Shuffle leaves.
            StealPanel.Shuffle();
            yield return StartCoroutine(TownManager.instance.CreateStealTowns(targets, StealPanel.places));
            yield return StartCoroutine(CameraController.instance.Animate(4));
            UIManager.instance.ShowStealHud(targets);
        }

        public Coroutine EndSteal(int selection, List<Messages.User> targets)
        {
            return StartCoroutine(DoEndSteal(selection, targets));
        }

        IEnumerator DoEndSteal(int selection, List<Messages.User> targets)
        {
            // This short pause comes before the HUD is hidden, and the screen only becomes Wheel
            // after camera animation 5 has finished.
            yield return new WaitForSeconds(0.3f);
      
            UIManager.instance.HideStealHud(true);
            yield return StartCoroutine(CameraController.instance.Animate(5));
          
            UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
        }

    }
}
