/*
 * Serialized asset for one navigation layer: its root state and every state it holds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Navigation
{
	internal class Layer : ScriptableObject
	{
		[SerializeField]
		internal State m_Root;

		[SerializeField]
		internal List<State> m_States = new List<State> ();

		internal Vector2 m_Scroll = Vector2.zero;
	}
}
