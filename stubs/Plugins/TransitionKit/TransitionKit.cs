// Stand-in for the TransitionKit scene-transition plug-in (namespace TKit): a transition loads its
// nextScene unless that scene is loaded already (the game fades within its own scene) and ends.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TKit
{
	public interface TransitionKitDelegate
	{
		// The scene to load, or -1 for none.
		int nextScene { get; }
	}

	public class ImageMaskTransition : TransitionKitDelegate
	{
		public Texture2D maskTexture;
		public Color backgroundColor;

		public int nextScene { get; set; } = -1;
	}

	public class TransitionKit : MonoBehaviour
	{
		static TransitionKit s_Instance;

		public static TransitionKit instance
		{
			get
			{
				if (s_Instance == null)
				{
					GameObject go = new GameObject("TransitionKit");
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<TransitionKit>();
				}

				return s_Instance;
			}
		}

		public void transitionWithDelegate(TransitionKitDelegate transitionKitDelegate)
		{
			int next = transitionKitDelegate.nextScene;
			if (next >= 0 && !SceneManager.GetSceneByBuildIndex(next).isLoaded)
				SceneManager.LoadScene(next);
		}
	}
}
