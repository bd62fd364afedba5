/*
 * Physics version of the wheel: each spin start applies one burst of relative torque to the
 * wheel's rigidbody, and each result puts the rigidbody to sleep two seconds later. It listens
 * only to SpinnerController events and is marked obsolete.
 */
using System;
using System.Collections;
using UnityEngine;
using Core;

namespace Spinner
{
    [Obsolete("Not used anymore, spinner physics test. Use SpinnerAnimRotationController instead")]
	public class SpinnerWheelController : BaseBehaviour
	{	
		[SerializeField] Rigidbody m_WheelRigidbody;
				
		protected override void OnEnable()
		{
			base.OnEnable();
			SpinnerController.OnSpinBeginned += SpinnerController_OnSpinBeginned;
			SpinnerController.OnSpinResultReceived += SpinnerController_OnSpinResultReceived;
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			SpinnerController.OnSpinBeginned -= SpinnerController_OnSpinBeginned;
			SpinnerController.OnSpinResultReceived -= SpinnerController_OnSpinResultReceived;
		}

		void SpinnerController_OnSpinBeginned(bool success)
		{
			StartCoroutine(ApplyForce());
		}

		void SpinnerController_OnSpinResultReceived(int obj)
		{
			StartCoroutine(StopSpinning());
		}

		IEnumerator ApplyForce()
		{
			// Torque of 50 along the negated right vector, applied once per spin start.
			m_WheelRigidbody.AddRelativeTorque(-m_WheelRigidbody.transform.right * 50); 
			yield return new WaitForEndOfFrame();
		}
		
		IEnumerator StopSpinning()
		{
			yield return new WaitForSeconds(2f);
			m_WheelRigidbody.Sleep();
		}
	}
}
