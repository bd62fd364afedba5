/*
 * An edge between two states. It carries the behaviours that Navigator steps together before
 * switching the layer's current state to target.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Navigation
{
	internal class Transition : ScriptableObject
	{
		[SerializeField]
		private State m_Source = null;

		[SerializeField]
		private State m_Target= null;

		[SerializeField]
		private List<NavigatorBehaviour> m_Behaviours;
		public List<NavigatorBehaviour> behaviours
		{
			get { return m_Behaviours; }
		}

		public State target
		{
			get { return m_Target; }
			set { m_Target = value; }
		}

		public State source	
		{
			get { return m_Source; }
			set { m_Source = value; }
		}
	}
}
