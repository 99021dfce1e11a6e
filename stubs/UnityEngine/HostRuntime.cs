// Stand-in only (no Unity counterpart): the engine loop the console host and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class HostRuntime
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>(), s_Pending = new List<MonoBehaviour>();
		internal static readonly List<Object> s_Destroy = new List<Object>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static int s_Defer, s_Asset;
		internal static string s_Scene = "", s_LoadScene;
		internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> s_Prefabs = new Dictionary<string, Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		enum Msg { Start, FixedUpdate, Update, LateUpdate, OnGUI, Awake, OnEnable, OnDisable, OnDestroy }
		static readonly Dictionary<Type, Func<MonoBehaviour, object>[]> s_Calls = new Dictionary<Type, Func<MonoBehaviour, object>[]>();
		internal static readonly HashSet<string> s_GuiClicks = new HashSet<string>();
		internal static string s_GuiText;
		static string s_DataDir, s_AssetsDir;
		[ThreadStatic] static bool s_Logging;
		/// <summary>The thread that runs the frames: log callbacks are called on it only, as in Unity.</summary>
		static int s_MainThread;

		public static List<string> Log { get; } = new List<string>();

		/// <summary>Set once Application.Quit or Quit ran: the host should stop.</summary>
		public static bool HasQuit { get; private set; }

		public static string DataDir
		{
			get => s_DataDir ??= string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_DIR"))
				? Path.Combine(Directory.GetCurrentDirectory(), "save") : Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			set => s_DataDir = value;
		}

		public static string AssetsDir
		{
			get => s_AssetsDir ??= Path.Combine(AppContext.BaseDirectory, "Assets");
			set => s_AssetsDir = value;
		}

		public static void RegisterScene(string name, Action build) => s_Scenes[name] = build;
		public static void RegisterPrefab(string name, Object prefab) => s_Prefabs[name] = prefab;
		internal static Object Prefab(string name) => s_Prefabs.TryGetValue(name, out Object o) ? o : null;

		/// <summary>GameObjects created inside are prefab assets: no messages, not in the scene.</summary>
		public static IDisposable AssetScope()
		{
			s_Asset++;
			return new Scope();
		}

		sealed class Scope : IDisposable
		{
			bool m_Done;
			public void Dispose() { if (!m_Done) s_Asset--; m_Done = true; }
		}

		/// <summary>Runs build with Awake/OnEnable held back, then sends them in creation order.</summary>
		internal static void Deferred(Action build)
		{
			s_Defer++;
			try { build(); }
			finally
			{
				if (--s_Defer == 0)
				{
					MonoBehaviour[] list = s_Pending.ToArray();
					s_Pending.Clear();
					foreach (MonoBehaviour mb in list) { mb.m_Queued = false; UpdateState(mb); }
				}
			}
		}

		/// <summary>Sends Awake, OnEnable or OnDisable as the behaviour's object and enabled flag now require.</summary>
		internal static void UpdateState(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.m_GameObject.m_Asset) return;
			if (!mb.m_Awoken)
			{
				if (!mb.gameObject.activeInHierarchy) return;
				if (s_Defer > 0) { if (!mb.m_Queued) s_Pending.Add(mb); mb.m_Queued = true; return; }
				mb.m_Awoken = true;
				Call(mb, Msg.Awake);
				if (mb.m_Destroyed) return;
			}
			bool live = mb.enabled && mb.gameObject.activeInHierarchy;
			if (live == mb.m_Live) return;
			mb.m_Live = live;
			Call(mb, live ? Msg.OnEnable : Msg.OnDisable);
		}

		/// <summary>After an activation change: messages to the hierarchy; deactivated objects lose their coroutines.</summary>
		internal static void Refresh(GameObject go)
		{
			foreach (GameObject g in go.Hierarchy().ToList())
				foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
				{
					UpdateState(mb);
					if (!g.activeInHierarchy) mb.StopAllCoroutines();
				}
		}

		/// <summary>Calls a message method by name (private ones too); exceptions are logged like Unity does.</summary>
		internal static object Call(object target, string method, params object[] args)
		{
			MethodInfo m = Method(target.GetType(), method, args.Length);
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		static MethodInfo Method(Type type, string method, int argc)
		{
			if (!s_Methods.TryGetValue((type, method, argc), out MethodInfo m))
			{
				for (Type t = type; m == null && t != null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == argc);
				s_Methods[(type, method, argc)] = m;
			}
			return m;
		}

		/// <summary>A lifecycle message through compiled calls cached per type, as they go to every behaviour each frame.</summary>
		static object Call(MonoBehaviour mb, Msg message)
		{
			if (mb.m_Calls == null && !s_Calls.TryGetValue(mb.GetType(), out mb.m_Calls))
				s_Calls[mb.GetType()] = mb.m_Calls = Enum.GetNames(typeof(Msg)).Select(name => Compile(mb.GetType(), name)).ToArray();
			Func<MonoBehaviour, object> call = mb.m_Calls[(int)message];
			if (call == null) return null;
			try { return call(mb); }
			catch (Exception e) { Debug.LogException(e); return null; }
		}

		static Func<MonoBehaviour, object> Compile(Type type, string name)
		{
			MethodInfo m = Method(type, name, 0);
			if (m == null) return null;
			ParameterExpression p = Expression.Parameter(typeof(MonoBehaviour));
			Expression call = Expression.Call(Expression.Convert(p, type), m);
			call = m.ReturnType == typeof(void) ? Expression.Block(call, Expression.Constant(null)) : Expression.Convert(call, typeof(object));
			return Expression.Lambda<Func<MonoBehaviour, object>>(call, p).Compile();
		}

		static MonoBehaviour[] Behaviours()
		{
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			return s_Behaviours.ToArray();
		}

		/// <summary>To the started behaviours of the frame (those created later have not started).</summary>
		static void Send(MonoBehaviour[] all, Msg message)
		{
			foreach (MonoBehaviour mb in all)
				if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) Call(mb, message);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (endOfFrame ? c.m_EndOfFrame && !c.m_Done : c.Ready) c.Step();
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		/// <summary>One frame of 1/60 s.</summary>
		public static void RunFrame()
		{
			s_MainThread = Environment.CurrentManagedThreadId;
			if (s_LoadScene != null) LoadNow();
			Time.Advance();
			bool started; // an object destroyed before its Start (e.g. in Awake) never starts, as in Unity
			do
			{
				started = false;
				foreach (MonoBehaviour mb in Behaviours())
					if (mb.m_Live && !mb.m_Started && !mb.m_Destroyed && !s_Destroy.Contains(mb) && !s_Destroy.Contains(mb.m_GameObject))
					{
						mb.m_Started = started = true;
						if (Call(mb, Msg.Start) is IEnumerator e) mb.StartCoroutine(e);
					}
			} while (started);
			MonoBehaviour[] all = Behaviours();
			for (Time.s_Fixed += Time.deltaTime; Time.s_Fixed >= Time.fixedDeltaTime; Time.s_Fixed -= Time.fixedDeltaTime) Send(all, Msg.FixedUpdate);
			Send(all, Msg.Update);
			RunCoroutines(false);
			Send(all, Msg.LateUpdate);
			// OnGUI runs once per frame here, whereas Unity calls it at least twice per frame, for
			// the layout and repaint events.
			Send(all, Msg.OnGUI);
			s_GuiClicks.Clear();
			s_GuiText = null;
			RunCoroutines(true);
			while (s_Destroy.Count > 0)
			{
				Object[] list = s_Destroy.ToArray();
				s_Destroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			s_Objects.RemoveAll(g => g.m_Destroyed);
			Input.EndFrame();
		}

		/// <summary>Frames for that many unscaled seconds.</summary>
		public static void RunFor(float seconds)
		{
			for (int i = Math.Max(1, (int)Math.Round(seconds * 60)); i > 0 && !HasQuit; i--) RunFrame();
		}

		static void LoadNow()
		{
			string name = s_LoadScene;
			s_LoadScene = null;
			foreach (GameObject g in s_Objects.ToArray())
				if (g.transform.parent == null && !g.m_Keep) DestroyNow(g);
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Scene = name;
			Deferred(s_Scenes[name]);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj || obj is Transform) return;
			if (obj is Component c)
			{
				if (c is MonoBehaviour mb) Unload(mb);
				c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
				return;
			}
			if (!(obj is GameObject go)) { obj.m_Destroyed = true; return; }
			List<GameObject> all = go.Hierarchy().ToList();
			foreach (GameObject g in all)
				foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
					if (mb.m_Live) { mb.m_Live = false; Call(mb, Msg.OnDisable); }
			foreach (GameObject g in all)
				foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>()) Unload(mb);
			go.transform.m_Parent?.m_Children.Remove(go.transform);
			go.transform.m_Parent = null;
			foreach (GameObject g in all)
			{
				g.m_Destroyed = true;
				g.m_Components.ForEach(x => x.m_Destroyed = true);
			}
		}

		static void Unload(MonoBehaviour mb)
		{
			if (mb.m_Live) { mb.m_Live = false; Call(mb, Msg.OnDisable); }
			mb.StopAllCoroutines();
			if (mb.m_Awoken) { mb.m_Awoken = false; Call(mb, Msg.OnDestroy); }
		}

		/// <summary>A click routed as Unity would: Button, IPointerClickHandler, NGUI OnClick, OnMouseDown.</summary>
		public static void Tap(GameObject go)
		{
			if (!go || !go.activeInHierarchy) return;
			UI.Button button = go.GetComponent<UI.Button>();
			if (button && button.isActiveAndEnabled && button.interactable && GroupsAllow(go.transform)) button.onClick.Invoke();
			foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
				if (!(h is Behaviour b) || b.isActiveAndEnabled) h.OnPointerClick(new PointerEventData());
			go.SendMessage("OnClick");
			go.SendMessage("OnMouseDown");
		}

		static bool GroupsAllow(Transform t) =>
			t == null || !(t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled && !g.interactable) && GroupsAllow(t.parent);

		/// <summary>GUILayout.Button(text) returns true once during the next OnGUI.</summary>
		public static void ClickGui(string text) => s_GuiClicks.Add(text);

		/// <summary>GUILayout.TextField returns this text during the next OnGUI, as if typed.</summary>
		public static void TypeGui(string text) => s_GuiText = text;

		public static void SetPaused(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_Live) Call(mb, "OnApplicationPause", paused);
		}

		public static void Quit()
		{
			if (HasQuit) return;
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_Live) Call(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
			HasQuit = true;
		}

		/// <summary>For tests: destroys every object and resets Time, Input, the scene state, the log, ads and the Facebook login (registrations stay).</summary>
		public static void Reset()
		{
			// OnDestroy may make a new object (a singleton's Instance); that one goes too.
			while (s_Objects.FirstOrDefault(o => !o.m_Destroyed && o.transform.parent == null) is GameObject g) DestroyNow(g);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Pending.Clear();
			s_Destroy.Clear();
			s_Coroutines.Clear();
			s_GuiClicks.Clear();
			s_GuiText = null;
			s_Defer = s_Asset = 0;
			s_Scene = "";
			s_LoadScene = null;
			HasQuit = false;
			Time.Reset();
			Input.Reset();
			Application.s_Reachable = true;
			Application.s_LogCallback = null;
			PlayerPrefs.s_Path = null;
			IronSource.AdsAvailable = true;
			UnityEngine.Purchasing.UnityPurchasing.payNext = false;
			IronSource.VideosSkipped = false;
			Facebook.Unity.FB.LogOut();
			lock (Log) Log.Clear();
		}

		public static IEnumerable<GameObject> AllObjects() => s_Objects.Where(g => !g.m_Destroyed).ToArray();

		internal static void Write(LogType type, object message, string stack = "")
		{
			string text = message?.ToString() ?? "Null";
			string line = (type == LogType.Log ? "" : type == LogType.Warning ? "[W] " : "[E] ") + text;
			Console.Out.WriteLine(line);
			lock (Log)
			{
				Log.Add(line);
				if (Log.Count > 1000) Log.RemoveRange(0, Log.Count - 1000);
			}
			if (s_Logging || Application.s_LogCallback == null || Environment.CurrentManagedThreadId != s_MainThread) return;
			s_Logging = true;
			try { Application.s_LogCallback(text, stack, type); }
			finally { s_Logging = false; }
		}
	}
}
