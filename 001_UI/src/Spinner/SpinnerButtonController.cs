/*
 * Handles presses on the spin button. Without force touch a press submits a spin at once. With it,
 * the first pointer charges while Update maps touch pressure to Constants.DaySpeed, and release
 * submits the spin, resets the speed and may spawn a shockwave. When the wheel reports a finished
 * spin, a held button submits another, except on Attack or Steal, which reset the wheel instead.
 */
using UI;
using Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Messages;
using Utils;

namespace Spinner
{
	public class SpinnerButtonController : BaseBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		[SerializeField]
		Animator m_Animator;

		[SerializeField]
		Wheel m_Wheel;

		// 3D Touch Objects\\
		[SerializeField] GameObject chargeEffect;
		[SerializeField] GameObject shockwaveEffect;

		/// <summary>
		/// Read once in Start; the press, release and Update branches all depend on it.
		/// </summary>
		bool supportsForceTouch;
		float downTime;
		int touchId;
		bool down;
		
		protected override void Start()
		{
			supportsForceTouch = ForceTouchPlugin.SupportsForceTouch();
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			Wheel.OnSpinFinished += HandleOnSpinFinished;
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			
			Wheel.OnSpinFinished -= HandleOnSpinFinished;
		}

		void HandleOnSpinFinished (SpinPayload obj)
		{
			if (obj == null)
			{
				return;
			}
			
			SpinnerResult.ResultType result = (SpinnerResult.ResultType)obj.result;
			// These results reset the wheel and never chain a held-button respin.
			if (result == SpinnerResult.ResultType.Attack || result == SpinnerResult.ResultType.Steal)
			{
				m_Wheel.ResetRoutine();
				return;
			}
			
			// A button still held means the player keeps spinning.
			if (m_Animator.GetBool("IsPressed"))
			{
				EventManager.instance.ButtonClicked(ButtonPressed, true);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			AudioController.Play("sfxSpinnerBtn");
			
			SetAnimatorPressed(true);

			if (supportsForceTouch)
			{
				// Only the first touch (id 0) or the left mouse button (id -1) starts a charge;
				// other pointers only animate.
				if (eventData.pointerId > 0) return;
				touchId = eventData.pointerId;
				down = true;
				downTime = Time.realtimeSinceStartup;
				chargeEffect.SetActive(true);
				AudioController.Play("sfxCharge");
			}
			else
			{
				EventManager.instance.ButtonClicked(ButtonPressed, true);
			}
		}
		
		public void OnPointerUp(PointerEventData eventData)
		{
			AudioController.Play("sfxSpinnerBtnRelease");
			
			SetAnimatorPressed(false);
			
			if (supportsForceTouch)
			{
				// As on press, only the first pointer ends the charge and spins.
				if (eventData.pointerId > 0) return;
				down = false;
				float holdTime = Time.realtimeSinceStartup - downTime;
				EventManager.instance.ButtonClicked(ButtonPressed, true);
				chargeEffect.SetActive(false);
				Constants.DaySpeed = 1;
				AudioController.Stop("sfxCharge");

				if (shockwaveEffect != null)
				{
					if (GameManager.instance.localUser.isTutorialFinished)
					{
						// A shockwave needs a hold over half a second, and only once the tutorial
						// is finished or past its first step.
						if (holdTime > .5f) Instantiate(shockwaveEffect, new Vector3(-0.6f, -1.25f, -8f), Quaternion.identity);
					}
					else if (GameManager.instance.localUser.tutorialStep >= 1)
					{
						if (holdTime > .5f) Instantiate(shockwaveEffect, new Vector3(-0.6f, -1.25f, -8f), Quaternion.identity);
					}
				}
			}
		}
		
		public void OnPointerExit(PointerEventData eventData)
		{
			SetAnimatorPressed(false);
		}
		
		void SetAnimatorPressed(bool pressed)
		{
			m_Animator.SetBool("IsPressed", pressed);
		}
		
		void ButtonPressed()
		{
			if (OnboardingManager.instance && OnboardingManager.instance.hasOnboarding && OnboardingManager.instance.currentStep == 0)
			{
				StartCoroutine(CameraController.instance.Animate(7));
				OnboardingManager.instance.ShowLogo(false);
			}			
			m_Wheel.AutoSubmit(true);
		}

		void Update()
		{
			if (!supportsForceTouch) return;
			// Id -1 is the mouse, which has no force data to read.
			if (down && touchId != -1)
			{
				NativeTouchExtraData touchData = ForceTouchPlugin.GetTouchExtraData(touchId);
				// Pressure scales speed up from 1; a force of 0.5 gives 3.5.
				Constants.DaySpeed = 1f + touchData.force*5f;
			}
		}

		void OnApplicationFocus(bool focusStatus)
		{
			if (focusStatus) AudioController.UnpauseAll();
			else AudioController.PauseAll();
		}
	}
}
