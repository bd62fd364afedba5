using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	// Issue 8's jobs: spin the wheel, energy and its refill.
	public class SpinTests
	{
		readonly ITestOutputHelper m_Out;

		public SpinTests(ITestOutputHelper output)
		{
			m_Out = output;
		}

		[Fact]
		public void SpinProbe()
		{
			var user = GameWorld.NewPlayer();
			var wheel = GameReferences.instance.wheelManager;
			int before = user.energy;
			int result = -2;
			Action<int> onResult = r => result = r;
			bool finished = false;
			Action<Messages.SpinPayload> onFinished = p => finished = true;
			Wheel.OnSpinResultReceived += onResult;
			Wheel.OnSpinFinished += onFinished;
			try
			{
				var button = GameReferences.instance.spinnerButton.gameObject;
				ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
				m_Out.WriteLine("spinning=" + wheel.spinning + " energy=" + GameManager.instance.localUser.energy + " ev=" + UI.EventManager.instance.spinning);
				for (int i = 0; i < 20 && !finished; i++)
				{
					Engine.RunFor(0.5f);
					var t = wheel.transform.Find("m_Wheel");
					m_Out.WriteLine(Time.time + " spinning=" + wheel.spinning + " result=" + result + " rot=" + t.rotation.eulerAngles + " av=" + t.GetComponent<Rigidbody>().angularVelocity);
				}
			}
			finally
			{
				Wheel.OnSpinResultReceived -= onResult;
				Wheel.OnSpinFinished -= onFinished;
			}
			m_Out.WriteLine("before=" + before + " after=" + GameManager.instance.localUser.energy + " result=" + result + " coins=" + GameManager.instance.localUser.coins);
		}
	}
}
