/*
 * Tests that PreferenceManager data survives a fresh world and that reads of missing or unreadable
 * data report correctly. World resets the engine, points GAME_DATA_DIR at a folder, and loads a
 * scene 0 holding only the serializer and the preference manager. Each call therefore gives a new
 * manager that stores its PlayerPrefs under that folder. Reusing a folder shows persistence, while
 * a new temporary folder starts empty.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Utils;
using Xunit;

namespace Game.Tests
{
	// Issue 3's preferences job through the game's classes: PreferenceManager keeps its data
	// encrypted in PlayerPrefs, under GAME_DATA_DIR.
	public class PreferenceTests
	{
		// A fresh world whose scene holds the serializer and the preference manager.
		static PreferenceManager World(string dir)
		{
			Engine.Reset();
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
			Scenes.Register(0, new[] { typeof(Serialization.Serializer), typeof(PreferenceManager) });
			SceneManager.LoadScene(0);
			return PreferenceManager.instance;
		}

		static string NewDir()
		{
			// A new temporary folder per test means no preferences stored by another test.
			return Directory.CreateTempSubdirectory("prefs-").FullName;
		}

		[Fact]
		public void SavedIdsAreReadBackInAFreshWorld()
		{
			string dir = NewDir();
			var preferences = World(dir);
			preferences.data.id = "p1";
			preferences.data.lastSocialId = "fb2";
			Assert.True(preferences.Save());

			// A new world on the same folder has a new manager, so the ids can only come back from
			// storage.
			preferences = World(dir);
			Assert.True(preferences.Read());
			Assert.Equal("p1", preferences.data.id);
			Assert.Equal("fb2", preferences.data.lastSocialId);
		}

		[Fact]
		public void NoStoredDataReadsAsSuccessAndKeepsTheDefaults()
		{
			var preferences = World(NewDir());
			preferences.data.id = "kept";
			// Read keeps the in-memory value when nothing is stored.
			Assert.True(preferences.Read());
			Assert.Equal("kept", preferences.data.id);
		}

		[Fact]
		public void StoredDataThatDoesNotDecryptReadsAsFailure()
		{
			var preferences = World(NewDir());
			// Five valid base64 bytes under the "preferences" key that do not decrypt, so Read
			// reports failure.
			PlayerPrefs.SetString("preferences", Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5 }));
			Assert.False(preferences.Read());
		}
	}
}
