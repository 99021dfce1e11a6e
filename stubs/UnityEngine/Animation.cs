// Stand-in for Unity's Animator and legacy Animation: a named state or clip plays for a length of time the host or prefab sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(float length, float normalizedTime)
		{
			this.length = length;
			this.normalizedTime = normalizedTime;
		}

		public float length { get; }

		/// <summary>Reaches 1 when the state has played its length.</summary>
		public float normalizedTime { get; }
	}

	/// <summary>Play and SetTrigger start the state of that name (a trigger names its target state); scaled time.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> m_Lengths = new Dictionary<string, float>();
		string m_State;
		float m_Start;

		/// <summary>Stand-in only: how long the named state plays (0 when never set).</summary>
		public void SetStateLength(string stateName, float seconds) => m_Lengths[stateName] = seconds;

		public void Play(string stateName)
		{
			m_State = stateName;
			m_Start = Time.time;
		}

		public void SetTrigger(string name) => Play(name);

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float length = m_State != null && m_Lengths.TryGetValue(m_State, out float l) ? l : 0;
			return new AnimatorStateInfo(length, length > 0 ? (Time.time - m_Start) / length : 1);
		}
	}

	public class AnimationState
	{
		internal bool m_Playing;
		internal float m_Start;

		internal AnimationState(float length) { this.length = length; }

		public float length { get; }
		public WrapMode wrapMode { get; set; }

		/// <summary>Runs with scaled time while playing; setting it moves the play head.</summary>
		public float normalizedTime
		{
			get
			{
				float t = length > 0 ? (Time.time - m_Start) / length : 1;
				return wrapMode == WrapMode.Loop ? t % 1 : Math.Min(t, 1);
			}
			set => m_Start = Time.time - value * length;
		}
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

		/// <summary>Stand-in for the clips of the prefab: a clip name and its length.</summary>
		public void AddClip(string name, float length) => m_States[name] = new AnimationState(length);

		public AnimationState this[string name] => m_States.TryGetValue(name, out AnimationState s) ? s : null;

		/// <summary>False when there is no clip of that name.</summary>
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			Stop();
			s.m_Playing = true;
			s.normalizedTime = 0;
			return true;
		}

		/// <summary>Applies the clips' current poses; nothing is drawn here.</summary>
		public void Sample() { }

		public void Stop()
		{
			foreach (AnimationState s in m_States.Values) s.m_Playing = false;
		}
	}
}
