using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpeedTrainingTests : GameTest
{
	/// <summary>
	/// Each course has its own record_&lt;name&gt;.txt; a missing file counts as no rows.
	/// </summary>
	string[] recordLines(string name) { var f = Path.Combine(dataPath, "record_" + name + ".txt"); return File.Exists(f) ? File.ReadAllLines(f) : new string[0]; }

	void until(string path, float seconds = 120) { Assert.True(StandInHost.RunUntil(() => shown(path), seconds), "never shown: " + path + "\n" + StandInHost.Show()); }

	// Starts a drill from its guide popup.
	void startDrill(string drill)
	{
		Assert.True(StandInHost.RunUntil(() => shown(drill) && shown("MessagePopup/group1/BtnOk"), 120), drill + "\n" + StandInHost.Show());
		click("MessagePopup/group1/BtnOk");
	}

	// Opens the speed training from the bottom menu and starts a run: BGM paused, first drill shown.
	void startRun(string button)
	{
		login();
		click("BottomMenu/BtnSpeed");
		until("MainFragment/SpeedTraining/" + button, 5);
		click(button);
		// The BGM stops as soon as a run starts.
		Assert.False(AppEvent.isPlayingBGM());
		startDrill("EyeMuscleTr");
		startDrill("ViewExpansionTr");
		until("FixedReadingTr");
		Assert.False(shown("ViewExpansionTr"));
	}

	// Runs a whole run to its result tab and checks the new row; returns the seconds the two reading drills took.
	float runToResult(string minutes)
	{
		string tab = "TrRecord_Speed" + minutes + "min", record = "speed_" + minutes + "min";
		startRun("Btn" + minutes + "min");
		// Time.time follows the simulated clock the host advances.
		float start = Time.time;
		until("SpeedRememberTr/GuidePopup/group1/BtnOk");
		Assert.False(shown("FixedReadingTr") || AppEvent.isPlayingBGM());
		click("SpeedRememberTr/GuidePopup/group1/BtnOk");
		until("BrainResult/Fragment/" + tab, 200);
		float seconds = Time.time - start;
		// The tab of the course just run is disabled because it is the one shown.
		Assert.False(StandInHost.Find("BrainResult/Tabs/TabSPEED_" + minutes).GetComponent<Button>().interactable);
		var now = DateTime.Now;
		Assert.Equal(StringsRes.format("FMT_YYYYMMDD", now.Year, now.Month, now.Day), text("BrainResult/Date"));
		// Columns clear_eye, clear_fix, clear_speed, clear_viewex: the eye drill pushes its clear only in today's training.
		Assert.Equal(new[] { "", "1", "1", "1" }, Enumerable.Range(0, 4).Select(i => text(tab + "/Row" + i + "/Value")));
		// Assert.Single fails unless the file holds exactly one line, and returns it.
		var line = Assert.Single(recordLines(record));
		Assert.Contains("date=" + now.ToString("yyyyMMdd"), line);
		click("BrainResult/SystemMenu/BtnBack");
		StandInHost.Run(1f);
		Assert.False(shown("BrainResult"));
		Assert.True(shown("MainFragment/SpeedTraining/Btn" + minutes + "min"));
		Assert.True(AppEvent.isPlayingBGM());
		return seconds;
	}

	[Fact]
	public void ThreeMinuteRunGoesThroughItsDrillsToTheSpeed3Tab()
	{
		float reading = runToResult("3");
		// A three-minute run reaches its result in 60 to 100 simulated seconds and writes nothing
		// to the five-minute file.
		Assert.InRange(reading, 60f, 100f);
		Assert.Empty(recordLines("speed_5min"));
	}

	[Fact]
	public void FiveMinuteRunReadsLongerAndEndsOnTheSpeed5Tab()
	{
		float reading = runToResult("5");
		// The five-minute run takes 120 to 170 seconds and leaves the three-minute file empty.
		Assert.InRange(reading, 120f, 170f);
		Assert.Empty(recordLines("speed_3min"));
	}

	[Fact]
	public void ClosingADrillAsksFirstAndOnOkEndsTheRunAppliesNothingAndRestartsTheBgm()
	{
		startRun("Btn3min");
		until("SpeedRememberTr/GuidePopup/group1/BtnOk");
		click("SpeedRememberTr/GuidePopup/group1/BtnOk");
		// A line holds seven words before the next one starts.
		Assert.True(StandInHost.RunUntil(() => text("SpeedRememberTr/Content") == "Long long ago, there was an old ", 10), text("SpeedRememberTr/Content"));
		StandInHost.Run(3f);
		click("SpeedRememberTr/BtnClose");
		Assert.Equal(StringsRes.get("TXT_CANCEL_TR"), message());
		// Time stops while the cancel question is open; Cancel resumes at normal speed.
		Assert.Equal(0f, Time.timeScale);
		click("MessagePopup/group2/BtnCancel");
		StandInHost.Run(2f);
		Assert.True(shown("SpeedRememberTr"));
		Assert.Equal(1f, Time.timeScale);
		click("SpeedRememberTr/BtnClose");
		// OK ends the run with no result screen and no record row, and brings back the menu and
		// the BGM.
		click("MessagePopup/group2/BtnOk");
		StandInHost.Run(2f);
		Assert.False(shown("SpeedRememberTr"));
		Assert.False(shown("BrainResult"));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(AppEvent.isPlayingBGM());
		Assert.Empty(recordLines("speed_3min"));
		Assert.True(shown("MainFragment/SpeedTraining/Btn3min"));
	}
}
