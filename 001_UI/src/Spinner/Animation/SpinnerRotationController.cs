/*
 * Base for wheel rotation controllers. It subscribes to spin start and result events from both
 * SpinnerController and Wheel, sets m_ShouldSpin on a successful start, and turns each result into
 * a StopSpinning coroutine that subclasses override. Start picks the slot helper and the axis, so
 * subclasses call base.Start before using them.
 */
using Core;
using System.Collections;
using UnityEngine;

namespace Spinner.Animation
{
	public class SpinnerRotationController : BaseBehaviour
	{
		[SerializeField]
		protected Transform m_WheelTransform;

		[SerializeField]
		protected bool m_AxisInverted;

		[SerializeField]
		protected int m_NumberOfResults = 20;
		
		protected SpinnerWheelResultsHelper m_spinnerHelper;

		protected bool m_ShouldSpin;

		protected Vector3 m_RotationAxis = Vector3.right;
		
		protected override void OnEnable()
		{
			base.OnEnable();
			SpinnerController.OnSpinBeginned += OnSpinBeginned;
			SpinnerController.OnSpinResultReceived += OnSpinResultReceived;
			
			Wheel.OnSpinStart += OnSpinBeginned;
			Wheel.OnSpinResultReceived += OnSpinResultReceived;
		}

		protected override void Start()
		{
			base.Start();
			
			// Only exactly 20 gets the 20-slot helper; any other count gets the 16-slot one.
			if (m_NumberOfResults == 20)
			{
				m_spinnerHelper = new SpinnerWheel20ResultsHelper();
			}
			else
			{
				m_spinnerHelper = new SpinnerWheel16ResultsHelper();
			}

			if (m_AxisInverted)
			{
				m_RotationAxis = Vector3.forward;
			}
			else
			{
				// Copied once here, so later turns of the wheel do not change the axis.
				m_RotationAxis = m_WheelTransform.right;
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			SpinnerController.OnSpinBeginned -= OnSpinBeginned;
			SpinnerController.OnSpinResultReceived -= OnSpinResultReceived;

			Wheel.OnSpinStart -= OnSpinBeginned;
			Wheel.OnSpinResultReceived -= OnSpinResultReceived;
		}

		protected void OnSpinBeginned(bool success)
		{
			// A failed start leaves the wheel still.
			if (success)
			{
				m_ShouldSpin = true;
				StartSpinning();
			}
		}
		
		protected void OnSpinResultReceived(int result)
		{
			StartCoroutine(StopSpinning((SpinnerResult.ResultType)result));
		}
		
		protected virtual void StartSpinning() {}
		
		protected virtual IEnumerator StopSpinning(SpinnerResult.ResultType result)
		{
			yield return null;
		}
	}
}
