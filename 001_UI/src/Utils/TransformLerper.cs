/*
 * Moves a transform from a start to an end position over a set time, one step per MoveNext, so it
 * can be driven as an enumerator. Each step adds Time.deltaTime to the elapsed time and eases the
 * ratio through TValue. It then writes the lerped position to anchoredPosition3D for a
 * RectTransform, or to localPosition otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
public class TransformLerper<T> : IEnumerator, IEnumerator<TransformLerper<T>> where T : Transform 
{
	enum InterpolationType
	{
		Linear,
		EaseOut,
		EaseIn,
		Exponential,
		SmoothStep
	}
	
	private T m_TransformToLerp;
	private Vector3 m_Start = Vector3.zero;
	private Vector3 m_End = Vector3.zero;
	private float m_CurrentLerpTime;
	private float m_LerpTime = 1.0f;
	private bool m_IsRectTransform = false;
	private InterpolationType m_IterpolationType;


	public TransformLerper(T theTransform, Vector3 start, Vector3 end, float time = 1.0f)
	{
		m_CurrentLerpTime = 0.0f;
		m_TransformToLerp = theTransform;
		m_Start = start;
		m_End = end;
		m_IterpolationType = InterpolationType.EaseOut;
		m_LerpTime = time;

		// The type is checked once here, so MoveNext does not have to test it on every step.
		if (m_TransformToLerp is RectTransform) {
			m_IsRectTransform = true;
		}
	}

	#region IEnumerator implementation

	bool IEnumerator.MoveNext ()
	{
		if (m_CurrentLerpTime < m_LerpTime) {
			
			m_CurrentLerpTime += Time.deltaTime;
			float perc = TValue;
			if(m_IsRectTransform){
				RectTransform temp = m_TransformToLerp as RectTransform;
				temp.anchoredPosition3D = Vector3.Lerp(m_Start, m_End, perc);
			}else{
				m_TransformToLerp.localPosition = Vector3.Lerp(m_Start, m_End, perc);
			}
		
			return true;
		}
		
		// Clamping makes the ratio exactly 1, so the last call places the transform at m_End
		// before returning false.
		m_CurrentLerpTime = m_LerpTime;
		
		float finalRatio = TValue;
		
		if(m_IsRectTransform){
			RectTransform temp = m_TransformToLerp as RectTransform;
			temp.anchoredPosition3D = Vector3.Lerp(m_Start, m_End, finalRatio);
		}else{
			m_TransformToLerp.localPosition = Vector3.Lerp(m_Start, m_End, finalRatio);
		}

		return false;
	}

	void IEnumerator.Reset ()
	{
		m_CurrentLerpTime = 0.0f;
	}

	object IEnumerator.Current {
		get {
			return null;
		}
	}

	void System.IDisposable.Dispose ()
	{
	}

	TransformLerper<T> IEnumerator<TransformLerper<T>>.Current {
		get {
			return null;
		}
	}

	#endregion

	/// <summary>
	/// Unlike IEnumerator.Reset, this also collapses start and end onto the current local position.
	/// </summary>
	private void Reset()
	{
		m_CurrentLerpTime = 0.0f;
		m_Start = m_TransformToLerp.localPosition;
		m_End = m_TransformToLerp.localPosition;
		
	}
	
	private float TValue
	{
		get
		{
			float ratio = m_CurrentLerpTime / m_LerpTime;
			if (m_IterpolationType == InterpolationType.EaseOut)
			{
				// Fast start, slow finish: at half the time, a ratio of 0.5 gives sin(π/4), about
				// 0.71 of the way.
				return Mathf.Sin(ratio * Mathf.PI * 0.5f);
			}
			else if (m_IterpolationType == InterpolationType.EaseIn)
			{
				return 1.0f - Mathf.Cos(ratio * Mathf.PI * 0.5f);
			}
			else if (m_IterpolationType == InterpolationType.Exponential)
			{
				return ratio*ratio;
			}
			else if (m_IterpolationType == InterpolationType.SmoothStep)
			{
				// Smoothstep: 0.5 maps to 0.5, with zero slope at both ends.
				return ratio * ratio * (3.0f - 2.0f * ratio);
			}
			else //linear
			{
				return ratio;
			}
		}
	}
}
}
