using System;
using Xunit;
using UnityEngine;

namespace Game.Tests
{
	public class SocialTests
	{
		[Fact]
		public void Debug1()
		{
			GameWorld.Start();
			UnityEngine.StandIn.Engine.RunFor(1);
			var panel = UnityEngine.Object.FindObjectOfType<UI.InvitePanel>();
			var f = typeof(UI.InvitePanel).GetField("m_SelectAllButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			var b = (UnityEngine.UI.Button)f.GetValue(panel);
			Console.Error.WriteLine("DBG panel=" + (panel != null) + " active=" + panel.gameObject.activeInHierarchy + " button=" + b.name + " img=" + (b.GetComponent<UnityEngine.UI.Image>() != null) + " imgany=" + (b.GetComponent(typeof(UnityEngine.UI.Image)) != null));
			foreach (var c in b.GetComponents<Component>()) Console.Error.WriteLine("DBG comp " + c.GetType());
		}
	}
}
