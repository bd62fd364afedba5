// Stand-in for the engine's Resources (a working replacement for text files): reads
// <output>/001_UI/Resources/<path>.*; art and prefabs that are not there come back as blank
// placeholders named after the path.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".yml", ".md" };

		static string root { get { return Path.Combine(AppContext.BaseDirectory, "001_UI", "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string file = FindFile(path);
			if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
				return ReadText(file);
			if (type == typeof(Object) || type == typeof(TextAsset))
				return null;
			return Placeholder(type, Path.GetFileName(path));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			string dir = Path.Combine(root, path);
			if (Directory.Exists(dir))
			{
				string[] files = Directory.GetFiles(dir);
				Array.Sort(files, StringComparer.Ordinal);
				// Text files load as TextAssets, the rest (art not shipped) as blank placeholders.
				foreach (string file in files)
				{
					Object asset = IsText(file) ? ReadText(file) : Placeholder(typeof(T), Path.GetFileNameWithoutExtension(file));
					if (asset is T)
						found.Add((T)asset);
				}
			}
			return found.ToArray();
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(root, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
				return null;
			string name = Path.GetFileName(full);
			foreach (string file in Directory.GetFiles(dir, name + ".*"))
				if (Path.GetFileNameWithoutExtension(file) == name && IsText(file))
					return file;
			return null;
		}

		static bool IsText(string file) { return Array.IndexOf(s_TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0; }

		static TextAsset ReadText(string file)
		{
			TextAsset asset = Path.GetExtension(file).ToLowerInvariant() == ".bytes"
				? new TextAsset(File.ReadAllBytes(file))
				: new TextAsset(File.ReadAllText(file));
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		// A blank object of the asked type: a GameObject (or a component on one) outside the running
		// scene, a ScriptableObject with its serialized fields filled, or a new instance.
		internal static Object Placeholder(Type type, string name)
		{
			if (type.IsAbstract || type.IsInterface)
				return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				// A blank model: an art prefab draws through a renderer with a blank material.
				GameObject go = new GameObject(name, true);
				go.AddComponent<MeshRenderer>();
				return type == typeof(GameObject) ? go : go.GetComponent(type) ?? go.AddComponent(type);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.name = name;
				SceneBuilder.FillAsset(so);
				return so;
			}
			Object o = (Object)World.NewInstance(type);
			o.name = name;
			return o;
		}
	}
}
