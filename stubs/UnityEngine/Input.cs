// Stand-in for UnityEngine.Input and GUILayout: they hold what the host feeds in (keys, touches, mouse, GUI clicks).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only these three key codes exist here; Unity's KeyCode has a value for every key and mouse
	/// button.
	/// </summary>
	public enum KeyCode { None, Escape, D }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	/// <summary>
	/// Unity's DeviceOrientation also has upside-down and landscape values, which this stub lacks.
	/// </summary>
	public enum DeviceOrientation { Unknown, Portrait, FaceUp, FaceDown }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static bool s_Mouse;

		public static Touch[] touches { get; private set; } = new Touch[0];
		public static bool multiTouchEnabled { get; set; } = true;
		public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;
		public static Vector3 mousePosition { get; private set; }

		/// <summary>GetKeyDown/GetKeyUp report the change during the next frame only.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down == s_Held.Contains(key)) return;
			if (down) { s_Held.Add(key); s_Down.Add(key); }
			else { s_Held.Remove(key); s_Up.Add(key); }
		}

		/// <summary>Held for the next frame; after it Began/Moved become Stationary and Ended/Canceled go.</summary>
		public static void SetTouches(params Touch[] t) => touches = multiTouchEnabled ? t : t.Take(1).ToArray();

		public static void SetMouse(Vector3 position, bool buttonDown)
		{
			mousePosition = position;
			s_Mouse = buttonDown;
		}

		public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
		/// <summary>
		/// Only button 0 can report as held here; Unity also answers for the right and middle
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && s_Mouse;

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			touches = touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { t.phase = TouchPhase.Stationary; return t; }).ToArray();
		}

		internal static void Reset()
		{
			s_Held.Clear();
			EndFrame();
			touches = new Touch[0];
			s_Mouse = false;
			mousePosition = Vector3.zero;
			multiTouchEnabled = true;
			deviceOrientation = DeviceOrientation.Portrait;
		}
	}

	public sealed class GUILayoutOption
	{
	}

	/// <summary>Draws nothing; Button answers HostRuntime.ClickGui, TextField HostRuntime.TypeGui.</summary>
	public static class GUILayout
	{
		public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption();
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static string TextField(string text, params GUILayoutOption[] options) => HostRuntime.s_GuiText ?? text;
		public static bool Button(string text, params GUILayoutOption[] options) => HostRuntime.s_GuiClicks.Remove(text);
	}
}
