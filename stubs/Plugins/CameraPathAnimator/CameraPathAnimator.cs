// Working replacement for the camera-path plug-in's animator: a path runs for its duration on the
// engine loop and then raises AnimationFinishedEvent; the camera itself is not moved.
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
	public delegate void AnimationFinishedEventHandler();

	public event AnimationFinishedEventHandler AnimationFinishedEvent;

	public bool playOnStart = true;
	// Seconds from the start of the path to its end.
	public float animationDuration = 2f;

	float m_Percent;
	bool m_IsPlaying;

	public bool isPlaying { get { return m_IsPlaying; } }

	void Start()
	{
		if (playOnStart)
			Play();
	}

	// Plays on from the current point; a path already at its end finishes on the next frame.
	public void Play()
	{
		m_IsPlaying = true;
	}

	public void Seek(float value)
	{
		m_Percent = Mathf.Clamp01(value);
	}

	void Update()
	{
		if (!m_IsPlaying)
			return;

		m_Percent += animationDuration > 0f ? Time.deltaTime / animationDuration : 1f;
		if (m_Percent < 1f)
			return;

		m_Percent = 1f;
		m_IsPlaying = false;
		if (AnimationFinishedEvent != null)
			AnimationFinishedEvent();
	}
}
