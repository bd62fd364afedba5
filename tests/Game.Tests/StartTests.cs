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
