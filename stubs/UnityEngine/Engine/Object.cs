// Stand-in for the engine's Object, ScriptableObject and TextAsset (a working replacement: lifetime
// with the engine's null check, Destroy at the end of the frame, Instantiate, Find).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;

		[NonSerialized] internal int m_Id = NextId();
		[NonSerialized] internal string m_Name = "";
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal bool m_Dying;

		internal static int NextId() { return ++s_NextId; }

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		public int GetInstanceID() { return m_Id; }

		internal bool alive { get { return !m_Destroyed; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && o.alive; }

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b))
				return true;
			bool aNull = ReferenceEquals(a, null) || !a.alive;
			bool bNull = ReferenceEquals(b, null) || !b.alive;
			return aNull && bNull;
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (other == null)
				return !alive;
			return other is Object o && this == o;
		}

		public override int GetHashCode() { return m_Id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (obj)
				World.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj)
				World.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go)
				go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in World.Find(type, false))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in FindObjectsOfType(typeof(T)))
				found.Add((T)o);
			return found.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(World.Find(type, false)).ToArray(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)World.Clone(original, null, false, null, null); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)World.Clone(original, null, false, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)World.Clone(original, parent, worldPositionStays, null, null);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)World.NewInstance(type);
			so.name = "";
			World.SendRaw(so, "Awake");
			World.SendRaw(so, "OnEnable");
			return so;
		}
	}

	public class TextAsset : Object
	{
		string m_Text;
		byte[] m_Bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Text = text; }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text { get { return m_Text ??= System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes ??= System.Text.Encoding.UTF8.GetBytes(m_Text); } }
		public override string ToString() { return text; }
	}
}
