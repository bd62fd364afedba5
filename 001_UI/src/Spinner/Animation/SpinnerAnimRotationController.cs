/*
 * Spins the wheel through an Animator. Starting sets an endless-spin flag. Stopping snaps the
 * wheel to the result's rotation, then sets one of four result flags in turn.
 */
using System.Collections;
using UnityEngine;

namespace Spinner.Animation
{
    public class SpinnerAnimRotationController : SpinnerRotationController
    {
        [SerializeField]
        private Animator m_WheelAnimator;
        private int animCount = 1;

        protected override void StartSpinning()
        {
            m_WheelAnimator.SetBool("EndlessSpin", true);
        }

        protected override IEnumerator StopSpinning(SpinnerResult.ResultType resultType)
        {
            // Passes half of m_NumberOfResults to the helper (8 results give 4) before rotating to
            // the result.
            resultType = m_spinnerHelper.Add(resultType, m_NumberOfResults >> 1);

            m_spinnerHelper.InmediatlyRotateToresult(m_WheelTransform, resultType, Vector3.forward, true);
            m_WheelAnimator.SetBool(RandomAnimation(), true);

            m_ShouldSpin = false;

            yield return null;
        }

        private string RandomAnimation ()
        {
            // Cycles 1, 2, 3, 4, then back to 1, in order rather than at random.
            int thisAnimStep = animCount;
            animCount++;
            if (animCount > 4) {
                animCount = 1;
            }
            return string.Format ("Result{0}", thisAnimStep);
        }
    }
}
