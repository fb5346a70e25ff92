// Stand-in only (no Unity counterpart): the host that plays the part of the Unity player for the start
// program and the tests: settings, running frames, clicking, typing, keys, speech and a text view of the UI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class StandInHost
	{
		static (string obj, string method)? speechRequest;

		public static string ResourcesPath { get; set; } = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? FindResources();
		public static string PersistentDataPath { get; set; } = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
			?? Path.Combine(Directory.GetCurrentDirectory(), "persistent_data");
		public static RuntimePlatform Platform { get; set; } =
			Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.WindowsPlayer;
		public static string ServerUrl { get; set; } = Environment.GetEnvironmentVariable("UNITY_SERVER_URL");
		public static Action<string> Output { get; set; } = Console.WriteLine;
		public static bool QuitRequested { get; set; }

		static string FindResources()
		{
			foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources")))
						return Path.Combine(dir.FullName, "src", "Resources");
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		// Destroys every scene object at once (no messages) and clears all engine state.
		public static void Reset()
		{
			foreach (var g in Engine.roots.ToArray())
				Engine.Kill(g, false);
			Engine.roots.Clear();
			Engine.destroyQueue.Clear();
			Coroutine.running.Clear();
			Time.time = Time.deltaTime = Time.fixedTime = Time.unscaledTime = Time.unscaledDeltaTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Input.down = Input.up = Input.held = KeyCode.None;
			GUIUtility.systemCopyBuffer = "";
			QuitRequested = false;
			speechRequest = null;
			Resources.ClearCache();
			PlayerPrefs.Reload();
		}

		public static void Frame() => Engine.Frame();

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Ceiling(seconds / Time.Step - 0.001); i > 0; i--)
				Frame();
		}

		public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f)
		{
			for (int i = (int)Math.Ceiling(maxSeconds / Time.Step); i > 0; i--) {
				if (condition())
					return true;
				Frame();
			}
			return condition();
		}

		// The active scene object whose path from its root ends with path; the last in depth-first order.
		// A name matches with or without the "(Clone)" that Instantiate appends.
		public static GameObject Find(string path)
		{
			var want = path.Split('/');
			return Engine.SceneObjects().LastOrDefault(g => {
				var at = g;
				for (int i = want.Length - 1; i >= 0; i--, at = at.parent)
					if (at == null || at.name != want[i] && at.name != want[i] + "(Clone)")
						return false;
				return true;
			});
		}

		// Clicks the Button (onClick) or Toggle (flips isOn) at path, then runs one frame.
		public static bool Click(string path)
		{
			// Otherwise the last button showing that text, for same-named buttons such as a list of choices.
			var g = Find(path) ?? Engine.SceneObjects().LastOrDefault(x => x.GetComponent<Selectable>() && x.GetComponentInChildren<Text>()?.text == path);
			var s = g ? g.GetComponents<Selectable>().FirstOrDefault(x => x is Button || x is Toggle) : null;
			if (!s || !s.interactable || !s.enabled)
				return false;
			Select(g);
			Deliver(() => {
				if (s is Button b)
					b.onClick.Invoke();
				else
					((Toggle)s).isOn = !((Toggle)s).isOn;
			});
			return true;
		}

		// Sets the text of the InputField at path and raises onEndEdit, then runs one frame.
		public static bool Type(string path, string text)
		{
			var g = Find(path);
			var f = g ? g.GetComponent<InputField>() : null;
			if (!f || !f.interactable)
				return false;
			Select(g);
			Deliver(() => {
				f.text = text;
				f.onEndEdit.Invoke(text);
			});
			return true;
		}

		// The key is down for one frame, then up for the next.
		public static void Key(KeyCode key)
		{
			Input.down = Input.held = key;
			Frame();
			Input.down = Input.held = KeyCode.None;
			Input.up = key;
			Frame();
			Input.up = KeyCode.None;
		}

		public static void RequestSpeech(string objectName, string methodName) => speechRequest = (objectName, methodName);

		// Delivers recognised speech to the method named by the last RequestSpeech, then runs one frame.
		public static void Say(string text)
		{
			var request = speechRequest;
			speechRequest = null;
			Deliver(() => {
				if (request == null)
					return;
				var g = Engine.SceneObjects().FirstOrDefault(x => x.name == request.Value.obj);
				foreach (var c in g ? g.components.OfType<MonoBehaviour>().ToArray() : new MonoBehaviour[0])
					Engine.Send(c, request.Value.method, text);
			});
		}

		static void Select(GameObject g)
		{
			var es = EventSystem.current;
			if (es)
				es.SetSelectedGameObject(g);
		}

		// Runs an input callback as the event system does (an exception is logged), then one frame.
		static void Deliver(Action action)
		{
			Engine.StartPending();
			try {
				action();
			} catch (Exception e) {
				Debug.LogException(e is TargetInvocationException t ? t.InnerException : e);
			}
			Frame();
		}

		// One line per active object under the UI_ROOT object, indented two spaces per depth.
		public static string Show()
		{
			var sb = new StringBuilder();
			var root = GameObject.FindGameObjectWithTag("UI_ROOT");
			if (root)
				foreach (var child in root.children)
					ShowObject(child, 0, sb);
			return sb.ToString();
		}

		static void ShowObject(GameObject g, int depth, StringBuilder sb)
		{
			if (!g.activeSelf)
				return;
			sb.Append(' ', depth * 2).Append(g.name);
			var text = g.GetComponent<Text>();
			if (text)
				sb.Append(" Text: \"").Append(text.text).Append('"');
			var field = g.GetComponent<InputField>();
			if (field)
				sb.Append(" InputField: \"").Append(field.text).Append('"');
			var button = g.GetComponent<Button>();
			if (button)
				sb.Append(button.interactable && button.enabled ? " [button]" : " [button, disabled]");
			var toggle = g.GetComponent<Toggle>();
			if (toggle)
				sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
			var image = g.GetComponent<Image>();
			if (image && image.sprite && !string.IsNullOrEmpty(image.sprite.name))
				sb.Append(" Image: \"").Append(image.sprite.name).Append('"');
			sb.Append('\n');
			foreach (var child in g.children)
				ShowObject(child, depth + 1, sb);
		}
	}
}
