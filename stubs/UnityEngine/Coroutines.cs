// Stand-in for Unity coroutines: Coroutine and the yield instructions, stepped by HostRuntime's frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_Time;
		float m_End = -1;
		public WaitForSecondsRealtime(float time) { m_Time = time; }

		public override bool keepWaiting
		{
			get
			{
				if (m_End < 0) m_End = Time.realtimeSinceStartup + m_Time;
				if (Time.realtimeSinceStartup < m_End) return true;
				m_End = -1;
				return false;
			}
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => !m_Predicate();
	}

	/// <summary>A running coroutine: a stack of nested iterators and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done, m_EndOfFrame;
		Func<bool> m_Wait;
		int m_Frame;

		internal Coroutine(MonoBehaviour owner, IEnumerator root)
		{
			m_Owner = owner;
			m_Root = root;
			m_Stack.Push(root);
		}

		internal bool Ready => !m_Done && !m_EndOfFrame && Time.frameCount > m_Frame && (m_Wait == null || !m_Wait());

		/// <summary>Runs until the next yield that waits.</summary>
		internal void Step()
		{
			m_Wait = null;
			m_EndOfFrame = false;
			m_Frame = Time.frameCount;
			while (!m_Done && m_Stack.Count > 0)
			{
				if (!m_Owner) { m_Done = true; break; }
				IEnumerator top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); m_Done = true; break; }
				if (m_Done) break;
				if (!more) { m_Stack.Pop(); continue; }
				switch (top.Current)
				{
					case WaitForSeconds w:
						float end = Time.time + w.m_Seconds;
						// Resumes once scaled time is within 0.0001 s of the end, so despite float
						// rounding a 0.05 s wait at 60 frames a second resumes after exactly three
						// frames.
						m_Wait = () => Time.time < end - 1e-4f;
						return;
					case WaitForEndOfFrame _:
						m_EndOfFrame = true;
						return;
					case Coroutine c:
						m_Wait = () => !c.m_Done;
						return;
					case CustomYieldInstruction y:
						m_Wait = () => y.keepWaiting;
						return;
					case IEnumerator e:
						m_Stack.Push(e);
						continue;
					default:
						return;
				}
			}
			m_Done = true;
		}
	}
}
