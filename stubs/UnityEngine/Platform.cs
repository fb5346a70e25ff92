// Stand-in for Unity's Time (simulated), Input (keys set by StandInHost), Application, SystemInfo,
// Screen, Debug, GUIUtility and PlayerPrefs (a JSON file in the persistent data path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class Time
	{
		/// <summary>
		/// Each frame adds exactly this step, scaled by timeScale, to the clocks, however much real
		/// time passed; Unity measures real elapsed time instead.
		/// </summary>
		internal const float Step = 1f / 30f;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	public sealed class Input
	{
		/// <summary>
		/// Only one key can be down, up or held at a time here, while Unity tracks every key
		/// separately.
		/// </summary>
		internal static KeyCode down, up, held;
		public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == down;
		public static bool GetKeyUp(KeyCode key) => key != KeyCode.None && key == up;
		public static bool GetKey(KeyCode key) => key != KeyCode.None && key == held;
		// There is no mouse.
		public static bool GetMouseButtonDown(int button) => false;
		public static Vector3 mousePosition => Vector3.zero;
		public static bool multiTouchEnabled { get; set; } = true;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public sealed class Application
	{
		public static string persistentDataPath {
			get {
				Directory.CreateDirectory(StandInHost.PersistentDataPath);
				return StandInHost.PersistentDataPath;
			}
		}
		public static RuntimePlatform platform => StandInHost.Platform;
		public static bool isEditor => false;
		public static string identifier => "org.standin.player";
		public static int targetFrameRate { get; set; } = -1;
		public static void OpenURL(string url) => StandInHost.Output("OpenURL: " + url);

		public static void Quit()
		{
			StandInHost.QuitRequested = true;
			foreach (var m in Engine.SceneComponents().OfType<MonoBehaviour>())
				Engine.Send(m, "OnApplicationQuit");
		}
	}

	public sealed class SystemInfo
	{
		public static string deviceModel => "Stand-in PC";
		public static string deviceUniqueIdentifier => "standin-device-000001";
	}

	public sealed class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The new size applies at once, unlike Unity, where the change takes effect after the
			// current frame.
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public sealed class Debug
	{
		public static void Log(object message) => StandInHost.Output(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Log("Warning: " + message);
		public static void LogError(object message) => Log("Error: " + message);
		public static void LogException(Exception exception) => Log("Exception: " + exception);
	}

	public class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}

	public sealed class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Float { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Store data {
			get {
				if (store == null)
					store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
				return store;
			}
		}

		internal static void Reload() => store = null;

		static void Set<T>(Dictionary<string, T> dict, string key, T value)
		{
			data.Int.Remove(key);
			data.Float.Remove(key);
			data.String.Remove(key);
			dict[key] = value;
			// Every Set writes the file at once; Unity keeps changes in memory until Save is
			// called or the application quits.
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0) => data.Int.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => data.Float.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => data.String.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) => Set(data.Int, key, value);
		public static void SetFloat(string key, float value) => Set(data.Float, key, value);
		public static void SetString(string key, string value) => Set(data.String, key, value);
		public static bool HasKey(string key) => data.Int.ContainsKey(key) || data.Float.ContainsKey(key) || data.String.ContainsKey(key);
		public static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(data));
	}
}
