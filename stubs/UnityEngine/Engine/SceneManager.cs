// Stand-in for the engine's SceneManager (a working replacement): builds the scenes registered with
// UnityEngine.StandIn.Scenes.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		public int buildIndex { get; internal set; }
		public bool isLoaded { get { return SceneBuilder.s_Loaded.Contains(buildIndex); } }
		/// <summary>
		/// The name is made up, "Scene" followed by the build index, where Unity gives the scene's
		/// own name.
		/// </summary>
		public string name { get { return "Scene" + buildIndex; } }
	}

	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { SceneBuilder.Request(sceneBuildIndex, mode == LoadSceneMode.Additive, null); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			SceneBuilder.Request(sceneBuildIndex, mode == LoadSceneMode.Additive, op);
			return op;
		}

		public static Scene GetActiveScene() { return new Scene { buildIndex = World.activeScene }; }

		public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene { buildIndex = buildIndex }; }
	}
}
