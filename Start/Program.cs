/*
 * Drives the game headlessly from standard input. Main makes sure a server answers on port 1508,
 * registers the two scenes and loads scene 0. It then steps the engine in real time while a
 * background thread queues typed lines. Between frames, the loop hands one queued line to Run,
 * which dispatches on the first word; Find and Child resolve the slash-separated object paths that
 * most commands take. A wait delays the next line without pausing frames, and the loop ends on
 * quit or when input has ended and no line is queued.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// The start: plays the engine's part. Starts the game-server stand-in when nothing answers on
	/// the Local target, gives the scene stand-in the game's two scenes, loads scene 0 and runs
	/// frames in real time, reading typed commands from standard input between frames.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The reader thread fills this queue and the main loop drains it, so a concurrent queue
		/// carries lines between the two threads.
		/// </summary>
		static readonly ConcurrentQueue<string> s_Lines = new ConcurrentQueue<string>();
		static bool s_InputEnded;

		public static int Main(string[] args)
		{
			// Kept so that a server started here is stopped when the loop ends; null means another
			// process already answers.
			var server = EnsureServer();
			GameScenes.Register();
			SceneManager.LoadScene(0);

			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					s_Lines.Enqueue(line);
				}
				s_InputEnded = true;
			});
			reader.IsBackground = true;
			reader.Start();

			var clock = Stopwatch.StartNew();
			double last = 0, waitUntil = 0;
			while (!Engine.quitRequested)
			{
				double now = clock.Elapsed.TotalSeconds;
				// The step is the real time since the last frame, capped at 0.1 s, so a slow
				// command advances the game at most a tenth of a second.
				Engine.Step((float)Math.Min(now - last, 0.1));
				last = now;
				// For example, 'wait 2' run at 10 s holds the next line until 12 s while frames
				// keep stepping.
				if (now >= waitUntil)
				{
					string line;
					if (s_Lines.TryDequeue(out line))
					{
						waitUntil = now + Run(line.Trim());
					}
					else if (s_InputEnded)
					{
						break;
					}
				}
				Thread.Sleep(15);
			}
			if (server != null)
			{
				server.Stop();
			}
			return 0;
		}

		/// <summary>
		/// Starts the game-server stand-in in this process when nothing answers on localhost:1508
		/// (the code's default target, Local).
		/// </summary>
		public static GameServer.Server EnsureServer()
		{
			try
			{
				using (var probe = new TcpClient())
				{
					probe.Connect("localhost", 1508);
					return null;
				}
			}
			catch (SocketException)
			{
				var server = new GameServer.Server(1508);
				server.Start();
				return server;
			}
		}

		/// <summary>
		/// Runs one typed command; gives the seconds to wait before the next one.
		/// </summary>
		public static float Run(string line)
		{
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return 0;
			}
			// Only the first space splits, so 'call A/B UI.X.Open' gives command 'call' and leaves
			// the rest whole.
			string[] parts = line.Split(new[] { ' ' }, 2);
			string rest = parts.Length > 1 ? parts[1].Trim() : "";
			try
			{
				switch (parts[0])
				{
					case "click": Click(Find(rest)); break;
					case "call": Call(rest); break;
					case "tap": Tap(Find(rest)); break;
					case "type": Type(rest); break;
					case "toggle": Toggle(rest); break;
					case "press": Gui.Press(rest); break;
					case "key": Keys.Release((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
					case "focus": Engine.SendFocus(rest == "on"); break;
					case "pause": Engine.SendPause(rest == "on"); break;
					case "wait": return float.Parse(rest, CultureInfo.InvariantCulture);
					case "show": Show(rest); break;
					case "quit": Application.Quit(); break;
					default: Console.WriteLine("unknown command: " + parts[0]); break;
				}
			}
			catch (Exception e)
			{
				// A called method's own exception (and where it came from), not the reflection wrapper's.
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				// Prints the command with the first two lines of the exception text, and the
				// script carries on.
				Console.WriteLine(parts[0] + ": " + string.Join(" ", inner.ToString().Split('\n').Take(2)).Replace("\r", ""));
			}
			return 0;
		}

		static GameObject Find(string path)
		{
			string[] names = path.Split('/');
			// Active top-level objects first, then closed ones (a button wired in the scene still reaches them).
			foreach (var root in Engine.roots.OrderBy(g => !g.activeSelf).Select(g => g.transform).Where(t => t.name == names[0]))
			{
				// Walks this root segment by segment; a missing segment makes the result null, and
				// the next root of that name is tried.
				Transform found = root;
				foreach (string name in names.Skip(1))
				{
					found = found == null ? null : Child(found, name);
				}
				if (found != null)
				{
					return found.gameObject;
				}
			}
			throw new ArgumentException("no object at " + path);
		}

		// NAME, or NAME[N]: the Nth (0-based) child of that name, as the rows that a list instantiates share one name.
		static Transform Child(Transform parent, string name)
		{
			Match nth = Regex.Match(name, @"^(.*)\[(\d+)\]$");
			if (!nth.Success)
			{
				return parent.Find(name);
			}
			// Looks among direct children only: 'row[2]' is the third child named row, and an
			// index past the end gives null.
			return parent.Cast<Transform>().Where(t => t.name == nth.Groups[1].Value).ElementAtOrDefault(int.Parse(nth.Groups[2].Value));
		}

		static void Click(GameObject target)
		{
			var button = target.GetComponent<Button>();
			// Reports instead of invoking when a real tap could not reach the button.
			if (button == null || !target.activeInHierarchy || !button.interactable || EventSystem.current == null || !EventSystem.current.enabled)
			{
				Console.WriteLine("click: " + target.name + " is not an active, interactable button");
				return;
			}
			button.onClick.Invoke();
		}

		static void Tap(GameObject target)
		{
			var pointer = new PointerEventData(EventSystem.current);
			// Sends down, the OnFingerDown message, up, then click, so handlers for any of these
			// fire in that order.
			ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerDownHandler);
			target.SendMessage("OnFingerDown", new FingerDownEvent(), SendMessageOptions.DontRequireReceiver);
			ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);
		}

		static void Call(string rest)
		{
			// call PATH Component.Method [ARG]: what a button wired in the scene would call.
			string[] words = rest.Split(new[] { ' ' }, 3);
			GameObject target = Find(words[0]);
			// LastIndexOf keeps namespaces in the type: 'UI.CheatScreen.Open' gives type
			// 'UI.CheatScreen' and method 'Open'.
			int dot = words[1].LastIndexOf('.');
			string typeName = words[1].Substring(0, dot), methodName = words[1].Substring(dot + 1);
			Component component = target.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == typeName || c.GetType().FullName == typeName);
			if (component == null)
			{
				throw new ArgumentException(target.name + " has no " + typeName);
			}
			// The method is picked by name and parameter count; First throws when none fits, and
			// Run reports it.
			int arguments = words.Length > 2 ? 1 : 0;
			MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.First(m => m.Name == methodName && m.GetParameters().Length == arguments);
			object[] values = arguments == 0 ? new object[0] : new[] { Convert(words[2], method.GetParameters()[0].ParameterType) };
			method.Invoke(component, values);
		}

		static object Convert(string text, System.Type type)
		{
			if (type.IsEnum)
			{
				// Enum names match case-insensitively; other values use the invariant culture, so
				// '1.5' parses the same everywhere.
				return Enum.Parse(type, text, true);
			}
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		static void Type(string rest)
		{
			string[] words = rest.Split(new[] { ' ' }, 2);
			var field = Find(words[0]).GetComponent<InputField>();
			field.text = words.Length > 1 ? words[1] : "";
			// Raising onEndEdit runs what the field does when a user finishes typing.
			field.onEndEdit.Invoke(field.text);
		}

		static void Toggle(string rest)
		{
			string[] words = rest.Split(' ');
			Find(words[0]).GetComponent<UnityEngine.UI.Toggle>().isOn = words[1] == "on";
		}

		static void Show(string path)
		{
			if (path.Length > 0)
			{
				Print(Find(path).transform, 0);
				return;
			}
			foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
			{
				Print(root, 0);
			}
		}

		static void Print(Transform node, int depth)
		{
			// Inactive objects and their whole subtrees are left out.
			if (!node.gameObject.activeInHierarchy)
			{
				return;
			}
			string text = null;
			var label = node.GetComponent<Text>();
			var tmp = node.GetComponent<TMPro.TMP_Text>();
			if (label != null) text = label.text;
			else if (tmp != null) text = tmp.text;
			// The indent is two spaces per depth, and a label's text follows the name with line
			// breaks flattened.
			Console.WriteLine(new string(' ', depth * 2) + node.name + (string.IsNullOrEmpty(text) ? "" : ": " + text.Replace("\n", " ")));
			for (int i = 0; i < node.childCount; i++)
			{
				Print(node.GetChild(i), depth + 1);
			}
		}
	}
}
