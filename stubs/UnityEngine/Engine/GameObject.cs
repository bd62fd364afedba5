// Stand-in for the engine's GameObject (a working replacement: components, hierarchy through its
// Transform, activation with the lifecycle messages, Find, SendMessage).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_Components = new List<Component>();
		[NonSerialized] internal bool m_ActiveSelf = true;
		// An asset (a Resources placeholder or what it holds) is outside the running world.
		[NonSerialized] internal bool m_IsAsset;
		[NonSerialized] internal bool m_DontDestroy;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			m_Name = name;
			m_IsAsset = asset;
			// Every object starts with a RectTransform, unlike Unity, where only UI objects have
			// one, so GetComponent<RectTransform>() finds one on any object here.
			AddComponent(typeof(RectTransform));
			if (!asset)
				World.AddRoot(this);
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf || m_Dying || m_IsAsset || m_Destroyed)
					return false;
				Transform parent = transform.m_Parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			World.RefreshTree(this);
		}

		/// <summary>
		/// This is a plain string comparison, so a tag that is not defined just gives false, with
		/// no error logged as Unity does.
		/// </summary>
		public bool CompareTag(string value) { return tag == value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type) && m_Components.Count > 0)
				return transform;
			Component c = (Component)World.NewInstance(type);
			c.m_GameObject = this;
			m_Components.Add(c);
			World.Attach(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_Components)
				if (c is T t)
					found.Add(t);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy && !go.m_IsAsset)
				return;
			foreach (Component c in go.m_Components)
				if (c is T t)
					found.Add(t);
			foreach (Transform child in go.transform.m_Children)
				Collect(child.gameObject, includeInactive, found);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.m_Parent)
			{
				if (!t.gameObject.activeInHierarchy && !m_IsAsset)
					continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour b && !b.m_Destroyed)
					received |= World.SendWithArg(b, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// A name, or a hierarchy path ("Root/Child/Grandchild"); active objects only.
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			bool rooted = name[0] == '/';
			string path = name.TrimStart('/');
			foreach (GameObject root in World.roots)
			{
				GameObject found = FindUnder(root, path, rooted);
				if (found != null)
					return found;
			}
			return null;
		}

		static GameObject FindUnder(GameObject go, string path, bool rootOnly)
		{
			if (!go.activeInHierarchy)
				return null;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			if (go.name == first)
			{
				if (slash < 0)
					return go;
				Transform t = go.transform.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			if (!rootOnly)
			{
				foreach (Transform child in go.transform.m_Children.ToArray())
				{
					GameObject found = FindUnder(child.gameObject, path, false);
					if (found != null)
						return found;
				}
			}
			return null;
		}
	}
}
