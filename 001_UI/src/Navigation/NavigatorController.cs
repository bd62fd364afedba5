/*
 * Asset listing the layers from which Navigator builds its per-layer runtime state in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Navigation
{
	[CreateAssetMenu]
	public class NavigatorController : ScriptableObject 
	{
		[SerializeField]
		private List<Layer> m_Layers = new List<Layer>();

		internal List<Layer> layers
		{
			get { return m_Layers; }
		}
	}
}
