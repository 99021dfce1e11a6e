// Stand-in for UnityEngine.Object: names, Unity's null semantics for destroyed objects, Instantiate, Destroy, Find.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		string m_Name;

		public virtual string name { get => m_Name; set => m_Name = value; }

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;
		public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => $"{name} ({GetType().Name})";

		public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent);

		/// <summary>Destroyed at the end of the frame; a GameObject takes its children and components along.</summary>
		public static void Destroy(Object obj)
		{
			if (obj) HostRuntime.s_Destroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj) => HostRuntime.DestroyNow(obj);

		/// <summary>Only root objects (or components on them) survive scene loads, as in Unity.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects"); return; }
			go.m_Keep = true;
		}

		/// <summary>Components on active scene objects.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object =>
			HostRuntime.s_Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components).OfType<T>().ToArray();
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
	}
}
