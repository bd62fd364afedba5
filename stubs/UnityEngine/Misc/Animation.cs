// Stand-in for the engine's animation system: a plain stand-in. Animator keeps its bools and the
// state last played; normalizedTime grows by one a second since the last Play or parameter change.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(float normalizedTime)
		{
			this.normalizedTime = normalizedTime;
		}

		public float normalizedTime { get; private set; }
	}

	public struct AnimatorClipInfo
	{
		internal AnimatorClipInfo(AnimationClip clip)
		{
			this.clip = clip;
		}

		public AnimationClip clip { get; private set; }
	}

	public class AnimationClip : Object
	{
		internal float m_Length;

		public float length
		{
			get { return m_Length; }
		}
	}

	public class Animator : Behaviour
	{
		// Every state stands in as a one-second clip.
		const float c_StateLength = 1f;

		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		int m_State;
		float m_StateStart = Time.time;
		AnimationClip m_Clip;

		// FNV-1a: the same name always gives the same hash.
		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (char c in name ?? string.Empty)
			{
				hash = (hash ^ c) * 16777619;
			}
			return (int)hash;
		}

		public bool GetBool(string name)
		{
			bool value;
			return m_Bools.TryGetValue(name, out value) && value;
		}

		// A changed parameter starts a transition, so the current state begins again.
		public void SetBool(string name, bool value)
		{
			if (GetBool(name) != value)
			{
				m_StateStart = Time.time;
			}
			m_Bools[name] = value;
		}

		public void Play(int stateNameHash)
		{
			m_State = stateNameHash;
			m_StateStart = Time.time;
		}

		public void StopPlayback() {}

		// One layer: every name is the base layer.
		public int GetLayerIndex(string layerName)
		{
			return 0;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo((Time.time - m_StateStart) / c_StateLength);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			if (!m_Clip)
			{
				m_Clip = new AnimationClip();
				m_Clip.m_Length = c_StateLength;
			}
			m_Clip.name = "State " + m_State;
			return new AnimatorClipInfo[] { new AnimatorClipInfo(m_Clip) };
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public bool Play()
		{
			return true;
		}

		public IEnumerator GetEnumerator()
		{
			yield break;
		}
	}
}
