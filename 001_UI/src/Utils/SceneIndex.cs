/*
 * Serializable holder for a scene build index, edited in the Inspector.
 */
using UnityEngine;

namespace Utils
{
	[System.Serializable]
	public class SceneIndex
	{
		public int value = 0;
	}
}
