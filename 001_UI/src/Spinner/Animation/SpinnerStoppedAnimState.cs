/*
 * Animator behaviour for the spinner's stopped state: entry clears the endless-spin flag and four
 * result flags, and exit raises a static event that SpinnerController uses to report the finished
 * spin.
 */
using System;
using Core;
using UnityEngine;

namespace Spinner.Animation
{
    public class SpinnerStoppedAnimState : StateMachineBehaviour
    {
        public static event Action OnSpinAnimationStateExited;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetBool("EndlessSpin", false);
            animator.SetBool("Result1", false);
            animator.SetBool("Result2", false);
            animator.SetBool("Result3", false);
            animator.SetBool("Result4", false);
        }
        
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (OnSpinAnimationStateExited != null)
            {
                OnSpinAnimationStateExited();
            }
        }
    }
}
