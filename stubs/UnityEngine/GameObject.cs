// Stand-in for UnityEngine.GameObject: components, activation (driving the lifecycle messages), tags, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true, m_Asset, m_Keep;

		/// <summary>
		/// Any string is accepted here, unlike Unity, which throws when a tag that is not defined
		/// is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Asset = HostRuntime.s_Asset > 0;
			m_Transform = new Transform { m_GameObject = this };
			m_Components.Add(m_Transform);
			if (!m_Asset) HostRuntime.s_Objects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_Active;
		public bool activeInHierarchy => m_Active && !m_Destroyed && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = activeInHierarchy;
			m_Active = value;
			if (was != activeInHierarchy) HostRuntime.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_Transform;
			if (type == typeof(RectTransform) || NeedsRect(type)) UseRectTransform();
			if (type == typeof(RectTransform)) return m_Transform;
			foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
				if (GetComponent(r.m_Type) == null) AddComponent(r.m_Type);
			Component c = Attach(type);
			if (c is MonoBehaviour mb) HostRuntime.UpdateState(mb);
			return c;
		}

		internal Component Attach(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour mb && !m_Asset) HostRuntime.s_Behaviours.Add(mb);
			return c;
		}

		static bool NeedsRect(Type t)
		{
			for (; t != null; t = t.BaseType)
				if (t.Namespace == "UnityEngine.UI" || t.Namespace == "UnityEngine.EventSystems" || t == typeof(Canvas)) return true;
			return false;
		}

		/// <summary>UI objects use a RectTransform as their transform (keeping place, parent and children).</summary>
		void UseRectTransform()
		{
			Transform old = m_Transform;
			if (old is RectTransform) return;
			var rt = new RectTransform { m_GameObject = this, m_Parent = old.m_Parent, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
			rt.m_Children.AddRange(old.m_Children);
			foreach (Transform c in rt.m_Children) c.m_Parent = rt;
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			m_Components[0] = m_Transform = rt;
		}

		public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

		/// <summary>Depth first, on active objects only (inactive ones too when asked).</summary>
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
			Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<T>()).ToArray();

		internal IEnumerable<GameObject> Hierarchy()
		{
			yield return this;
			foreach (Transform c in m_Transform.m_Children.ToArray())
				foreach (GameObject g in c.gameObject.Hierarchy()) yield return g;
		}

		/// <summary>Calls the named method on every MonoBehaviour of this object that has it.</summary>
		public void SendMessage(string methodName)
		{
			// A message that no component has is ignored here, unlike Unity, whose default
			// SendMessage option logs an error when there is no receiver.
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) HostRuntime.Call(mb, methodName);
		}

		/// <summary>
		/// Only a whole name matches here; Unity also takes a path with slashes to look below a
		/// parent object.
		/// </summary>
		public static GameObject Find(string name) => HostRuntime.s_Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => HostRuntime.s_Objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}
}
