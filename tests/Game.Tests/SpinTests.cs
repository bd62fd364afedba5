using System;
using Messages;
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
