/*
 * A node in a layer's graph, holding its editor rectangle, its owning layer and its outgoing
 * transitions. Navigator.GoTo searches those transitions by target name.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Navigation
{
	internal class State : ScriptableObject
	{
		[SerializeField]
		private Rect m_Position = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

		[SerializeField]
		private Layer m_Layer = null;


		[SerializeField]
		private List<Transition> m_Transitions = new List<Transition> ();

		public Rect position
		{
			get { return m_Position; }
			set { m_Position = value; }
		}

		public List<Transition> transitions
		{
			get { return m_Transitions; }
		}

		public Layer layer	
		{
			get { return m_Layer; }
			set { m_Layer = value; }
		}

		/// <summary>
		/// Compares by reference, so this is true only for that exact State asset, not for another
		/// state with the same name.
		/// </summary>
		public bool Connects(State target)
		{
			return m_Transitions.Find (t => {return t.target == target;}) != null;
		}

		public List<Layer> syncLayers = new List<Layer>();
		public List<State> syncStates = new List<State>();
	}
}
