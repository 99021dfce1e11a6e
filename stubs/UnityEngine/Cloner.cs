// Stand-in for Unity's Instantiate: copies a hierarchy the way prefab serialization would, remapping references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>Copies public and [SerializeField] fields (every field of stand-in types): objects inside the copied
	/// hierarchy map to their copies, lists/arrays/[Serializable] classes are copied by value, delegates are retargeted.</summary>
	internal sealed class Cloner
	{
		readonly Dictionary<Object, Object> m_Map = new Dictionary<Object, Object>();
		static readonly Assembly s_Stubs = typeof(Object).Assembly;
		static readonly Type[] s_Bases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		internal static T Clone<T>(T original, Transform parent) where T : Object
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var c = new Cloner();
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// No constructor runs, so fields that are not copied stay zero or null, whereas
				// Unity constructs the copy first.
				var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				c.CopyFields(original, copy);
				copy.name = original.name + "(Clone)";
				return (T)copy;
			}
			GameObject root = null;
			HostRuntime.Deferred(() =>
			{
				root = c.Build(source, parent);
				foreach (KeyValuePair<Object, Object> p in c.m_Map.ToArray())
					if (p.Key is Component && !(p.Key is Transform)) c.CopyFields(p.Key, p.Value);
				root.name = source.name + "(Clone)";
			});
			return (T)c.m_Map[original];
		}

		GameObject Build(GameObject src, Transform parent)
		{
			var go = new GameObject(src.name) { tag = src.tag, m_Active = src.m_Active };
			m_Map[src] = go;
			foreach (Component comp in src.m_Components)
				m_Map[comp] = comp is Transform ? go.AddComponent(comp.GetType()) : go.Attach(comp.GetType());
			Transform t = go.transform, s = src.transform;
			t.m_LocalPosition = s.m_LocalPosition;
			t.m_LocalRotation = s.m_LocalRotation;
			t.m_LocalScale = s.m_LocalScale;
			if (s is RectTransform) CopyFields(s, t);
			if (parent != null) t.SetParent(parent, false);
			foreach (Transform child in s.m_Children) Build(child.gameObject, t);
			return go;
		}

		void CopyFields(object from, object to)
		{
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled; // queues Awake/OnEnable
			for (Type t = from.GetType(); t != null && !s_Bases.Contains(t) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || t.Assembly == s_Stubs || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType, t))
						f.SetValue(to, Copy(f.GetValue(from), 0));
		}

		static bool Serializable(Type t, Type owner) =>
			owner.Assembly == s_Stubs || t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| t.IsDefined(typeof(SerializableAttribute), false)
			|| (t.IsArray ? Serializable(t.GetElementType(), owner) : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0], owner));

		object Copy(object v, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return m_Map.TryGetValue(o, out Object m) ? m : o;
				case string _: return v;
				case Delegate d:
					return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object t && m_Map.TryGetValue(t, out Object n)
						? Delegate.CreateDelegate(x.GetType(), n, x.Method) : x).ToArray());
			}
			Type type = v.GetType();
			if (type.IsValueType || depth > 10) return v;
			if (v is Array a)
			{
				var arr = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), depth + 1), i);
				return arr;
			}
			if (v is IDictionary dict)
			{
				var nd = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in dict) nd[Copy(e.Key, depth + 1)] = Copy(e.Value, depth + 1);
				return nd;
			}
			if (v is IList list)
			{
				var nl = (IList)Activator.CreateInstance(type);
				foreach (object e in list) nl.Add(Copy(e, depth + 1));
				return nl;
			}
			if (!type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != s_Stubs) return v;
			object copy = RuntimeHelpers.GetUninitializedObject(type);
			// Every field of the class is copied, including private and [NonSerialized] ones,
			// while Unity copies only the fields it serializes and leaves the others as the
			// constructor sets them.
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, Copy(f.GetValue(v), depth + 1));
			return copy;
		}
	}
}
