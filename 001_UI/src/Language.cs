using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, read once from Resources/Language (one line a key: KEY=text, "\n" for a line
/// break). An unknown key gives the key itself.
/// </summary>
public static class Language
{
	static Dictionary<string, string> s_Strings;

	public static string Get(string key)
	{
		if (s_Strings == null)
			s_Strings = Load();

		string text;
		return key != null && s_Strings.TryGetValue(key, out text) ? text : key;
	}

	static Dictionary<string, string> Load()
	{
		var strings = new Dictionary<string, string>();
		TextAsset asset = Resources.Load<TextAsset>("Language");
		if (asset == null)
		{
			Debug.LogWarning("Language: no Resources/Language file");
			return strings;
		}

		foreach (string line in asset.text.Split('\n'))
		{
			int split = line.IndexOf('=');
			if (split > 0)
				strings[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
		return strings;
	}
}
