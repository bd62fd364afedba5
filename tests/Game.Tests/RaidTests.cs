using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Messages;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	// Issue 9's jobs: attack, revenge or attack a friend, steal, resume an interrupted raid.
	public class RaidTests
	{
		[Fact]
		public void Explore()
		{
			var log = new StreamWriter("/tmp/h2_explore.log") { AutoFlush = true };
			Console.SetOut(log);
			Console.SetError(log);
			var user = GameWorld.NewPlayer();
			var stored = GameWorld.server.players[user.id];
			stored.isTutorialFinished = true;
			stored.tutorialStep = 9;
			Console.WriteLine("==== relogged " + GameManager.instance.localUser.isTutorialFinished);
			SpinPayload spin = null;
			for (int i = 0; i < 40 && (spin == null || spin.result != 6); i++)
			{
				spin = null;
				SpinPayload got = null;
				bool done = false;
				GameManager.instance.StartCoroutine(Network.Client.instance.Spin(user.id, (q, r) => { got = r; done = true; }, "test"));
				GameWorld.Require(() => done, 10);
				spin = got;
				Console.WriteLine("==== spin " + spin.result);
			}
			typeof(GameManager).GetMethod("OnSpinResultAnimationEnded", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameManager.instance, new object[] { spin });
			Engine.RunFor(10);
			Console.WriteLine("==== camera " + CameraController.instance.currentState + " screen " + UI.UIManager.instance.CurrentScreen);
			var marker = UnityEngine.Object.FindObjectsOfType<HoverChangeScale>().First();
			Console.WriteLine("==== marker " + marker.name + " " + marker.itemType + " parent " + marker.transform.parent.name + "/" + marker.transform.parent.parent.name);
			marker.gameObject.SendMessage("OnFingerDown", new FingerDownEvent(), UnityEngine.SendMessageOptions.DontRequireReceiver);
			Engine.RunFor(8);
			Console.WriteLine("==== camera " + CameraController.instance.currentState + " screen " + UI.UIManager.instance.CurrentScreen + " coins " + GameManager.instance.localUser.coins + " state " + GameManager.instance.localUser.state);
			log.Flush();
		}
	}
}
