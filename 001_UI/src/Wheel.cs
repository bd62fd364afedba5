/*
 * Turns drag gestures and button presses into physics spins of a prize wheel that come to rest on
 * a chosen slot. A drag rotates the wheel directly. Once the gesture passes 11.25 degrees, or on
 * release, Submit starts either SpinRoutine or a Reset that springs the wheel back. The chosen
 * routine is held in m_SpinRoutine and advanced once per FixedUpdate instead of by StartCoroutine,
 * so each yield lasts one physics step. In a server spin, OnSpinResult fills m_TargetSlot and
 * m_Payload while the request runs, and the routine reads them once it finishes. m_Spinning is
 * shared by all of these: it blocks new gestures, and clearing it ends the routine's loops early.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Core;
using UI;
using Network;
using Messages;
using Manager;
using Metrics;

public class Wheel : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
	#region Inspector
	[SerializeField]
	bool m_UseServer;

	[SerializeField]
	bool m_Debug;

	[SerializeField]
	Collider m_Surface;

	[SerializeField]
	Rigidbody m_Wheel;

	[SerializeField]
	Rigidbody m_KineticLines;

	[SerializeField]
	Renderer m_theRenderer;

	[SerializeField]
	LayerMask m_WheelMask;

	/// <summary>
	/// Local axis that torque and result rotations are applied around.
	/// </summary>
	[SerializeField]
	Vector3 m_SpinAxis;

	/// <summary>
	/// Screen-plane direction a drag must follow to turn the wheel; movement across it is projected
	/// away.
	/// </summary>
	[SerializeField]
	Vector2 m_GestureAxis;

	[SerializeField]
	Vector3 m_Center;

	[SerializeField]
	Vector3 m_Forward;

	/// <summary>
	/// Lever length used to turn drag distance into an angle through atan(distance / radius).
	/// </summary>
	[SerializeField]
	float m_Radius;

	[SerializeField]
	float m_RayDistance;

	[SerializeField]
	float m_SmoothTime;

	[SerializeField]
	float m_SpinTime;

	[SerializeField]
	float m_SpinForce;

	[SerializeField]
	AnimationCurve m_Accel;

	[SerializeField]
	float m_AccelTime;

	[SerializeField]
	AnimationCurve m_AutoAccel;

	[SerializeField]
	float m_AutoAccelTime;

	[SerializeField]
	float m_ResetTime;

	[SerializeField]
	int m_Slots;

	/// <summary>
	/// Landing curves: the last key's value is the extra rotation in degrees played after the wheel
	/// stops, and its time is how long that takes.
	/// </summary>
	[SerializeField]
	AnimationCurve[] m_Results;
	#endregion Inspector

	bool m_Dragging;

	RaycastHit m_StartHit;

	RaycastHit m_DragHit;

	Vector3 m_Start;

	Vector3 m_End;

	Quaternion m_StartRotatation;

	Quaternion m_LastRotation;

	Vector3 m_StartPosition;

	bool m_Spinning;

	int m_DebugResultIndex;

	/// <summary>
	/// Slot index to stop on, multiplied by 22.5 degrees. Negative values are not-a-result
	/// landings, placed halfway between two slots by the 11.25-degree offset in SpinRoutine.
	/// </summary>
	int m_TargetSlot;

	/// <summary>
	/// Routine advanced manually in FixedUpdate; null when idle.
	/// </summary>
	IEnumerator m_SpinRoutine;

	/// <summary>
	/// Server response for the current spin, passed to OnSpinFinished; null when the spin failed or
	/// was local.
	/// </summary>
	SpinPayload m_Payload;

	bool m_MouseDown;

	bool m_MouseUp;

	Vector2 m_MousePos;

	Color originalColour;

	public static Quaternion lastWheelRot;

	bool m_KeyDown;

	public static event Action<bool> OnSpinStart;

	public static event Action<int> OnSpinResultReceived;

	public static event Action<SpinPayload> OnSpinFinished;

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
		if (Singleton<UIManager>.instance.CurrentScreen != UIManager.Screen.Wheel)
		{
			return;
		}

		if (m_Spinning)
		{
			return;
		}
			
		m_Dragging = true;

		// Vector from the wheel centre to the pressed point in world space; OnDrag measures the
		// gesture against it.
		m_Start = eventData.pointerPressRaycast.worldPosition - m_Wheel.transform.TransformPoint(m_Center);

		m_StartRotatation = m_Wheel.transform.rotation;

		m_StartPosition = m_Wheel.transform.position;
	}

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		if (m_Spinning)
		{
			return;
		}

		if (!m_Dragging)
		{
			return;
		}

		

		m_End = eventData.pointerCurrentRaycast.worldPosition - m_Wheel.transform.TransformPoint(m_Center);

		m_LastRotation = m_Wheel.transform.rotation;

		// Only the component along m_GestureAxis counts. Dot with the axis gives the sign, and
		// atan of length over radius gives the size: a drag equal to m_Radius turns the wheel 45
		// degrees.
		Vector3 x = Vector3.Project(m_End - m_Start, m_GestureAxis);

		float angle = Vector3.Dot(x.normalized, m_GestureAxis.normalized) * Mathf.Atan(x.magnitude / m_Radius) * Mathf.Rad2Deg;

		Debug.DrawLine(m_Wheel.transform.TransformPoint(m_Center), x, Color.blue, Time.deltaTime);

		// Rotation is rebuilt from the start rotation each frame rather than added to, so the
		// wheel follows the finger without drift.
		m_Wheel.transform.rotation = m_StartRotatation * Quaternion.AngleAxis(angle, m_SpinAxis);

		m_KineticLines.transform.rotation = m_Wheel.transform.rotation;

		m_Wheel.transform.position = m_StartPosition;

		// 11.25 is half the 22.5-degree slot step, so a drag past half a slot triggers the spin
		// straight away, without waiting for release.
		if (Mathf.Abs(angle) >= 11.25f)
		{
			Submit(angle);
		}
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
	{
		// A drag that OnBeginDrag refused, or one already submitted, has no gesture to submit.
		if (!m_Dragging)
		{
			return;
		}

		Submit();
	}

	private void OnSpinResult(SpinPayload req, SpinPayload res)
	{
		Spinner.SpinnerResult.ResultType resultType = (Spinner.SpinnerResult.ResultType)(-1);
        if (Client.instance.maintenance)
        {
            UIManager.instance.ShowBasicPopUp(Language.Get("MAINT_TITLE"), Language.Get("MAINT_TEXT"), null, null, true);
            // Random.Range on ints excludes the maximum, so this picks -1 to -(m_Slots-1). The
            // negative value makes the wheel stop between slots.
            m_TargetSlot = -UnityEngine.Random.Range(1, m_Slots);
            m_Payload = null;
            return;
        }
		if(res == null)
		{


            // During early onboarding a missing response clears m_Spinning, which ends the running
            // SpinRoutine loops at their next check.
            if (OnboardingManager.instance && OnboardingManager.instance.hasOnboarding && OnboardingManager.instance.currentStep <= 1)
			{
				m_Spinning = false;
			}
			m_TargetSlot = -UnityEngine.Random.Range(1, m_Slots);
			m_Payload = null;
			return;
		}

		if (Client.instance.lastError != null || res.result < 0)
		{
			m_TargetSlot = -UnityEngine.Random.Range(1, m_Slots);
			m_Payload = null;
			return;
		}

		m_Payload = res;
		resultType = (Spinner.SpinnerResult.ResultType)res.result;

		EnergyManager.instance.ShowTimer();

		if (OnSpinResultReceived != null)
		{
			OnSpinResultReceived((int)resultType);
		}
		if (m_Debug)
		{
			Debug.Log("Got " + resultType);
		}

		// Each money result has two slots eight apart, 180 degrees on the 22.5-degree grid, picked
		// by coin flip. Special results each have a single fixed slot.
		switch (resultType)
		{
			case Spinner.SpinnerResult.ResultType.Money_1000:
			m_TargetSlot = (UnityEngine.Random.value >= 0.5f?3:11);
			break;

			case Spinner.SpinnerResult.ResultType.Money_5000:
			m_TargetSlot = (UnityEngine.Random.value >= 0.5f?1:9);
			break;

			case Spinner.SpinnerResult.ResultType.Money_10000:
			m_TargetSlot = (UnityEngine.Random.value >= 0.5f?7:15);
			break;

			case Spinner.SpinnerResult.ResultType.Money_25000:
			m_TargetSlot = (UnityEngine.Random.value >= 0.5f?5:13);
			break;

			case Spinner.SpinnerResult.ResultType.Money_50000:
			m_TargetSlot = (UnityEngine.Random.value >= 0.5f?0:8);
			break;

			case Spinner.SpinnerResult.ResultType.Money_100000:
			m_TargetSlot = (UnityEngine.Random.value >= 0.5f?4:12);
			break;

			case Spinner.SpinnerResult.ResultType.Attack:
			m_TargetSlot = 2;
			break;

			case Spinner.SpinnerResult.ResultType.Steal:
			m_TargetSlot = 14;
			break;

			case Spinner.SpinnerResult.ResultType.Defend:
			m_TargetSlot = 10;
			break;

			case Spinner.SpinnerResult.ResultType.Energy:
			m_TargetSlot = 6;
			break;

			default:
			Debug.LogError("Received inconsistent spin result");
			break;
		}

		if (m_Debug)
		{
			Debug.Log("Using " + m_TargetSlot);
		}

		// SpinRoutine reads this index before it sends the request, so the value chosen here
		// applies to the next rigged spin.
		m_DebugResultIndex = UnityEngine.Random.Range(0,m_Results.Length);
	}

	void Awake()
	{
		if(Application.isMobilePlatform)
		{
			Application.targetFrameRate = 60;
		}
	}

	void Start()
	{
		m_LastRotation = m_Wheel.transform.rotation;

		if (m_theRenderer != null)
		{
			originalColour = m_theRenderer.material.color;
		}
	}

	public bool spinning
	{
		get { return m_Spinning; }
	}

	/// <summary>
	/// Button-driven spin using the automatic acceleration curve. With no energy it only refreshes
	/// the user's info and logs a failed "Push".
	/// </summary>
	public void AutoSubmit(bool rigged = false)
	{
		
		if (m_Spinning)
		{
			return;
		}

		if(GameManager.instance.localUser.state != (int)GameManager.UserStates.none)
		{
			return;
		}
		m_LastRotation = m_Wheel.transform.rotation;

		if (GameManager.instance.localUser.energy > 0)
		{
			m_SpinRoutine = SpinRoutine(m_SpinForce, true, true);
		}
		else
		{
			Request r = Client.instance.GetMyInfo(GameManager.instance.localUser.id, null);

			StartCoroutine(r);

			List<string> list = new List<string>();
			list.Add("Push");
			list.Add(String.Empty);
			list.Add(String.Empty);
			list.Add("failed");
			AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Spin", list);
		}

		m_Dragging = false;

		if(OnSpinStart != null)
		{
			OnSpinStart(GameManager.instance.localUser.energy > 0);
		}
	}

	/// <summary>
	/// Release path: rebuilds the angle from the last drag positions, using the same formula as
	/// OnDrag.
	/// </summary>
	void Submit()
	{
		Vector3 x = Vector3.Project(m_End - m_Start, m_GestureAxis);

		float angle = Vector3.Dot(x.normalized, m_GestureAxis.normalized) * Mathf.Atan(x.magnitude / m_Radius) * Mathf.Rad2Deg;

		Submit(angle);
	}

	void Submit(float angle)
	{


		if (m_Spinning)
		{
			return;
		}

		if (GameManager.instance.localUser.state != (int)GameManager.UserStates.none)
		{
			return;
		}
		if (Mathf.Abs(angle) >= 11.25f)
		{
			if (GameManager.instance.localUser.energy > 0)
			{
				m_SpinRoutine = SpinRoutine(Mathf.Sign(angle) * m_SpinForce, false, true);
			}
			else
			{
				// With no energy the wheel springs back, and the user's info is reloaded from the
				// server.
				m_SpinRoutine = Reset();
				Request r = Client.instance.GetMyInfo(GameManager.instance.localUser.id, null);
				StartCoroutine(r);

				List<string> list = new List<string>();
				list.Add(Mathf.Sign(angle) * m_SpinForce < 0 ?  "Up" :  "Down");
				list.Add(String.Empty);
				list.Add(String.Empty);
				list.Add("failed");
				AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Spin", list);
			}

			if (OnSpinStart != null)
			{
				OnSpinStart(GameManager.instance.localUser.energy > 0);
			}
		}
		else
		{
			// Gestures under half a slot just spring back.
			m_SpinRoutine = Reset();
		}

		// Clearing this makes OnEndDrag ignore a drag that already submitted from OnDrag.
		m_Dragging = false;
	}

	IEnumerator Reset()
	{
		// Set first so that drags and submits are refused while the wheel returns.
		m_Spinning = true;
		float timer = 0;

		while (m_Spinning && timer <= m_ResetTime)
		{
			// Slerp starts from the current rotation with a growing fraction, so the wheel closes
			// in faster than linearly and ends exactly at the start rotation.
			m_Wheel.transform.rotation = Quaternion.Slerp(m_Wheel.transform.rotation, m_StartRotatation, timer / m_ResetTime);
			timer += Time.deltaTime;
			yield return null;
		}

		m_Wheel.transform.rotation = m_StartRotatation;

		m_Spinning = false;
	}


	private static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
	{
		return Mathf.Atan2(
			Vector3.Dot(n, Vector3.Cross(v1, v2)),
			Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
	}

	IEnumerator SpinRoutine(float velocity, bool auto = false,bool rigged = false)
	{
		string wheelMethod = GetWheelMethod(auto, velocity);
		m_Spinning = true;

		if(m_theRenderer)
		{
			m_theRenderer.enabled = !OnboardingManager.instance || OnboardingManager.instance.currentStep > 0;
		}

		float timer = 0;

		// Estimates the drag's own speed in degrees per second from the last frame's rotation
		// change. This lets acceleration begin from how fast the finger was already moving.
		float previousVelocity = Mathf.Sign(velocity) * Quaternion.Angle(m_Wheel.transform.rotation, m_LastRotation) / Time.deltaTime;

		float accelTime = auto ? m_AutoAccelTime : m_AccelTime;
		AnimationCurve accelCurve = auto ? m_AutoAccel : m_Accel;

		if (m_theRenderer)
		{
			m_theRenderer.material.color = new Color(originalColour.r, originalColour.g, originalColour.b, 1);
		}

		if (accelTime > 0)
		{
			while (m_Spinning && timer <= accelTime)
			{
				float a = accelCurve.Evaluate(timer / accelTime);

				// Blends from that speed to the target velocity as the curve runs from 0 to 1.
				Vector3 torque = ((1-a)*previousVelocity + a*velocity) * m_SpinAxis.normalized;

				m_Wheel.AddRelativeTorque(torque, ForceMode.Force);
				m_KineticLines.AddRelativeTorque(torque, ForceMode.Force);

				timer += Time.deltaTime;
				yield return null;
			}
		}

		

		timer = 0;

		while (m_Spinning && timer <= m_SpinTime)
		{
			
			Vector3 torque = velocity * m_SpinAxis.normalized;

			m_Wheel.AddRelativeTorque(torque, ForceMode.Force);
			m_KineticLines.AddRelativeTorque(torque, ForceMode.Force);

			timer += Time.deltaTime;
			yield return null;
		}

		float rps = m_Wheel.angularVelocity.magnitude * Mathf.Rad2Deg;
		// Degrees the wheel turns in one physics step; the search loop below stops within this
		// distance of the target.
		float threshold = rps * Time.fixedDeltaTime;

		float angle = 0f;

		int resultIdx = UnityEngine.Random.Range(0,m_Results.Length);		
		if(rigged)
		{
			resultIdx = Mathf.Clamp(m_DebugResultIndex, 0, m_Results.Length-1);
		}

		if (rigged && m_UseServer)
		{
			Request r = Client.instance.Spin(GameManager.instance.localUser.id,OnSpinResult, wheelMethod);
			yield return null;

			// The request is stepped by hand alongside the physics steps, and torque continues so
			// the wheel keeps turning while it waits.
			while (r.MoveNext())
			{
				Vector3 torque = velocity * m_SpinAxis.normalized;

				m_Wheel.AddRelativeTorque(torque, ForceMode.Force);
				m_KineticLines.AddRelativeTorque(torque, ForceMode.Force);

				yield return null;
			}
		}
		else if (!m_Debug)
		{
			m_TargetSlot = UnityEngine.Random.Range(0,m_Slots);
		}

		float s = Mathf.Sign(velocity);

		float divider = m_TargetSlot >= 0 ? 22.5f : -22.5f;
		float offset = m_TargetSlot >= 0 ? 0f : 11.25f;


		while (m_Spinning)
		{


			float slot = divider * m_TargetSlot + offset;

			// Aims short of the slot by the landing curve's final rotation, so that after the
			// curve plays the wheel ends on the slot.
			slot -= s*m_Results[resultIdx].keys[m_Results[resultIdx].length-1].value;

			Quaternion r = Quaternion.AngleAxis(slot, m_SpinAxis);

			Vector3 slotDir = r * m_Wheel.rotation * m_Forward;

			// Angle between the fixed pointer direction in the parent's space and the rotated slot
			// direction.
			angle = Vector3.Angle(m_Wheel.transform.parent.TransformVector(m_Forward), slotDir);

			if (angle <= threshold)
			{
				break;
			}

			Vector3 torque = velocity * m_SpinAxis.normalized;

			m_Wheel.AddRelativeTorque(torque, ForceMode.Force);
			m_KineticLines.AddRelativeTorque(torque, ForceMode.Force);

			yield return null;
		}

		m_Wheel.angularVelocity = Vector3.zero;
		m_Wheel.velocity = Vector3.zero;

		m_KineticLines.angularVelocity = Vector3.zero;
		m_KineticLines.velocity = Vector3.zero;

		timer = 0;
		float rtime = m_Results[resultIdx].keys[m_Results[resultIdx].length-1].time;
		
		// Starts the curve part way in, by the seconds the leftover angle would take at the
		// current speed.
		timer += Mathf.Max(0, angle / rps);

		Vector3 angles = m_Wheel.transform.localRotation.eulerAngles;
		// Snaps each Euler angle to the nearest multiple of 22.5 degrees: for example 47 / 22.5 =
		// 2.09 rounds to 2, giving 45. Both signs of divider give the same grid, and negative
		// targets then add 11.25 along the spin axis.
		angles /= divider;
		angles.x = Mathf.Round(angles.x);
		angles.y = Mathf.Round(angles.y);
		angles.z = Mathf.Round(angles.z);
		angles *= divider;
		angles += offset*m_SpinAxis;
		m_Wheel.transform.localRotation = Quaternion.Euler(angles);
		m_KineticLines.transform.localRotation = Quaternion.Euler(angles);

		Quaternion start = m_Wheel.transform.localRotation;

		while (m_Spinning && timer <= rtime)
		{
			Quaternion rotation = start * Quaternion.Euler(m_SpinAxis * (m_Results[resultIdx].Evaluate(timer) * s));

			m_Wheel.transform.localRotation = rotation;
			m_KineticLines.transform.localRotation = rotation;

			timer += Time.deltaTime;

			if (m_theRenderer)
			{
				// The alpha reaches zero a third of the way through the curve.
				m_theRenderer.material.color = new Color(originalColour.r, originalColour.g, originalColour.b, 1- (timer*3/rtime));
			}
			yield return null;
		}

		Quaternion endRot = start * Quaternion.Euler(m_SpinAxis * (m_Results[resultIdx].Evaluate(rtime) * s));
		m_Wheel.transform.localRotation = endRot;
		m_KineticLines.transform.localRotation = endRot;

		m_Spinning = false;
		// Kept in a static field so other code can read the final resting rotation.
		lastWheelRot = m_Wheel.gameObject.transform.localRotation;

		m_Wheel.gameObject.transform.localPosition = Vector3.zero;

		m_KineticLines.gameObject.transform.localPosition = Vector3.zero;

		if (OnSpinFinished != null)
		{
			OnSpinFinished(m_Payload);
		}

	}

	/// <summary>
	/// Only drops the routine; m_Spinning keeps whatever value it had.
	/// </summary>
	public void ResetRoutine()
	{
		m_SpinRoutine = null;
	}

	void FixedUpdate()
	{
		if (m_SpinRoutine != null)
		{
			IEnumerator next = m_SpinRoutine;

			// The identity check keeps a routine that was assigned during this step. For example,
			// an OnSpinFinished handler may start a new spin, which should not be cleared here.
			if (!m_SpinRoutine.MoveNext() && m_SpinRoutine == next)
			{
				m_SpinRoutine = null;
			}
		}
	}

	/// <summary>
	/// Returns "Push" for button spins; for drags, a negative velocity gives "Up" and any other
	/// gives "Down".
	/// </summary>
	public string GetWheelMethod(bool withButton, float velocity)
	{
		string method = "Push";
		if (!withButton)
			method = velocity < 0 ? "Up" : "Down";
		return method;
	}
}
