// The engine stand-in's own API (namespace UnityEngine.StandIn), driven by the start and the tests:
// Engine runs frames of the loop; Scenes registers the scenes that SceneManager builds.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		static float s_FixedAccumulator;
		internal static bool s_InFrame;

		public static event Action<float> physicsStep;
		public static event Action frameEnded;
		public static bool quitRequested { get; private set; }

		// One frame: time; pending scene loads; Start; fixed steps; Update and coroutines; Invoke;
		// LateUpdate; OnGUI; frameEnded; WaitForEndOfFrame coroutines; delayed Destroy.
		public static void Step(float deltaTime)
		{
			s_InFrame = true;
			try
			{
				Time.s_UnscaledDeltaTime = deltaTime;
				Time.s_DeltaTime = deltaTime * Time.timeScale;
				Time.s_Time += Time.s_DeltaTime;
				Time.s_FrameCount++;
				SceneBuilder.RunPending();
				World.StartPending();
				s_FixedAccumulator += Time.s_DeltaTime;
				float step = Time.fixedDeltaTime;
				// Fixed steps catch up with no cap: Step(1f) with the default 0.02 runs about 50
				// FixedUpdates, where Unity limits a frame's catch-up through
				// Time.maximumDeltaTime.
				while (step > 0f && s_FixedAccumulator >= step - 1e-6f)
				{
					s_FixedAccumulator -= step;
					Time.s_FixedTime += step;
					Time.s_InFixedStep = true;
					World.SendEach("FixedUpdate");
					Raise(physicsStep, step);
					Time.s_InFixedStep = false;
				}
				World.SendEach("Update");
				World.RunCoroutines(false);
				World.RunInvokes();
				World.SendEach("LateUpdate");
				World.SendEach("OnGUI");
				Raise(frameEnded);
				World.RunCoroutines(true);
				World.RunDestroys();
			}
			finally
			{
				Time.s_InFixedStep = false;
				s_InFrame = false;
			}
		}

		static void Raise(Action<float> handlers, float value)
		{
			if (handlers == null)
				return;
			foreach (Action<float> h in handlers.GetInvocationList())
			{
				try
				{
					h(value);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		static void Raise(Action handlers)
		{
			if (handlers == null)
				return;
			foreach (Action h in handlers.GetInvocationList())
			{
				try
				{
					h();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		public static bool RunUntil(Func<bool> condition, float timeoutSeconds, float dt = 1f / 30f)
		{
			float end = Time.s_Time + timeoutSeconds;
			if (condition())
				return true;
			while (Time.s_Time < end - 1e-5f)
			{
				WWW.WaitForRequests(10000);
				Step(dt);
				if (condition())
					return true;
			}
			return false;
		}

		public static void RunFor(float seconds, float dt = 1f / 30f)
		{
			float end = Time.s_Time + seconds;
			while (Time.s_Time < end - 1e-5f)
			{
				WWW.WaitForRequests(10000);
				Step(dt);
			}
		}

		public static void Reset()
		{
			World.Clear();
			SceneBuilder.Clear();
			Time.s_Time = 0f;
			Time.s_DeltaTime = 0f;
			Time.s_UnscaledDeltaTime = 0f;
			Time.s_FixedTime = 0f;
			Time.s_FrameCount = 0;
			Time.fixedDeltaTime = 0.02f;
			Time.timeScale = 1f;
			s_FixedAccumulator = 0f;
			PlayerPrefs.ClearCache();
			Application.ResetPaths();
			quitRequested = false;
		}

		public static void SendFocus(bool focus) { World.SendToAll("OnApplicationFocus", focus); }
		public static void SendPause(bool pause) { World.SendToAll("OnApplicationPause", pause); }
		// The top-level objects of the loaded scenes, active or not (the start's paths begin at them).
		public static GameObject[] roots { get { return World.roots.ToArray(); } }

		// Application.Quit: OnApplicationQuit to every live behaviour, PlayerPrefs saved, then the flag.
		internal static void Quit()
		{
			World.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
			quitRequested = true;
		}
	}

	public static class Scenes
	{
		public static void Register(int buildIndex, Type[] roots, Action setup = null)
		{
			SceneBuilder.s_Scenes[buildIndex] = new KeyValuePair<Type[], Action>(roots, setup);
		}

		// A prefab the start builds: an asset outside the running world (children parented to it
		// become assets too); Instantiate gives live clones.
		public static GameObject Prefab(string name)
		{
			return new GameObject(name, true);
		}
	}

	// The scene stand-in (DESIGN.md, "The scene stand-in").
	internal static class SceneBuilder
	{
		internal static readonly Dictionary<int, KeyValuePair<Type[], Action>> s_Scenes = new Dictionary<int, KeyValuePair<Type[], Action>>();
		static readonly List<(int index, bool additive, AsyncOperation op)> s_Pending = new List<(int, bool, AsyncOperation)>();
		internal static readonly HashSet<int> s_Loaded = new HashSet<int>();
		static bool s_RanInitializers;
		static bool s_Loading;

		internal static void Clear()
		{
			s_Scenes.Clear();
			s_Loaded.Clear();
			s_Pending.Clear();
			s_RanInitializers = false;
			s_Loading = false;
		}

		// A load asked for during a frame (or during another load) happens at the start of the next frame.
		internal static void Request(int index, bool additive, AsyncOperation op)
		{
			// Outside a frame the scene is built at once, before LoadScene returns, while Unity's
			// LoadScene always finishes in a later frame.
			if (Engine.s_InFrame || s_Loading)
				s_Pending.Add((index, additive, op));
			else
				Load(index, additive, op);
		}

		internal static void RunPending()
		{
			var pending = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (var p in pending)
				Load(p.index, p.additive, p.op);
		}

		static void Load(int index, bool additive, AsyncOperation op)
		{
			s_Loading = true;
			try
			{
				Build(index, additive, op);
			}
			finally
			{
				s_Loading = false;
			}
		}

		static void Build(int index, bool additive, AsyncOperation op)
		{
			if (!s_Scenes.TryGetValue(index, out var scene))
			{
				Debug.LogError("Scene with build index " + index + " couldn't be loaded: it is not registered (UnityEngine.StandIn.Scenes.Register).");
				op?.Finish();
				return;
			}
			if (!additive)
			{
				foreach (GameObject root in World.roots.ToArray())
					if (!root.m_DontDestroy)
						World.DestroyNow(root);
				World.activeScene = index;
				s_Loaded.Clear();
			}
			else if (World.activeScene < 0)
				World.activeScene = index;
			s_Loaded.Add(index);
			List<GameObject> created = new List<GameObject>();
			World.suspend++;
			try
			{
				List<Component> components = new List<Component>();
				foreach (Type type in scene.Key)
				{
					GameObject go = new GameObject(type.Name);
					created.Add(go);
					components.Add(go.AddComponent(type));
				}
				foreach (Component c in components)
					Fill(c, c.gameObject, 0, new HashSet<Type>(), true);
				scene.Value?.Invoke();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				World.suspend--;
			}
			World.SceneOrder(created);
			foreach (GameObject go in created)
				World.RefreshTree(go);
			World.RefreshAll();
			op?.Finish();
			if (!s_RanInitializers)
			{
				s_RanInitializers = true;
				RunInitializers();
			}
		}

		// Every null serialized field (public or [SerializeField], not static/const/readonly) of the
		// game's types, walking base classes, filled as a scene would hold it.
		static void Fill(object target, GameObject owner, int depth, HashSet<Type> path, bool sceneRefs)
		{
			for (Type t = target.GetType(); t != null && t != typeof(object) && !World.IsEngineType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!World.IsSerialized(f) || f.GetValue(target) != null)
						continue;
					object value = Make(f.FieldType, f.Name, owner, depth, path, sceneRefs);
					if (value != null)
						f.SetValue(target, value);
				}
			}
		}

		internal static void FillAsset(ScriptableObject asset) { Fill(asset, null, 0, new HashSet<Type>(), false); }

		static object Make(Type type, string name, GameObject owner, int depth, HashSet<Type> path, bool sceneRefs)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (type == typeof(GameObject))
				return sceneRefs ? NewChild(owner, name) : null;
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (!sceneRefs || type.IsAbstract)
					return null;
				if (World.IsEngineType(type))
				{
					GameObject child = NewChild(owner, name);
					return typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type);
				}
				foreach (Object o in World.Find(type, true))
					if (o.GetType() == type)
						return o;
				GameObject holder = NewChild(owner, name);
				Component c = holder.AddComponent(type);
				Fill(c, holder, 0, new HashSet<Type>(), true);
				return c;
			}
			if (typeof(Object).IsAssignableFrom(type))
				return Resources.Placeholder(type, name);
			if (depth < 8 && !path.Contains(type) && World.IsSerializableClass(type))
			{
				object instance = World.NewInstance(type);
				path.Add(type);
				Fill(instance, owner, depth + 1, path, sceneRefs);
				path.Remove(type);
				return instance;
			}
			return null;
		}

		static GameObject NewChild(GameObject owner, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(owner.transform, false);
			return go;
		}

		// [RuntimeInitializeOnLoadMethod] static methods of the loaded assemblies that use the engine.
		static void RunInitializers()
		{
			string engine = typeof(Object).Assembly.GetName().Name;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly != typeof(Object).Assembly && !Array.Exists(assembly.GetReferencedAssemblies(), n => n.Name == engine))
					continue;
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type type in types)
				{
					if (type == null || type.IsGenericTypeDefinition)
						continue;
					foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) || m.GetParameters().Length != 0)
							continue;
						try
						{
							m.Invoke(null, null);
						}
						catch (TargetInvocationException e)
						{
							Debug.LogException(e.InnerException);
						}
					}
				}
			}
		}
	}
}
