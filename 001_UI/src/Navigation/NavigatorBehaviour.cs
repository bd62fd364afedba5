/*
 * Base asset for transition steps. Navigator drives Transite, and a null result counts as already
 * finished.
 */
using UnityEngine;
using System.Collections;

namespace Navigation
{
	public class NavigatorBehaviour : ScriptableObject 
	{
		[SerializeField , HideInInspector]
		internal State m_State = null;

		protected virtual void OnEnter() {}
		protected internal virtual IEnumerator Transite() {return null;}
		protected virtual void OnExit() {}
	}
}
