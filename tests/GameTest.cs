using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the job tests: a stand-in game server on a free port, a fresh data folder, and the scene the
/// start program builds, run through the engine stand-in.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly GameServer.Server server = new GameServer.Server();
	protected readonly List<string> output = new List<string>();
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		server.Start(0, GameServer.Server.FindDataDir());
		StandInHost.PersistentDataPath = dataPath;
		StandInHost.ServerUrl = server.Url;
		StandInHost.Platform = RuntimePlatform.WindowsPlayer;
		StandInHost.Output = s => output.Add(s);
		StandInHost.Reset();
		// Settings and the records live as long as the process; each test reads its own data folder, as a fresh start.
		typeof(Settings).GetField("__instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		UserData.instance.trRecords = new TrRecords();
		Program.buildScene();
		StandInHost.Run(2f);
	}

	public void Dispose()
	{
		StandInHost.Reset();
		server.Stop();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}

	protected void login(string id = "member1", string pass = "pass1234")
	{
		Assert.True(StandInHost.Type("InputID", id));
		Assert.True(StandInHost.Type("InputPass", pass));
		Assert.True(StandInHost.Click("BtnLogin"));
		StandInHost.Run(5f);
	}

	protected void click(string path)
	{
		Assert.True(StandInHost.Click(path), "not clickable: " + path + "\n" + StandInHost.Show());
	}

	protected bool shown(string path)
	{
		return StandInHost.Find(path) != null;
	}

	// The text on the object at path (its own Text, else its first child's); null when it isn't shown.
	protected static string text(string path)
	{
		var g = StandInHost.Find(path);
		return g ? g.GetComponentInChildren<UnityEngine.UI.Text>().text : null;
	}

	protected static string message()
	{
		return text("MessagePopup/Message");
	}

	protected bool printed(string text)
	{
		return output.Exists(l => l.Contains(text));
	}
}
