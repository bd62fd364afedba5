using System;
using Xunit;
using UnityEngine.StandIn;

namespace Game.Tests
{
	public class PlayerTests
	{
		static void Log(string s) { System.IO.File.AppendAllText("/tmp/h6/explore.log", s + "\n"); }

		[Fact]
		public void Explore()
		{
			var user = GameWorld.NewPlayer();
			Log("EXPLORE step=" + user.tutorialStep + " screen=" + UI.UIManager.instance.CurrentScreen + " state=" + CameraController.instance.currentState);
			var wheel = GameReferences.instance.wheelManager;
			for (int i = 0; i < 3; i++)
			{
				wheel.AutoSubmit(false);
				bool ok = Engine.RunUntil(() => GameManager.instance.localUser.tutorialStep > i, 20);
				Engine.RunFor(5);
				Log("EXPLORE spin " + i + " ok=" + ok + " step=" + GameManager.instance.localUser.tutorialStep + " spinning=" + wheel.spinning + " screen=" + UI.UIManager.instance.CurrentScreen + " state=" + CameraController.instance.currentState);
			}
			Engine.RunFor(5);
			Log("EXPLORE end step=" + GameManager.instance.localUser.tutorialStep + " spinning=" + wheel.spinning + " screen=" + UI.UIManager.instance.CurrentScreen + " state=" + CameraController.instance.currentState + " nav=" + UI.UIManager.instance.navigationPanel.gameObject.activeInHierarchy);
		}
	}
}
