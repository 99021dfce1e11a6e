// Stand-in for UnityEngine's Application, Debug, Time, Screen, PlayerPrefs and Resources, backed by HostRuntime.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }
	public enum SystemLanguage { English }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback s_LogCallback;
		internal static bool s_Reachable = true;

		public static void SetInternetReachable(bool reachable) => s_Reachable = reachable;

		public static NetworkReachability internetReachability =>
			s_Reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

		/// <summary>An iPhone, so that store restores are offered; the host may change it.</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.IPhonePlayer;
		/// <summary>
		/// Fixed here, unlike Unity, which returns the version set in the player settings.
		/// </summary>
		public static string version => "1.0";
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static string persistentDataPath => Directory.CreateDirectory(HostRuntime.DataDir).FullName;
		public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(HostRuntime.DataDir, "cache")).FullName;
		public static string streamingAssetsPath => Path.Combine(HostRuntime.AssetsDir, "StreamingAssets");

		public static void Quit() => HostRuntime.Quit();
		/// <summary>
		/// Only logs the address, where Unity would open it on the device.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
		public static void RegisterLogCallback(LogCallback handler) => s_LogCallback = handler;
	}

	public static class Debug
	{
		public static void Log(object message) => HostRuntime.Write(LogType.Log, message);
		public static void LogWarning(object message) => HostRuntime.Write(LogType.Warning, message);
		public static void LogError(object message) => HostRuntime.Write(LogType.Error, message);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
		public static void LogException(Exception e) =>
			HostRuntime.Write(LogType.Exception, $"{e.GetType().Name}: {e.Message} ({e.StackTrace?.Split('\n')[0].Trim()})", e.StackTrace);
	}

	/// <summary>Advanced by HostRuntime.RunFrame: 1/60 s a frame, scaled by timeScale.</summary>
	public static class Time
	{
		const float Frame = 1f / 60;
		static double s_Time, s_Real;
		internal static float s_Fixed;

		public static float timeScale { get; set; } = 1;
		/// <summary>
		/// A fixed 1/60 s scaled by timeScale, where Unity measures the real frame; at timeScale
		/// 0.5 each frame adds about 0.0083 s.
		/// </summary>
		public static float deltaTime => Frame * timeScale;
		public static float smoothDeltaTime => deltaTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time => (float)s_Time;
		/// <summary>
		/// Grows by 1/60 s each frame whatever the wall clock does, unlike Unity's real elapsed
		/// time.
		/// </summary>
		public static float realtimeSinceStartup => (float)s_Real;
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			s_Time += deltaTime;
			s_Real += Frame;
		}

		internal static void Reset()
		{
			s_Time = s_Real = s_Fixed = frameCount = 0;
			timeScale = 1;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		/// <summary>
		/// The whole screen, since no notch or rounded corner is modelled, unlike Unity on such
		/// devices.
		/// </summary>
		public static Rect safeArea => new Rect(0, 0, width, height);
	}

	/// <summary>Kept in a JSON file in HostRuntime.DataDir, written on Save and on quit.</summary>
	public static class PlayerPrefs
	{
		internal static string s_Path;
		static Dictionary<string, JsonElement> s_Values;

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				string path = Path.Combine(HostRuntime.DataDir, "playerprefs.json");
				if (s_Path != path)
				{
					s_Path = path;
					s_Values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
				}
				return s_Values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) =>
			Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;

		public static string GetString(string key, string defaultValue = "") =>
			Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

		public static void SetInt(string key, int value) => Values[key] = JsonSerializer.SerializeToElement(value);
		public static void SetString(string key, string value) => Values[key] = JsonSerializer.SerializeToElement(value);

		public static void Save()
		{
			if (s_Values == null) return;
			Directory.CreateDirectory(HostRuntime.DataDir);
			File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Values));
		}
	}

	public static class Resources
	{
		/// <summary>The prefab the host registered, else a TextAsset from Assets/Resources or Assets.</summary>
		public static Object Load(string path)
		{
			Object prefab = HostRuntime.Prefab(path);
			if (prefab) return prefab;
			foreach (string dir in new[] { Path.Combine(HostRuntime.AssetsDir, "Resources"), HostRuntime.AssetsDir })
			{
				string full = Path.Combine(dir, path);
				string file = Directory.Exists(Path.GetDirectoryName(full)) ? Directory.GetFiles(Path.GetDirectoryName(full), Path.GetFileName(full) + ".*").FirstOrDefault() : null;
				if (file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}
	}
}
