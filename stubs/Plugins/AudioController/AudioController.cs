// Stand-in for the AudioController sound plug-in: keeps category volumes and what plays; no sound.
using System.Collections.Generic;
using UnityEngine;

public class AudioObject
{
	public string audioID;
}

public class AudioController : MonoBehaviour
{
	public static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
	// The ids of the sounds playing, in the order they started.
	public static readonly List<string> playing = new List<string>();
	public static bool paused;

	public static AudioObject Play(string audioID)
	{
		return Play(audioID, 1f);
	}

	public static AudioObject Play(string audioID, float volume, float delay = 0f, float startTime = 0f)
	{
		playing.Add(audioID);
		return new AudioObject { audioID = audioID };
	}

	public static AudioObject PlayMusic(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f)
	{
		return Play(audioID, volume, delay, startTime);
	}

	// True when the sound was playing.
	public static bool Stop(string audioID)
	{
		return playing.RemoveAll(id => id == audioID) > 0;
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		categoryVolumes[name] = volume;
	}

	public static void PauseAll(float fadeOutTime = 0f)
	{
		paused = true;
	}

	public static void UnpauseAll(float fadeInTime = 0f)
	{
		paused = false;
	}
}
