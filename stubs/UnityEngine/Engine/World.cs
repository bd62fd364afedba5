// Part of the engine stand-in (a working replacement): the one process-wide world behind Object,
// GameObject and MonoBehaviour: roots, lifecycle messages by reflection, coroutines, Invoke,
// delayed Destroy and Instantiate's cloning.
#pragma warning disable SYSLIB0050 // IsNotSerialized / IsSerializable: the marks the engine's serializer reads
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
	internal static class World
	{
		const BindingFlags k_Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public float time;
			public float rate;
		}

		internal static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		// While above zero (a scene or a clone being built) no lifecycle message is sent.
		internal static int suspend;
		internal static int activeScene = -1;

		internal static object NewInstance(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return RuntimeHelpers.GetUninitializedObject(type);
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		internal static bool IsEngineType(Type type)
		{
			return type.Assembly == typeof(Object).Assembly || type.Assembly.GetName().Name == "Plugins";
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		#region Roots and lifecycle

		internal static void AddRoot(GameObject go)
		{
			if (!roots.Contains(go))
				roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

		internal static List<Transform> RootTransforms(GameObject go)
		{
			List<Transform> list = new List<Transform>();
			if (go.m_IsAsset)
				list.Add(go.transform);
			foreach (GameObject root in roots)
				list.Add(root.transform);
			return list;
		}

		internal static void SetRootIndex(GameObject go, int index)
		{
			if (roots.Remove(go))
				roots.Insert(Mathf.Clamp(index, 0, roots.Count), go);
		}

		internal static void Attach(Component c)
		{
			if (c is MonoBehaviour b && !c.m_GameObject.m_IsAsset)
				s_Behaviours.Add(b);
			Refresh(c);
		}

		internal static void SetAsset(GameObject go, bool asset)
		{
			go.m_IsAsset = asset;
			foreach (Component c in go.m_Components)
			{
				if (c is MonoBehaviour b)
				{
					if (asset)
						s_Behaviours.Remove(b);
					else if (!s_Behaviours.Contains(b))
						s_Behaviours.Add(b);
				}
			}
			foreach (Transform child in go.transform.m_Children)
				SetAsset(child.gameObject, asset);
		}

		// Brings a behaviour's state in line with its object: Awake once the object is active, then
		// OnEnable / OnDisable as (active and enabled) changes; deactivation stops its coroutines.
		internal static void Refresh(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (suspend > 0 || b == null || b.m_Destroyed)
				return;
			GameObject go = b.m_GameObject;
			if (!b.m_Awoken)
			{
				if (!go.activeInHierarchy || b.m_Dying)
					return;
				b.m_Awoken = true;
				Send(b, "Awake");
				if (b.m_Destroyed)
					return;
			}
			bool live = go.activeInHierarchy;
			bool want = live && b.m_Enabled && !b.m_Dying;
			if (want != b.m_Active)
			{
				b.m_Active = want;
				Send(b, want ? "OnEnable" : "OnDisable");
			}
			if (!live)
				StopCoroutines(b, co => true);
		}

		internal static void RefreshTree(GameObject go)
		{
			if (suspend > 0)
				return;
			foreach (Component c in go.m_Components.ToArray())
				Refresh(c);
			foreach (Transform child in go.transform.m_Children.ToArray())
				RefreshTree(child.gameObject);
		}

		// A loaded scene's behaviours start in hierarchy order (roots in order, depth first), as
		// they stand in the scene.
		internal static void SceneOrder(IEnumerable<GameObject> roots)
		{
			List<MonoBehaviour> ordered = new List<MonoBehaviour>();
			foreach (GameObject root in roots)
				ordered.AddRange(root.GetComponentsInChildren<MonoBehaviour>(true));
			s_Behaviours.RemoveAll(ordered.Contains);
			s_Behaviours.AddRange(ordered);
		}

		internal static void RefreshAll()
		{
			foreach (GameObject root in roots.ToArray())
				RefreshTree(root);
		}

		// Every live object (and component) of the type, roots in order, depth first.
		internal static IEnumerable<Object> Find(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject root in roots.ToArray())
				Collect(root, type, includeInactive, found);
			return found;
		}

		static void Collect(GameObject go, Type type, bool includeInactive, List<Object> found)
		{
			if (go.m_Dying || go.m_Destroyed || (!includeInactive && !go.activeInHierarchy))
				return;
			if (type.IsInstanceOfType(go))
				found.Add(go);
			foreach (Component c in go.m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Dying)
					found.Add(c);
			foreach (Transform child in go.transform.m_Children)
				Collect(child.gameObject, type, includeInactive, found);
		}

		#endregion

		#region Messages

		// The most derived method of that name, on any access level; args: 0 none, 1 one parameter.
		static MethodInfo FindMethod(Type type, string name, int args)
		{
			if (s_Methods.TryGetValue((type, name, args), out MethodInfo found))
				return found;
			for (Type t = type; t != null && found == null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(k_Declared))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == args)
						found = m;
			s_Methods[(type, name, args)] = found;
			return found;
		}

		static void Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour b)
					b.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
		}

		internal static bool Send(MonoBehaviour b, string name) { return SendRaw(b, name); }

		internal static bool SendRaw(object target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 0);
			if (m == null)
				return false;
			Call(target, m, null);
			return true;
		}

		// SendMessage's rule: a one-parameter method taking the value, else a parameterless one.
		internal static bool SendWithArg(MonoBehaviour b, string name, object value)
		{
			MethodInfo one = FindMethod(b.GetType(), name, 1);
			if (one != null)
			{
				Type p = one.GetParameters()[0].ParameterType;
				if (value == null ? !p.IsValueType : p.IsInstanceOfType(value))
				{
					Call(b, one, new[] { value });
					return true;
				}
			}
			if (value == null || one == null)
				return SendRaw(b, name);
			return false;
		}

		internal static IEnumerator CallForEnumerator(MonoBehaviour b, string name, object value)
		{
			MethodInfo m = FindMethod(b.GetType(), name, value == null ? 0 : 1) ?? FindMethod(b.GetType(), name, 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
				return null;
			try
			{
				return (IEnumerator)m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void SendToAll(string name, object value)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Active && !b.m_Destroyed)
					SendWithArg(b, name, value);
		}

		static void EnsureStarted(MonoBehaviour b)
		{
			if (b.m_Started)
				return;
			b.m_Started = true;
			Send(b, "Start");
		}

		internal static void StartPending()
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Active && !b.m_Destroyed)
					EnsureStarted(b);
		}

		// One per-frame message to every active and enabled behaviour, Start first where it is due.
		internal static void SendEach(string name)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (!b.m_Active || b.m_Destroyed)
					continue;
				EnsureStarted(b);
				if (b.m_Active && !b.m_Destroyed)
				{
					MethodInfo m = FindMethod(b.GetType(), name, 0);
					if (m != null)
						Call(b, m, null);
				}
			}
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_Owner = owner, m_Root = routine };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.m_Done)
					return;
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0)
					{
						Finish(co);
						// Whoever waits on this coroutine goes on in the same frame.
						foreach (Coroutine waiter in s_Coroutines.ToArray())
						{
							if (waiter.m_Wait == (object)co && !waiter.m_Done)
							{
								waiter.m_Wait = null;
								Advance(waiter);
							}
						}
					}
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				co.m_Wait = yielded;
				co.m_WaitFrame = Time.frameCount;
				if (yielded is WaitForSeconds wait)
					co.m_WaitUntil = Time.time + wait.m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object wait = co.m_Wait;
			if (wait is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (wait is WaitForSeconds)
				return Time.time >= co.m_WaitUntil - 1e-5f && Time.frameCount > co.m_WaitFrame;
			if (wait is Coroutine other)
				return other.m_Done;
			if (wait is AsyncOperation op)
				return op.isDone;
			return Time.frameCount > co.m_WaitFrame;
		}

		internal static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (!co.m_Done && Ready(co, endOfFrame))
				{
					co.m_Wait = null;
					Advance(co);
				}
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			s_Coroutines.Remove(co);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (co.m_Owner == (object)owner && match(co))
					Finish(co);
		}

		#endregion

		#region Invoke

		internal static void AddInvoke(MonoBehaviour b, string method, float time, float rate)
		{
			if (FindMethod(b.GetType(), method, 0) == null)
			{
				Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			s_Invokes.Add(new InvokeEntry { target = b, method = method, time = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour b, string method)
		{
			s_Invokes.RemoveAll(e => e.target == (object)b && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour b, string method)
		{
			return s_Invokes.Exists(e => e.target == (object)b && e.method == method);
		}

		internal static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.time > Time.time + 1e-5f || !s_Invokes.Contains(e))
					continue;
				if (e.target.m_Destroyed)
				{
					s_Invokes.Remove(e);
					continue;
				}
				if (e.rate < 0f)
					s_Invokes.Remove(e);
				else
					e.time += Math.Max(e.rate, 1e-4f);
				SendRaw(e.target, e.method);
			}
		}

		#endregion

		#region Destroy

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void RunDestroys()
		{
			foreach (var pair in s_Destroys.ToArray())
			{
				if (pair.Value <= Time.time + 1e-5f)
				{
					s_Destroys.Remove(pair);
					DestroyNow(pair.Key);
				}
			}
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed || obj.m_Dying)
				return;
			if (obj is GameObject go)
			{
				go.m_Dying = true;
				RefreshTree(go);
				SendDestroy(go);
				Transform parent = go.transform.m_Parent;
				if (parent != null)
					parent.m_Children.Remove(go.transform);
				else
					roots.Remove(go);
				Release(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component c)
			{
				c.m_Dying = true;
				Refresh(c);
				if (c is MonoBehaviour b && b.m_Awoken)
					Send(b, "OnDestroy");
				c.m_GameObject.m_Components.Remove(c);
				Release(c);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void SendDestroy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour b && b.m_Awoken)
					Send(b, "OnDestroy");
			foreach (Transform child in go.transform.m_Children.ToArray())
				SendDestroy(child.gameObject);
		}

		static void Release(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components)
				Release(c);
			foreach (Transform child in go.transform.m_Children)
				Release(child.gameObject);
		}

		static void Release(Component c)
		{
			c.m_Destroyed = true;
			if (c is MonoBehaviour b)
			{
				StopCoroutines(b, co => true);
				CancelInvoke(b, null);
			}
		}

		// A fresh world: everything destroyed (OnDisable/OnDestroy sent) and every list emptied.
		internal static void Clear()
		{
			suspend = 0;
			foreach (GameObject root in roots.ToArray())
				DestroyNow(root);
			roots.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			suspend = 0;
			activeScene = -1;
		}

		#endregion

		#region Instantiate

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component))
			{
				// The copy is a shallow copy of every field, serialized or not, so arrays, lists
				// and other reference fields are shared with the original. Unity makes this copy
				// through its serializer instead, which gives the clone its own copies of
				// serialized data and leaves other fields at their initial values.
				Object copy = (Object)s_MemberwiseClone.Invoke(original, null);
				copy.m_Id = Object.NextId();
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone;
			suspend++;
			try
			{
				clone = CloneTree(source, map);
				foreach (var pair in map)
					if (pair.Key is Component c)
						CopyFields(c, (Component)pair.Value, map);
				clone.m_Name = source.m_Name + "(Clone)";
				if (position.HasValue)
				{
					clone.transform.position = position.Value;
					clone.transform.rotation = rotation.Value;
				}
				if (parent != null)
					clone.transform.SetParent(parent, worldPositionStays);
			}
			finally
			{
				suspend--;
			}
			RefreshTree(clone);
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.m_Name);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			map[source.transform] = go.transform;
			for (int i = 1; i < source.m_Components.Count; i++)
				map[source.m_Components[i]] = go.AddComponent(source.m_Components[i].GetType());
			foreach (Transform child in source.transform.m_Children)
				CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		// Copies what the engine would serialize: the game's serialized fields, and every field of
		// the engine's own component types; references into the cloned hierarchy point at the clones.
		static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(k_Declared))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || (!engine && !IsSerialized(f)))
						continue;
					if (CopyValue(f.GetValue(source), map, 0, out object value))
						f.SetValue(target, value);
				}
			}
			if (source is Behaviour b)
				((Behaviour)target).m_Enabled = b.m_Enabled;
		}

		static bool CopyValue(object value, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = value;
			// A null field stays null in the clone. Unity's serializer has no null for arrays,
			// lists or serializable classes, so there the clone's field holds an empty array, an
			// empty list or a new instance instead.
			if (value == null || value is string || value.GetType().IsValueType)
				return true;
			if (value is Object o)
			{
				if (map.TryGetValue(o, out Object mapped))
					copy = mapped;
				return true;
			}
			Type type = value.GetType();
			if (value is Array array)
			{
				Array a = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					a.SetValue(CopyValue(array.GetValue(i), map, depth, out object e) ? e : array.GetValue(i), i);
				copy = a;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					list.Add(CopyValue(item, map, depth, out object e) ? e : item);
				copy = list;
				return true;
			}
			if (depth < 8 && IsSerializableClass(type))
			{
				// The copy takes the value's runtime type. Unity's default serializer goes by the
				// field's declared type, so there a derived instance held in a base-typed field
				// comes back as the base type, and its derived fields are lost.
				object inst = NewInstance(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(k_Declared))
						if (IsSerialized(f) && CopyValue(f.GetValue(value), map, depth + 1, out object v))
							f.SetValue(inst, v);
				copy = inst;
				return true;
			}
			return false;
		}

		// A [Serializable] class of the game or the engine (not one of .NET's own, not a delegate).
		internal static bool IsSerializableClass(Type type)
		{
			return type.IsClass && type.IsSerializable && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type)
				&& !typeof(Object).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly
				&& !type.Assembly.GetName().Name.StartsWith("System", StringComparison.Ordinal);
		}

		#endregion
	}
}
