/*
 * Relays spin outcomes. SpinCallback stores the response and broadcasts its result, or -1 when
 * there is none. When the stopped animation state exits, the stored payload is broadcast, the
 * callback learns whether the spin succeeded, and the stored response is cleared so the next spin
 * starts empty.
 */
using System;
using Messages;
using Utils;
using Core;
using Spinner.Animation;

namespace Spinner
{
	public class SpinnerController : BaseBehaviour
	{
		public static event Action<bool> OnSpinBeginned;
		
		public static event Action<int> OnSpinResultReceived;

		public static event Action<SpinPayload> OnSpinResultAnimEnded;
		
		SpinPayload m_LastResponseReceived;

		Action<bool> m_requestReceivedCallback;

		protected override void OnEnable()
		{
			base.OnEnable();
			SpinnerStoppedAnimState.OnSpinAnimationStateExited += OnSpinAnimationStateExited;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			SpinnerStoppedAnimState.OnSpinAnimationStateExited -= OnSpinAnimationStateExited;
		}

		void SpinCallback(SpinPayload requestData, SpinPayload responseData)
		{
			// -1 stands for a missing response and fails the success check when the animation
			// ends.
			int result = -1;
			
			m_LastResponseReceived = responseData;
			if (responseData != null)
			{
				result = responseData.result;
			}
			
			if (OnSpinResultReceived != null)
			{
				OnSpinResultReceived(result);
			}
		}

		/// <summary>
		/// Success means a stored response with a result of zero or more; a Money_1000 result (0)
		/// is a valid one.
		/// </summary>
		void OnSpinAnimationStateExited()
		{
			bool spinSuccess = false;
			if (m_LastResponseReceived != null)
			{
				spinSuccess = m_LastResponseReceived.result >= 0;
			}
			else
			{
				 spinSuccess = false;
			}

			if (OnSpinResultAnimEnded != null)
			{
				// Raised even when no response was stored, in which case the payload is null.
				OnSpinResultAnimEnded(m_LastResponseReceived);
			}

			if (m_requestReceivedCallback != null)
			{
				m_requestReceivedCallback(spinSuccess);
			}
			
			m_LastResponseReceived = null;
		}
	}
}
