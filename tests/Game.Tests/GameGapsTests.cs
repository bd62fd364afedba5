using System;
using System.Linq;
using Utils;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Game.Tests
{
	// Issue 6: the game's own Language, and the energy-full notification of Client.
	public class GameGapsTests
	{
		[Fact]
		public void LanguageGivesTheShippedTextOrTheKey()
		{
			Assert.Equal("Maintenance", Language.Get("MAINT_TITLE"));
			Assert.Equal("NO_SUCH_KEY", Language.Get("NO_SUCH_KEY"));
		}

		static CrossPlatformNotification EnergyFull()
		{
			return NPBinding.NotificationService.scheduledNotifications.SingleOrDefault(n => n.AlertBody == Language.Get("NOTIFICATION_SPINS"));
		}

		[Fact]
		public void EnergyFullNotificationFallsWhenTheBarIsFullAndAFullBarCancelsIt()
		{
			var user = GameWorld.NewPlayer();
			user.isTutorialFinished = true;
			user.tutorialStep = 10;
			// 10 spins short of the cap of 50 at 5 a tick: one full step of an hour after the tick in
			// progress, which ends in 120 s.
			user.energy = Constants.MaxSpinAmount - 10;
			user.energyRefillTimer = (long)TimeHelper.SyncedTime() + 120000;

			Network.Client.instance.RefreshEnergyNotification();

			double seconds = (EnergyFull().FireDate - DateTime.Now).TotalSeconds;
			Assert.InRange(seconds, 3600 + 118, 3600 + 120);

			user.energy = Constants.MaxSpinAmount;
			Network.Client.instance.RefreshEnergyNotification();
			Assert.Null(EnergyFull());
		}
	}
}
