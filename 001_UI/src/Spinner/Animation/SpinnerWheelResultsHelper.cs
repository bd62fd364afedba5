using UnityEngine;

namespace Spinner.Animation
{ 
	/// <summary>
	/// Helper that provides information about the section where the rotation ended and also provides the angles from which to create the results.
	/// </summary>
	public abstract class SpinnerWheelResultsHelper
	{
		protected SpinnerResult.ResultType[] m_WheelResultOrder;

		protected float m_AngleBetweenResults = -18f;

		protected SpinnerWheelResultsHelper() {}

		SpinnerResult.ResultType ResultFromWheelAngle(float angle)
		{
			// Whole degrees over the section step, truncated; for example 306 degrees gives
			// (306 - 360) / -18 = 3. Angles above 360 would give a negative index.
			int index = (int)(((int)angle-360)/m_AngleBetweenResults);

			if (index >= m_WheelResultOrder.Length)
			{
				index = index%m_WheelResultOrder.Length;
			}
			
			Debug.Log("Index="+index + " for angle="+angle);

			return m_WheelResultOrder[index];
		}
		
		public SpinnerResult.ResultType ResultFromWheelAngle(Transform wheelTransform)
		{
			float angle = 0f;
			Vector3 axis = Vector3.zero;
			wheelTransform.localRotation.ToAngleAxis(out angle, out axis); //360-angle => m_Wheel.localRotation greater angle

			// ToAngleAxis always returns a positive angle, so a flipped axis is mirrored to keep
			// one direction of rotation.
			if (axis.x < 0)
			{
				angle = 360f-angle;
			}

			return ResultFromWheelAngle(angle);
		}

		public float WheelAngleFromResult(SpinnerResult.ResultType result)
		{
			int index = 0;
			for(;index<m_WheelResultOrder.Length;index++)
			{
				if (m_WheelResultOrder[index] == result)
				{
					break;
				}
			}

			// A result not in the order gets index equal to the length, one section past the last.
			return 360f+index*m_AngleBetweenResults;
		}
		
		
		public void InmediatlyRotateToresult(Transform wheelTransform, SpinnerResult.ResultType result, Vector3 rotationAxis, bool invertedAxis = false)
		{
			float resultAngle = WheelAngleFromResult(result);
			
			float angle = 0f;
			Vector3 axis = Vector3.zero;
			wheelTransform.localRotation.ToAngleAxis(out angle, out axis); //360-angle => m_Wheel.localRotation greater angle

			if (invertedAxis)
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

			// Rotates by the difference, so the end position does not depend on how many turns the
			// wheel has already made.
			angle = resultAngle - angle;
			wheelTransform.Rotate(rotationAxis, angle);
		}


		public SpinnerResult.ResultType Add(SpinnerResult.ResultType result, int amount)
		{
			int index = 0;
			for(;index<m_WheelResultOrder.Length;index++)
			{
				if (m_WheelResultOrder[index] == result)
				{
					break;
				}
			}

			// amount is assumed non-negative; only overflow past the end wraps around.
			int newIndex = index + amount;
			if (newIndex >= m_WheelResultOrder.Length)
			{
				newIndex = newIndex%m_WheelResultOrder.Length;
			}

			return m_WheelResultOrder[newIndex];
		}
	}
}
