using System.Net;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// Issue 7's jobs from the start: a new player, a returning player, the server's errors.
	public class StartTests
	{
		const string k_Popup = "UIManager/m_PopupController/m_PopupScreenType1/";

		[Fact]
		public void NewPlayerIsCreatedByTheServerAndKeptInThePreferences()
		{
			var user = GameWorld.NewPlayer();

			Assert.Equal(user.id, GameWorld.server.players[user.id].id);
			Assert.Equal(user.id, Utils.PreferenceManager.instance.data.id);
		}

		[Fact]
		public void ReturningPlayerLogsInWithTheSavedId()
		{
			string id = GameWorld.NewPlayer().id;
			int players = GameWorld.server.players.Count;

			GameWorld.Start(GameWorld.dataDir);
			GameWorld.Require(GameWorld.LoggedIn, 30);

			Assert.Equal(id, GameManager.instance.localUser.id);
			Assert.Equal(players, GameWorld.server.players.Count);
		}

		// A splash whose version file is not shipped reads it from its full address (here a web host
		// on this machine serving the shipped file) and loads the game scene.
		[Fact]
		public void SplashReadsTheVersionFileFromItsAddress()
		{
			var host = new HttpListener();
			host.Prefixes.Add("http://localhost:1509/");
			host.Start();
			try
			{
				byte[] file = Encoding.UTF8.GetBytes(Resources.Load<TextAsset>("versions").text);
				host.GetContextAsync().ContinueWith(t => { t.Result.Response.Close(file, false); });
				GameWorld.Start();
				var splash = Object.FindObjectOfType<SplashLoader>();
				typeof(SplashLoader).GetField("m_LoadFromResource", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(splash, false);
				typeof(SplashLoader).GetField("m_Uri", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(splash, "http://localhost:1509/versions.txt");

				GameWorld.Require(() => Object.FindObjectOfType<Loader>() != null, 20);
			}
			finally
			{
				host.Close();
			}
		}

		// The login's popup for each kind of server error; a retry once the server is back logs in
		// (the version popup offers only the store).
		[Theory]
		[InlineData("maintenance", "MAINT_TITLE")]
		[InlineData("invalid version", "INVALID_VERSION_TITLE")]
		[InlineData("lost connection", "POPUP_LOGIN_ERROR_TITLE")]
		public void ServerErrorsEndInTheirPopup(string kind, string title)
		{
			GameWorld.NewPlayer();
			GameWorld.Start(GameWorld.dataDir);
			var server = GameWorld.server;
			server.maintenance = kind == "maintenance";
			server.forceInvalidVersion = kind == "invalid version";
			if (kind == "lost connection")
				server.Stop();
			try
			{
				GameWorld.Require(() => GameObject.Find(k_Popup + "m_PopupTitle") != null, 30);
				Assert.Equal(Language.Get(title), GameObject.Find(k_Popup + "m_PopupTitle").GetComponent<Text>().text);
			}
			finally
			{
				if (kind == "lost connection")
					server.Start();
				server.maintenance = server.forceInvalidVersion = false;
			}
			if (kind == "invalid version")
				return;
			GameObject.Find(k_Popup + "m_ConfirmButton").GetComponent<Button>().onClick.Invoke();
			GameWorld.Require(GameWorld.LoggedIn, 30);
		}
	}
}
