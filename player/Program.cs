// The start program: plays the part of the Unity player and of the main scene, then reads typed commands.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
	/// <summary>
	/// Builds what the main scene holds: the UI root, an EventSystem, and the App object with AppEvent
	/// and its BGMPlayer child, App's entry prefab being the Login prefab.
	/// </summary>
	public static GameObject buildScene()
	{
		var ui_root = new GameObject("Canvas");
		ui_root.tag = Defines.Tags.UIRoot;
		new GameObject("EventSystem").AddComponent<EventSystem>();

		var app = new GameObject("App");
		app.SetActive(false);
		var bgm = new GameObject("BGMPlayer");
		bgm.transform.SetParent(app.transform);
		bgm.AddComponent<BGMPlayer>();
		var bgm_src = bgm.GetComponent<AudioSource>();
		bgm_src.clip = Resources.Load<AudioClip>("sounds/bgm");
		bgm_src.loop = true;
		bgm_src.playOnAwake = false;
		app.AddComponent<App>().entryPrefab = Resources.Load<GameObject>("Login");
		app.AddComponent<AppEvent>();
		app.SetActive(true);
		return app;
	}

	public static int Main()
	{
		buildScene();
		StandInHost.Run(2f);
		Console.WriteLine("Ready. Commands: click PATH | type PATH TEXT | key KEYCODE | say TEXT | wait SECONDS | show | quit");
		string line;
		while (!StandInHost.QuitRequested && (line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0)
				continue;
			var parts = line.Split(' ', 2);
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0]) {
			case "click":
				if (!StandInHost.Click(arg))
					Console.WriteLine("No clickable object: " + arg);
				break;
			case "type":
				var typed = arg.Split(' ', 2);
				if (!StandInHost.Type(typed[0], typed.Length > 1 ? typed[1] : ""))
					Console.WriteLine("No input field: " + typed[0]);
				break;
			case "key":
				KeyCode key;
				if (Enum.TryParse(arg, true, out key))
					StandInHost.Key(key);
				else
					Console.WriteLine("Unknown key: " + arg);
				break;
			case "say":
				StandInHost.Say(arg);
				break;
			case "wait":
				float seconds;
				if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					StandInHost.Run(seconds);
				else
					Console.WriteLine("Not a number: " + arg);
				break;
			case "show":
				Console.Write(StandInHost.Show());
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("Unknown command: " + parts[0]);
				break;
			}
			// Lets what the command started settle before the next one is read.
			if (!StandInHost.QuitRequested)
				StandInHost.Run(0.5f);
		}
		if (!StandInHost.QuitRequested)
			Application.Quit();
		return 0;
	}
}
