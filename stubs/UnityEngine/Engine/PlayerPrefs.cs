// Stand-in for the engine's PlayerPrefs (a working replacement): kept in memory, read lazily from
// and saved to playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string path { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, object> values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, object>();
					if (File.Exists(path))
					{
						var read = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
						foreach (var pair in read)
						{
							// A float with a whole value is saved as a plain number and reads back
							// as an int, so after a reload GetInt finds it, where Unity keeps int
							// and float entries apart.
							if (pair.Value.ValueKind == JsonValueKind.String)
								s_Values[pair.Key] = pair.Value.GetString();
							else if (pair.Value.TryGetInt32(out int i))
								s_Values[pair.Key] = i;
							else
								s_Values[pair.Key] = pair.Value.GetSingle();
						}
					}
				}
				return s_Values;
			}
		}

		// Forgets the cache; the next use reads the file again (UnityEngine.StandIn.Engine.Reset).
		internal static void ClearCache() { s_Values = null; }

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value ?? ""; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			if (!values.TryGetValue(key, out object v))
				return defaultValue;
			return v is float f ? f : v is int i ? i : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static void Save()
		{
			if (s_Values == null)
				return;
			File.WriteAllText(path, JsonSerializer.Serialize(s_Values));
		}
	}
}
