// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines are run by HostRuntime).
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject.transform;
		public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set { m_Enabled = value; if (this is MonoBehaviour mb && !m_GameObject.m_Asset) HostRuntime.UpdateState(mb); }
		}

		public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_Live, m_Queued;
		internal Func<MonoBehaviour, object>[] m_Calls;

		/// <summary>Runs to the first yield now; logs and returns null on an inactive object, as Unity does.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			HostRuntime.s_Coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(IEnumerator routine) => Stop(c => c.m_Root == routine);
		public void StopCoroutine(Coroutine routine) => Stop(c => c == routine);

		/// <summary>Stops the coroutines started by that method's name. As in Unity, one started from an IEnumerator
		/// is not among them, and every coroutine here is.</summary>
		public void StopCoroutine(string methodName) { }

		public void StopAllCoroutines() => Stop(c => true);

		void Stop(Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in HostRuntime.s_Coroutines.Where(c => c.m_Owner == this && match(c)).ToList()) c.m_Done = true;
			HostRuntime.s_Coroutines.RemoveAll(c => c.m_Done);
		}
	}
}
