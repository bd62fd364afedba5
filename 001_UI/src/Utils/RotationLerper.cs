/*
 * Turns a Transform's localRotation by hand, one step each time MoveNext is called, using
 * Time.deltaTime. The first constructor makes a single two-second ease-out slerp, and MoveNext
 * returns false once the elapsed time reaches the duration. The second makes an endless spin that
 * slerps toward a half turn about local X, or about negative Z when inverted. Once a cycle passes
 * its duration, the private Reset bases the next half turn on the current rotation. TValue maps
 * elapsed time over duration through the chosen easing curve.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Utils
{
	public class RotationLerper : IEnumerator<RotationLerper>
 	{
		private enum InterpolationType
		{
			Linear,
			EaseOut,
			EaseIn,
			Exponential,
			SmoothStep
		}

		private Transform m_TransformToRotate;
		private Quaternion m_StartRot = Quaternion.identity;
		private Quaternion m_EndRot = Quaternion.identity;
		/// <summary>
		/// Duration in seconds: the first constructor sets 2, and the endless constructor keeps
		/// this default of 1.
		/// </summary>
		private float m_LerpTime = 1.0f;
		private float m_CurrentLerpTime = 0.0f;

		private bool m_EndlessSpin;
		private bool m_invertedAxis;
		private InterpolationType m_IterpolationType;

		public RotationLerper (Transform theTransform, Quaternion startRot, Quaternion endRot)
		{
			m_CurrentLerpTime = 0.0f;
			m_TransformToRotate = theTransform;
			m_StartRot = startRot;
			m_EndRot = endRot;
			m_EndlessSpin = false;
			m_IterpolationType = InterpolationType.EaseOut;
			m_LerpTime = 2;
		}

		/// <summary>
		/// The interpolation stays Linear, the enum default, so each spin cycle is one linear
		/// second.
		/// </summary>
		public RotationLerper(Transform theTransform, Quaternion startRot, bool invertedAxis = false)
		{
			m_CurrentLerpTime = 0.0f;
			m_TransformToRotate = theTransform;
			m_StartRot = startRot;

			if (!invertedAxis)
			{
				m_EndRot = m_TransformToRotate.localRotation * Quaternion.Euler(180.0f, 0.0f, 0.0f);
			}
			else
			{
				m_EndRot = m_TransformToRotate.localRotation * Quaternion.Euler(0.0f, 0.0f, -180.0f);
			}

			m_EndlessSpin = true;
			m_invertedAxis = invertedAxis;
		}

        #region IENumerator
        bool IEnumerator.MoveNext()
		{
			if (!m_EndlessSpin)
			{
				// The last step can overshoot, for example 1.99 + 0.03 = 2.02 of 2 seconds;
				// Quaternion.Slerp clamps t, so the end rotation is held.
				if (m_CurrentLerpTime < m_LerpTime)
				{
					m_CurrentLerpTime += Time.deltaTime;
					
					float lerpRatioT = TValue;
					m_TransformToRotate.localRotation = Quaternion.Slerp(m_StartRot, m_EndRot, lerpRatioT);
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				// The check runs before advancing, so the step that ends a cycle lands on the end
				// rotation and the next call starts a new half turn.
				if (m_CurrentLerpTime > m_LerpTime)
				{
					// This calls the private Reset, which re-bases the rotations, not the
					// interface Reset, which only zeroes the time.
					Reset();
				}
				
				m_CurrentLerpTime += Time.deltaTime;
				
				float lerpRatioT = TValue;
				m_TransformToRotate.localRotation = Quaternion.Slerp(m_StartRot, m_EndRot, lerpRatioT);
				return true;
			}
		}
		
		/// <summary>
		/// Only the elapsed time is cleared, so start and end rotations are kept.
		/// </summary>
		void IEnumerator.Reset()
		{
			m_CurrentLerpTime = 0.0f;
		}
		
		object IEnumerator.Current
		{
			get
			{
				return this;
			}
		}
        void System.IDisposable.Dispose() {

        }

        RotationLerper IEnumerator<RotationLerper>.Current{
			get {
				return this;
		  	}
		}
		#endregion
		void Reset()
		{
			m_CurrentLerpTime = 0.0f;
			m_StartRot = m_TransformToRotate.localRotation;
			if (!m_invertedAxis)
			{
				m_EndRot = m_TransformToRotate.localRotation * Quaternion.Euler(180.0f, 0.0f, 0.0f);
			}
			else
			{
				m_EndRot = m_TransformToRotate.localRotation * Quaternion.Euler(0.0f, 0.0f, -180.0f);
			}
		}
		
		/// <summary>
		/// Example: 1 of 2 seconds gives a ratio of 0.5; EaseOut returns sin(π/4) ≈ 0.707, EaseIn ≈
		/// 0.293, Exponential 0.25, SmoothStep 0.5.
		/// </summary>
		float TValue
		{
			get
			{
				float lerpRatioT = m_CurrentLerpTime / m_LerpTime;
				if (m_IterpolationType == InterpolationType.EaseOut)
				{
					return Mathf.Sin(lerpRatioT * Mathf.PI * 0.5f);
				}
				else if (m_IterpolationType == InterpolationType.EaseIn)
				{
					return (1.0f - Mathf.Cos(lerpRatioT * Mathf.PI * 0.5f));
				}
				else if (m_IterpolationType == InterpolationType.Exponential)
				{
					return (lerpRatioT * lerpRatioT);
				}
				else if (m_IterpolationType == InterpolationType.SmoothStep)
				{
					return (lerpRatioT * lerpRatioT * (3.0f - 2.0f * lerpRatioT));
				}
				else
				{
					return lerpRatioT;
				}
			}
		}
	}
}
