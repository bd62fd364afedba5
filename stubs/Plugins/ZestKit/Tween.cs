// Working replacement for the ZestKit tween plug-in (Prime31.ZestKit): tweens move their value over
// their duration with their ease on the engine loop, then call their completion handler.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31.ZestKit
{
	public enum EaseType
	{
		Linear,
		BackIn,
		BackOut,
		ExpoIn,
		ExpoOut
	}

	public enum LoopType
	{
		None,
		// One loop is a trip to the target and back.
		PingPong
	}

	public interface ITweenable
	{
		void start();
		void stop(bool bringToCompletion = false);
	}

	public interface ITweenControl : ITweenable
	{
		IEnumerator waitForCompletion();
	}

	public interface ITween<T> : ITweenControl
	{
		ITween<T> setEaseType(EaseType easeType);
		ITween<T> setDelay(float delay);
		// loops < 0 loops for ever.
		ITween<T> setLoops(LoopType loopType, int loops = 1, float delayBetweenLoops = 0f);
		ITween<T> setNextTween(ITweenable nextTween);
		ITween<T> setCompletionHandler(Action<ITween<T>> completionHandler);
	}

	internal interface IRunningTween
	{
		bool isRunning { get; }
		// Advances the tween; true when it has reached its end.
		bool tick(float deltaTime);
		void complete();
	}

	internal sealed class Tween<T> : ITween<T>, IRunningTween
	{
		readonly object m_Target;
		readonly Func<T> m_Getter;
		readonly Action<T> m_Setter;
		readonly Func<T, T, float, T> m_Lerp;
		readonly T m_To;
		readonly float m_Duration;
		T m_From;
		EaseType m_EaseType = EaseType.Linear;
		float m_Delay;
		LoopType m_LoopType = LoopType.None;
		int m_Loops = 1;
		float m_DelayBetweenLoops;
		ITweenable m_NextTween;
		Action<ITween<T>> m_CompletionHandler;

		bool m_IsRunning;
		// Negative while a delay runs.
		float m_Elapsed;
		bool m_IsReversed;
		int m_LoopsLeft;

		public Tween(object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T to, float duration)
		{
			m_Target = target;
			m_Getter = getter;
			m_Setter = setter;
			m_Lerp = lerp;
			m_To = to;
			m_Duration = duration;
		}

		public bool isRunning { get { return m_IsRunning; } }

		public ITween<T> setEaseType(EaseType easeType)
		{
			m_EaseType = easeType;
			return this;
		}

		public ITween<T> setDelay(float delay)
		{
			m_Delay = delay;
			return this;
		}

		public ITween<T> setLoops(LoopType loopType, int loops = 1, float delayBetweenLoops = 0f)
		{
			m_LoopType = loopType;
			m_Loops = loops;
			m_DelayBetweenLoops = delayBetweenLoops;
			return this;
		}

		public ITween<T> setNextTween(ITweenable nextTween)
		{
			m_NextTween = nextTween;
			return this;
		}

		public ITween<T> setCompletionHandler(Action<ITween<T>> completionHandler)
		{
			m_CompletionHandler = completionHandler;
			return this;
		}

		public void start()
		{
			if (IsTargetDestroyed())
				return;

			m_From = m_Getter();
			m_Elapsed = -m_Delay;
			m_IsReversed = false;
			m_LoopsLeft = m_Loops;
			m_IsRunning = true;
			TweenRunner.Add(this);
		}

		// With bringToCompletion the value jumps to where the tween would end and the completion
		// handler runs; the next tween does not start.
		public void stop(bool bringToCompletion = false)
		{
			if (!m_IsRunning)
				return;

			m_IsRunning = false;
			if (bringToCompletion && !IsTargetDestroyed())
			{
				m_Setter(m_LoopType == LoopType.PingPong ? m_From : m_To);
				if (m_CompletionHandler != null)
					m_CompletionHandler(this);
			}
		}

		public IEnumerator waitForCompletion()
		{
			while (m_IsRunning)
				yield return null;
		}

		public bool tick(float deltaTime)
		{
			if (IsTargetDestroyed())
			{
				m_IsRunning = false;
				return false;
			}

			m_Elapsed += deltaTime;
			if (m_Elapsed < 0f)
				return false;

			float percent = m_Duration > 0f ? Mathf.Clamp01(m_Elapsed / m_Duration) : 1f;
			float eased = Ease(m_EaseType, percent);
			m_Setter(m_IsReversed ? m_Lerp(m_To, m_From, eased) : m_Lerp(m_From, m_To, eased));
			if (percent < 1f)
				return false;

			if (m_LoopType == LoopType.PingPong)
			{
				if (!m_IsReversed)
				{
					m_IsReversed = true;
					m_Elapsed = 0f;
					return false;
				}

				m_IsReversed = false;
				if (m_LoopsLeft < 0 || --m_LoopsLeft > 0)
				{
					m_Elapsed = -m_DelayBetweenLoops;
					return false;
				}
			}

			return true;
		}

		public void complete()
		{
			m_IsRunning = false;
			if (m_CompletionHandler != null)
				m_CompletionHandler(this);

			if (m_NextTween != null)
				m_NextTween.start();
		}

		bool IsTargetDestroyed()
		{
			UnityEngine.Object unityObject = m_Target as UnityEngine.Object;
			return m_Target is UnityEngine.Object && unityObject == null;
		}

		static float Ease(EaseType easeType, float t)
		{
			const float s = 1.70158f;
			switch (easeType)
			{
				case EaseType.BackIn:
					return t * t * ((s + 1f) * t - s);
				case EaseType.BackOut:
					t -= 1f;
					return t * t * ((s + 1f) * t + s) + 1f;
				case EaseType.ExpoIn:
					return t <= 0f ? 0f : (float)Math.Pow(2, 10f * (t - 1f));
				case EaseType.ExpoOut:
					return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10f * t);
				default:
					return t;
			}
		}
	}

	// The hidden object whose Update advances every running tween.
	internal sealed class TweenRunner : MonoBehaviour
	{
		static TweenRunner s_Instance;

		readonly List<IRunningTween> m_Tweens = new List<IRunningTween>();

		public static void Add(IRunningTween tween)
		{
			if (s_Instance == null)
			{
				GameObject go = new GameObject("ZestKit");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<TweenRunner>();
			}

			if (!s_Instance.m_Tweens.Contains(tween))
				s_Instance.m_Tweens.Add(tween);
		}

		void Update()
		{
			// Every tween runs on scaled frame time, whereas ZestKit can also run a tween
			// independently of the time scale.
			float deltaTime = Time.deltaTime;
			foreach (IRunningTween tween in m_Tweens.ToArray())
			{
				if (tween.isRunning && tween.tick(deltaTime))
					tween.complete();
			}

			m_Tweens.RemoveAll(tween => !tween.isRunning);
		}
	}
}
