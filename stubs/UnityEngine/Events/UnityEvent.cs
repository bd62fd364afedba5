// Stand-in for the engine's UnityEngine.Events: a working replacement (listeners are kept in
// order and called by Invoke).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		readonly List<Delegate> m_Listeners = new List<Delegate>();

		protected void Add(Delegate call)
		{
			if (call != null)
			{
				m_Listeners.Add(call);
			}
		}

		protected void Remove(Delegate call)
		{
			m_Listeners.RemoveAll(d => d.Equals(call));
		}

		// A copy, so listeners may add or remove listeners while the event runs.
		protected Delegate[] listeners
		{
			get { return m_Listeners.ToArray(); }
		}

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			Remove(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in listeners)
			{
				call();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			Remove(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners)
			{
				call(arg0);
			}
		}
	}
}
