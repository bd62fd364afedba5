/*
 * Spins the wheel by lerping its local rotation in coroutines, not by physics. A spin start
 * launches one long-running lerper. When a result arrives, StopSpinning waits two seconds, stops
 * that lerper, snaps the wheel to the result shifted by half the slot count, and lerps a further
 * half turn before clearing m_ShouldSpin. OnGUI adds debug buttons that step, jump, simulate or
 * stop spins.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Spinner.Animation
{
	public class SpinnerLerpRotationController : SpinnerRotationController
	{
		/// <summary>
		/// Kept so StopSpinning can stop the same lerper that StartSpinning began.
		/// </summary>
		Utils.RotationLerper m_SpinnerCourutine;

		float s_RotationIncrement = -18f;
		
		protected override void Start()
		{
			base.Start();

			Rigidbody rigidbody = m_WheelTransform.GetComponent<Rigidbody>();
			if (rigidbody != null)
			{
				// Made kinematic so physics does not fight the rotations written to the transform.
				rigidbody.isKinematic = true;
			}

			// One slot's step, negative to match the helper's falling angles: 20 slots give -18
			// degrees and 16 give -22.5.
			s_RotationIncrement = 360f/m_NumberOfResults*-1;
		}

		#region RESULT_ANIMATION_COURUTINES
		
		IEnumerator DoABarrelRoll()
		{
			// Half a turn about the spin axis, negated on an inverted axis, applied after the
			// current rotation.
			Quaternion endRot = m_WheelTransform.localRotation * Quaternion.Euler(m_RotationAxis * (m_AxisInverted? -180f : 180f));
			yield return StartCoroutine(new Utils.RotationLerper(m_WheelTransform, m_WheelTransform.localRotation, endRot));
		}

		IEnumerator ChangeRotationToResult(SpinnerResult.ResultType result)
		{
			float resultAngle = m_spinnerHelper.WheelAngleFromResult(result);
			
			float angle = 0f;
			Vector3 axis = Vector3.zero;
			
			m_WheelTransform.localRotation.ToAngleAxis(out angle, out axis); //360-angle => m_Wheel.localRotation greater angle
			
			// ToAngleAxis can describe one rotation with either axis sign, so a negative checked
			// component is read as 360 minus the angle and angles are measured one way.
			if (m_AxisInverted)
			{
				if (axis.z < 0)
				{
					angle = 360f-angle;
				}
			}
			else
			{
				if (axis.x < 0)
				{
					angle = 360f-angle;
				}
			}

			// For example, index 3 on the 20-slot helper targets 360 - 54 = 306, so a wheel at 324
			// degrees turns by -18.
			angle = resultAngle - angle;

			Quaternion endRot = m_WheelTransform.localRotation * Quaternion.Euler(m_RotationAxis * (m_AxisInverted? -angle : angle));
			yield return StartCoroutine(new Utils.RotationLerper(m_WheelTransform, m_WheelTransform.localRotation, endRot));
		}
		#endregion RESULT_ANIMATION_COURUTINES

		protected override void StartSpinning()
		{
			m_SpinnerCourutine = new Utils.RotationLerper(m_WheelTransform, m_WheelTransform.localRotation, m_AxisInverted);
			StartCoroutine(m_SpinnerCourutine);
		}

		protected override IEnumerator StopSpinning(SpinnerResult.ResultType result)
		{
			// Shifts by half the slot count in the helper's order, wrapping by that order's
			// length, before the half-turn roll below.
			result = m_spinnerHelper.Add(result, m_NumberOfResults/2);//Wheel is stooped when bank is selected.

			//SpinningTooFast
			yield return new WaitForSeconds(2);

			// Stopped before the snap so the lerper no longer writes the rotation.
			StopCoroutine(m_SpinnerCourutine);

			m_spinnerHelper.InmediatlyRotateToresult(m_WheelTransform, result, m_RotationAxis, m_AxisInverted);

			yield return StartCoroutine(DoABarrelRoll());
			
			yield return null;
			m_ShouldSpin = false;
		}

		#region RESULT_ANIMATION_METHODS

		void OnGUI()
		{
			float width = Screen.width/2;
			float height = Screen.height-120;
			
			GUILayout.BeginArea(new Rect(0, height, width, 120));
			
			GUILayout.BeginHorizontal(GUILayout.Width(width));
			if(!m_ShouldSpin && GUILayout.Button("Move One", GUILayout.Width(width/2)))
			{
				TestMoveOneSlot();
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal(GUILayout.Width(width));
			if(!m_ShouldSpin && GUILayout.Button("Move Random", GUILayout.Width(width/2)))
			{
				TestMoveToRandom();
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal(GUILayout.Width(width));
			// While a spin runs only STOPSpin is shown, and it always stops on Attack.
			if(!m_ShouldSpin)
			{
				if (GUILayout.Button("SimulateSpin", GUILayout.Width(width/2)))
				{
					m_ShouldSpin = true;
					StartCoroutine(TestSpin());
				}
			}
			else
			{
				if (GUILayout.Button("STOPSpin", GUILayout.Width(width/2)))
				{
					StartCoroutine(StopSpinning(SpinnerResult.ResultType.Attack));
				}
			}
			GUILayout.EndHorizontal();

			GUILayout.EndArea();
		}
		
		void RotateAngles(float angles)
		{
			m_WheelTransform.Rotate(m_RotationAxis, angles);
		}

		void RototaToAngles2(float resultAngle)
		{
			float angle = 0f;
			Vector3 axis = Vector3.zero;
			m_WheelTransform.localRotation.ToAngleAxis(out angle, out axis); //360-angle => m_Wheel.localRotation greater angle
			if (axis.x < 0)
			{
				angle = 360f-angle;
			}
			
			angle = resultAngle - angle;
			m_WheelTransform.Rotate(m_RotationAxis, angle);
		}
		
		IEnumerator TestSpin()
		{
			OnSpinBeginned(true);
			yield return new WaitForEndOfFrame();
			// Random.Range with ints excludes the upper bound, so this picks 1 to ResultTypeLength
			// - 1 and never Money_1000 (0).
			int randomResult = UnityEngine.Random.Range(1, SpinnerResult.ResultTypeLength);
			
			Debug.Log("Test Spin =>"+((SpinnerResult.ResultType)randomResult));
			OnSpinResultReceived(randomResult);
		}

		void TestMoveOneSlot()
		{
			// Rotates one slot, then reads back the result the helper sees at the new angle.
			RotateAngles(s_RotationIncrement);
			
			SpinnerResult.ResultType result = m_spinnerHelper.ResultFromWheelAngle(m_WheelTransform);
			Debug.Log("Result =>"+result);
		}

		void TestMoveToRandom()
		{
			
			int randomResult = UnityEngine.Random.Range(1, SpinnerResult.ResultTypeLength);
			Debug.Log("Move to Result =>"+((SpinnerResult.ResultType)randomResult));
			m_spinnerHelper.InmediatlyRotateToresult(m_WheelTransform, (SpinnerResult.ResultType)randomResult, m_RotationAxis, m_AxisInverted);
		}

		void TestAnimation()
		{
			SpinnerResult.ResultType currentResult = m_spinnerHelper.ResultFromWheelAngle(m_WheelTransform);
			Debug.Log("CurrentResult="+currentResult);
			currentResult = m_spinnerHelper.Add(currentResult, m_NumberOfResults/2);
			Debug.Log("New Result="+currentResult);
			
			m_spinnerHelper.InmediatlyRotateToresult(m_WheelTransform, currentResult, m_RotationAxis, m_AxisInverted);
		}
		#endregion RESULT_ANIMATION_METHODS
	}
}
