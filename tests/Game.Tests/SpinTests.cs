using System;
using System.Reflection;
using Messages;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Utils;
using Xunit;

namespace Game.Tests
{
	// Issue 8's jobs: spin the wheel, energy and its refill.
	public class SpinTests
	{
		// A touch on the spin button (SpinnerButtonController's pointer down).
		static void PressSpin()
		{
			ExecuteEvents.Execute(GameReferences.instance.spinnerButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
		}

		[Fact]
		public void SpinTakesOneEnergyAndTheServersResult()
		{
			var user = GameWorld.NewPlayer();
			int energy = user.energy, coins = user.coins, received = -1;
			SpinPayload finished = null, shown = null;
			Action<int> onResult = r => received = r;
			Action<SpinPayload> onFinished = p => finished = p, onShown = p => shown = p;
			Wheel.OnSpinResultReceived += onResult;
			Wheel.OnSpinFinished += onFinished;
			FXManager.OnResultSpinFinished += onShown;
			try
			{
				PressSpin();
				Assert.Equal(energy - 1, GameManager.instance.localUser.energy);
				GameWorld.Require(() => shown != null, 20);
			}
			finally
			{
				Wheel.OnSpinResultReceived -= onResult;
				Wheel.OnSpinFinished -= onFinished;
				FXManager.OnResultSpinFinished -= onShown;
			}

			// A tutorial spin lands on a coin slot; the server added that slot's coins (Money_N).
			var stored = GameWorld.server.players[user.id];
			int won = int.Parse(((Spinner.SpinnerResult.ResultType)received).ToString().Substring("Money_".Length));
			Assert.Same(finished, shown);
			Assert.Equal(finished.result, received);
			Assert.Equal(coins + won, stored.coins);
			Assert.Equal(energy - 1, stored.energy);
			Assert.Equal(stored.coins, GameManager.instance.localUser.coins);
			Assert.Equal(stored.energy, GameManager.instance.localUser.energy);
			Assert.False(GameReferences.instance.wheelManager.spinning);
		}

		// A drag across the wheel (the event system's begin, drag and end) of the given length along
		// its gesture axis.
		static void DragWheel(Vector3 length)
		{
			var drag = new PointerEventData(EventSystem.current);
			drag.pointerCurrentRaycast = new RaycastResult { worldPosition = length };
			GameObject wheel = GameReferences.instance.wheelManager.gameObject;
			ExecuteEvents.Execute(wheel, drag, ExecuteEvents.beginDragHandler);
			ExecuteEvents.Execute(wheel, drag, ExecuteEvents.dragHandler);
			ExecuteEvents.Execute(wheel, drag, ExecuteEvents.endDragHandler);
		}

		[Fact]
		public void AMaintenanceReplyEndsTheSpinWithoutTheLastResultAndADragOverItsPopupIsNoSpin()
		{
			GameWorld.NewPlayer();
			var wheel = GameReferences.instance.wheelManager;
			// The gesture axis and rim radius as a scene gives them (the start leaves them unset).
			typeof(Wheel).GetField("m_GestureAxis", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wheel, Vector2.up);
			typeof(Wheel).GetField("m_Radius", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wheel, 1f);
			int spins = 0;
			SpinPayload finished = null;
			Action<SpinPayload> onFinished = p => { finished = p; spins++; };
			Wheel.OnSpinFinished += onFinished;
			try
			{
				// A drag of a rim's radius turns the wheel 45 degrees: it spins.
				DragWheel(Vector3.up);
				GameWorld.Require(() => spins == 1, 20);
				Assert.NotNull(finished);

				// The server is down for maintenance when the next result is asked for: the spin ends
				// without a result, and the energy it took comes back.
				GameWorld.server.maintenance = true;
				Engine.RunFor(2f);
				int energy = GameManager.instance.localUser.energy;
				PressSpin();
				GameWorld.Require(() => spins == 2, 20);
				Assert.Null(finished);
				Assert.Equal(energy, GameManager.instance.localUser.energy);

				// A drag over the maintenance popup is not the wheel's.
				Assert.Equal(UI.UIManager.Screen.PopUp, UI.UIManager.instance.CurrentScreen);
				DragWheel(Vector3.up);
				Engine.RunFor(1f);
				Assert.Equal(energy, GameManager.instance.localUser.energy);
				Assert.False(wheel.spinning);
			}
			finally
			{
				Wheel.OnSpinFinished -= onFinished;
			}
		}

		[Fact]
		public void EnergyRefillsEachTimeFrameUpToTheCap()
		{
			GameWorld.NewPlayer();
			var user = GameManager.instance.localUser;
			int cap = Constants.MaxSpinAmount;
			long due = (long)TimeHelper.SyncedTime() - 1000;

			// One time frame has passed: one refill, and the next one is due a frame later.
			user.energy = cap - 8;
			user.energyRefillTimer = due;
			Engine.RunFor(1.5f);
			Assert.Equal(cap - 8 + Constants.EnergyAmountPerTimeFrame, user.energy);
			Assert.Equal(due + Constants.EnergyTimeFrame, user.energyRefillTimer);

			// Two have passed: the second refill stops at the cap.
			user.energy = cap - 8;
			user.energyRefillTimer = due - Constants.EnergyTimeFrame;
			Engine.RunFor(1.5f);
			Assert.Equal(cap, user.energy);
		}

		[Fact]
		public void TheExtraSpinsTextGoesWhenASpinTakesEnergyBackToTheCap()
		{
			var user = GameWorld.NewPlayer();
			var extra = GameWorld.Field<UnityEngine.UI.Text>(UnityEngine.Object.FindObjectOfType<UI.WheelUIManager>(), "m_UserExtraEnergyText");
			int cap = Constants.MaxSpinAmount;

			// Above the cap the wheel's HUD shows the extra spins.
			GameWorld.server.players[user.id].energy = user.energy = cap + 1;
			Engine.RunFor(1.5f);
			Assert.Equal(string.Format(Language.Get("WHEEL_HUD_EXTRA_SPINS"), 1), extra.text);

			// A spin takes it back to the cap: no extra spins are left to show.
			PressSpin();
			GameWorld.Require(() => GameManager.instance.localUser.energy == cap && !GameReferences.instance.wheelManager.spinning, 20);
			Engine.RunFor(1.5f);
			Assert.Equal("", extra.text);
		}

		[Fact]
		public void WithoutEnergyTheWheelAsksTheServerAndOffersSpins()
		{
			var user = GameWorld.NewPlayer();
			var stored = GameWorld.server.players[user.id];
			stored.energy = 0;
			user.energy = 0;

			PressSpin();
			// The energy offer opens and /social/info gives the player back.
			GameWorld.Require(() => UI.UIManager.instance.CurrentScreen == UI.UIManager.Screen.SpinnerPopUp
				&& GameManager.instance.localUser != user, 20);

			// No spin was sent: the energy is unchanged, and the wheel stands.
			Assert.Equal(0, GameManager.instance.localUser.energy);
			Assert.Equal(0, stored.energy);
			Assert.False(GameReferences.instance.wheelManager.spinning);
		}
	}
}
