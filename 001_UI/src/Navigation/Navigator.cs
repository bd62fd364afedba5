/*
 * Runs a layered state machine from a NavigatorController asset. Awake builds one StatesHash per
 * layer, indexed in the same order as the controller's layers, with each starting at its layer's
 * root. GoTo only queues a transition out of the current state. Update then starts a coroutine for
 * each layer that has a queued transition and is not already busy. That coroutine steps through
 * the transition's behaviours before making the target state current.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Navigation
{
	public class Navigator : MonoBehaviour 
	{
		[SerializeField]
		private NavigatorController m_Controller = null;

		// hash with the Layer states
		[System.Serializable]
		private class StatesHash : Dictionary<string, State>
		{
			/// <summary>
			/// Per-layer runtime state: current state, queued transition, busy flag and a stack of
			/// visited states.
			/// </summary>
			internal State m_Current = null;
			internal Transition m_Transition = null;
			internal bool m_Processing = false;
			internal StateStack m_Breadcrumbs = new StateStack ();
			public StatesHash() : base() {}
			public StatesHash(int capacity) : base(capacity) {}
		}

		[System.Serializable]
		private class StateStack : Stack<State> 
		{

		}

		private List<StatesHash> m_RuntimeHashes = new List<StatesHash>();

		private void Awake() 
		{
			if (m_Controller) 
			{
				m_RuntimeHashes = new List<StatesHash> (m_Controller.layers.Count);
				for(int i=0; i<m_Controller.layers.Count; i++)
				{
					var states = m_Controller.layers[i].m_States;

					StatesHash hash = new StatesHash(m_Controller.layers[i].m_States.Count);
					hash.m_Current = m_Controller.layers[i].m_Root;

					// Dictionary.Add throws on a duplicate key, so two states with the same name
					// in one layer stop Awake.
					for(int s=0; s<states.Count; s++)
						hash.Add(states[s].name, states[s]);

					m_RuntimeHashes.Add(hash);

					m_RuntimeHashes[i].m_Breadcrumbs.Push(m_Controller.layers[i].m_Root);
				}
			}
		}
			
		// returns the current state name
		public string GetCurrentState(int layer)
		{
			// An out-of-range layer index returns null instead of throwing.
			if (layer < 0 || layer > (m_Controller.layers.Count - 1))
				return null;

			return m_RuntimeHashes[layer].m_Current.name;
		}

		// goes to a specified state in a layer
		public void GoTo(int layer, string state)
		{
			if (layer < 0 || layer > (m_Controller.layers.Count - 1))
				return;

			StatesHash hash = m_RuntimeHashes [layer];
			int t = -1;
			// Only transitions leaving the current state are searched, and the first whose target
			// name matches wins. Null transitions or targets are skipped, and an unmatched name
			// queues nothing.
			for (int i = 0; i < hash.m_Current.transitions.Count; i++) 
			{
				Transition tr = hash.m_Current.transitions [i];
				if (tr && tr.target && (tr.target.name == state)) {
					t = i;
					break;
				}
			}

			if (t == -1)
				return;

			hash.m_Transition = hash.m_Current.transitions [t];
		}

		private void Update()
		{
			for (int l = 0; l < m_RuntimeHashes.Count; l++)
			{
				StatesHash hash = m_RuntimeHashes [l];
				// m_Processing stops a second coroutine from starting on a layer while its first
				// one is still running.
				if (!hash.m_Processing && hash.m_Transition) {
					StartCoroutine (ProcessLayerTransition (hash));
				}
			}
		}

		// runs every behaviour of the pending transition, then moves to its target state
		private IEnumerator ProcessLayerTransition(StatesHash hash)
		{
			hash.m_Processing = true;
			Transition t = hash.m_Transition;
			// Iterate through every behaviour set
			IEnumerator[] behaviours = new IEnumerator[t.behaviours.Count];
			// A slot stays null for a missing behaviour or one whose Transite returns null, and
			// such a slot counts as finished at once.
			for (int i = 0; i < t.behaviours.Count; ++i) {
				if (!t.behaviours [i])
					continue;
				behaviours[i] = t.behaviours [i].Transite ();
			}

			int acum = 0;
			do
			{
				acum = 0;
				for(int i = 0; i<behaviours.Length; i++)
				{
					if (behaviours [i] == null)
					{
						acum++;
						continue;
					}
					// Each live behaviour advances one step per pass, and its yielded value goes
					// to Unity, so the behaviours run interleaved. A finished behaviour is nulled
					// here but only counted on the next pass. For example, with two behaviours
					// that each yield once: pass one yields both, pass two nulls both, and pass
					// three counts 2 and exits.
					if (behaviours [i].MoveNext ()) 
					{
						yield return behaviours [i].Current;
					}
					else
					{
						behaviours[i] = null;
					}
				}
				yield return null;
			}while(acum < behaviours.Length);

			// The target becomes current only after every behaviour ends; clearing m_Transition
			// leaves Update waiting for the next GoTo.
			hash.m_Current = t.target;
			hash.m_Processing = false;

			hash.m_Transition = null;
		}
	}
}
