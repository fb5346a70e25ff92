using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TodayTrainingTests : GameTest
{
	bool popup() { return shown("MessagePopup(Clone)/Message"); }

	void until(Func<bool> condition, string what, float seconds = 60f)
	{
		Assert.True(StandInHost.RunUntil(condition, seconds), what + "\n" + StandInHost.Show());
	}

	// Waits for the popup of a step and answers it with OK.
	void ok(string step, string msg = null)
	{
		// Waits for the step and its popup together, so an OK never lands on the previous step's
		// popup.
		until(() => shown(step) && popup(), step);
		if (msg != null) Assert.Equal(msg, message());
		var shownPopup = StandInHost.Find("MessagePopup(Clone)");
		// The OK sits under group1 or group2 depending on the popup's buttons.
		click(shown("MessagePopup(Clone)/group1/BtnOk") ? "MessagePopup(Clone)/group1/BtnOk" : "MessagePopup(Clone)/group2/BtnOk");
		// Unity's == reports a destroyed object as null, so this waits until the popup is gone.
		until(() => shownPopup == null, "popup closed", 2f);
	}

	void writeTodayRows(params (int daysBack, int level)[] rows)
	{
		Directory.CreateDirectory(dataPath);
		// Each row is dated daysBack days before now, with tab-separated fields and a fixed 8 of
		// 10 score.
		File.WriteAllLines(Path.Combine(dataPath, "record_today.txt"), rows.Select(r =>
			"date=" + DateTime.Now.AddDays(-r.daysBack).ToString("yyyyMMddHHmmss") + "\tlevel=" + r.level + "\tlv" + r.level + "=B\tcorrect_cnt=8\ttotal_cnt=10"));
	}

	void startToday()
	{
		login();
		click("BottomMenu/BtnToday");
		click("TodayTr(Clone)/BtnStart");
	}

	string[] levelWords(int level, Func<GameServer.Server.Word, string> field)
	{
		// A level holds the words with pkidx (level-1)*10+1 to level*10: level 12 gives 111 to
		// 120.
		return server.Words.Where(w => w.pkidx > (level - 1) * 10 && w.pkidx <= level * 10).Select(field).ToArray();
	}

	// Answers every question of the English test with the word the question asks for.
	void answerTest(int level)
	{
		var jp = levelWords(level, w => w.word_jp);
		var en = levelWords(level, w => w.word_en);
		for (int q = 1; q <= 10; q++)
		{
			// Waiting for the "q/" counter keeps each click on a fresh question.
			until(() => text("Board/Lv").StartsWith(q + "/"), "question " + q);
			// jp and en are built from the same words in the same order, so the question's index
			// in jp gives its English answer.
			var answer = en[Array.IndexOf(jp, text("Board/Question"))];
			// First throws when none of the ten answers fits.
			var i = Enumerable.Range(0, 10).First(n => text("Answers/Answer" + n) == answer);
			click("Answers/Answer" + i);
		}
	}

	[Fact]
	public void DailyRunGoesThroughEveryStepToANewRowOnTheTodayTab()
	{
		startToday();
		Assert.Equal("たろう", text("TodayReady(Clone)/Message"));
		Assert.False(AppEvent.isPlayingBGM());
		// Nothing pops up in the first five seconds of the ready screen.
		StandInHost.Run(5f);
		Assert.False(popup());
		ok("TodayTr(Clone)", StringsRes.format("FMT_GUIDE_TODAY_TR_STEP", 12));
		Assert.False(shown("TodayReady(Clone)"));
		ok("FlashBackTr(Clone)", StringsRes.get("MSG_FLASHBACK_START"));
		until(popup, "flashback end");
		Assert.Contains(text("FlashBackTr(Clone)/Word").Split('\n')[0], levelWords(12, w => w.word_en));
		ok("FlashBackTr(Clone)", StringsRes.get("MSG_FLASHBACK_END"));
		ok("InstallWords(Clone)", StringsRes.format("TXT_GUIDE_TODAY_ENG", 12));
		ok("EnglishTest(Clone)", StringsRes.get("TXT_GUIDE_TODAY_ENG_TEST"));
		// Every English sound of level 12 has played before the test's guide is answered.
		Assert.True(levelWords(12, w => "Sound: " + Path.GetFileNameWithoutExtension(w.snd_en)).All(printed));
		// The ten answers are exactly the level's ten English words, in any order.
		Assert.Equal(levelWords(12, w => w.word_en).OrderBy(s => s), Enumerable.Range(0, 10).Select(n => text("Answers/Answer" + n)).OrderBy(s => s));
		answerTest(12);
		until(() => shown("TrainingResult(Clone)/BtnHome"), "training result", 30f);
		// One more frame lets the result count settle before it is read.
		StandInHost.Frame();
		Assert.Equal("10/10", text("TrainingResult(Clone)/CorrectCount"));
		click("TrainingResult(Clone)/BtnHome");
		until(() => shown("Fragment/TrRecord_Today(Clone)"), "TODAY tab", 10f);
		var record = UserData.instance.trRecords.todayTr_record;
		// One row, dated today at level 12, in memory and in the file.
		Assert.Equal(1, record.getRecordItemCount());
		Assert.Equal(DateTime.Today, record.getRecordRow(0).date.Date);
		Assert.Equal(12, record.find(DateTime.Today, DateTime.Today).level);
		Assert.Contains("level=12", File.ReadAllText(Path.Combine(dataPath, "record_today.txt")));
		Assert.False(shown("FlashBackTr(Clone)") || shown("InstallWords(Clone)") || shown("EnglishTest(Clone)"));
		click("BrainResult(Clone)/SystemMenu(Clone)/BtnBack");
		until(() => shown("TopMenu(Clone)") && !shown("TodayTr(Clone)") && !shown("BrainResult(Clone)"), "top menu", 5f);
		Assert.DoesNotContain(output, l => l.Contains("Exception"));
	}

	[Fact]
	public void StudyAgainOffersTheLevelOfTwoWeeksAgoAndRunsItsTestBeforeTheDailyRun()
	{
		// A row 14 days back at level 3 falls in the two-week window.
		writeTodayRows((14, 3));
		startToday();
		until(() => shown("PastStudyPopup(Clone)/Content/PastStudyItem(Clone)"), "study-again popup", 10f);
		Assert.Equal(StringsRes.format("FMT_STUDY_AGAIN_INFO", StringsRes.get("TXT_2WEEK"), 3), text("PastStudyItem(Clone)/Text"));
		click("PastStudyItem(Clone)");
		until(() => !shown("PastStudyPopup(Clone)"), "study-again popup closed", 2f);
		// Choosing the offer runs the level-3 test first and remembers its level.
		ok("EnglishTest(Clone)", StringsRes.format("TXT_GUIDE_ENG_TEST_PLAY_RANK", 3));
		Assert.Equal(3, Settings.instance.last_study_again_lv);
		answerTest(3);
		Assert.Contains("レベル3", text("Board/Lv"));
		until(() => shown("TrainingResult(Clone)/BtnHome"), "repeat test result", 30f);
		click("TrainingResult(Clone)/BtnHome");
		ok("FlashBackTr(Clone)", StringsRes.get("MSG_FLASHBACK_START"));
		Assert.False(shown("EnglishTest(Clone)"));
		// Only the row written before start is present: the repeat test adds none, and the daily
		// run goes on with the flashback.
		Assert.Equal(1, UserData.instance.trRecords.todayTr_record.getRecordItemCount());
	}

	[Fact]
	public void TodaySettingsToggleAStepAndCloseSavesSettings()
	{
		login();
		click("BottomMenu/BtnToday");
		click("TodayTr(Clone)/BtnSettings");
		// With today_step at 2, unticking install stores en_today_2 as 0 and leaves en_today_1
		// alone.
		Settings.instance.today_step = 2;
		click("TodaySettings(Clone)/InstallWords");
		Assert.False(StandInHost.Find("TodaySettings(Clone)/InstallWords").GetComponent<Toggle>().isOn);
		Assert.Equal(0, PlayerPrefs.GetInt("en_today_2", 1));
		Assert.Equal(1, PlayerPrefs.GetInt("en_today_1", 1));
		var file = Path.Combine(dataPath, "settings.json");
		// The file is removed so that only closing the settings can write it again, here with
		// today_step 0.
		File.Delete(file);
		click("TodaySettings(Clone)/BtnClose");
		Assert.Contains("\"today_step\":0", File.ReadAllText(file));
		until(() => !shown("TodaySettings(Clone)"), "settings closed", 2f);
		click("TodayTr(Clone)/BtnSettings");
		Assert.False(StandInHost.Find("TodaySettings(Clone)/InstallWords").GetComponent<Toggle>().isOn);
		Assert.True(StandInHost.Find("TodaySettings(Clone)/FlashBack").GetComponent<Toggle>().isOn);
	}

	[Theory]
	[InlineData("FlashBackTr/BtnClose", "MSG_FLASHBACK_CANCEL")]
	[InlineData("InstallWords/BtnQuit", "TXT_CANCEL_INSTALL_WORDS")]
	[InlineData("EnglishTest/BtnClose", "TXT_CANCEL_TR")]
	public void CancellingAStepEndsTheRunAndResumesTheBgm(string close, string cancelMsg)
	{
		startToday();
		ok("TodayTr(Clone)", StringsRes.format("FMT_GUIDE_TODAY_TR_STEP", 12));
		ok("FlashBackTr(Clone)", StringsRes.get("MSG_FLASHBACK_START"));
		// The steps before the one being closed must be passed first; the English test also needs
		// its guide answered.
		if (!close.StartsWith("FlashBackTr"))
		{
			ok("FlashBackTr(Clone)", StringsRes.get("MSG_FLASHBACK_END"));
			ok("InstallWords(Clone)");
		}
		if (close.StartsWith("EnglishTest")) ok("EnglishTest(Clone)");
		StandInHost.Run(1f);
		click(close);
		Assert.Equal(StringsRes.get(cancelMsg), message());
		click("MessagePopup(Clone)/group2/BtnOk");
		until(() => !shown(close), "run ended", 5f);
		// Ten more seconds check that no step starts again after the cancel.
		StandInHost.Run(10f);
		Assert.False(shown("FlashBackTr(Clone)") || shown("InstallWords(Clone)") || shown("EnglishTest(Clone)") || popup());
		Assert.True(AppEvent.isPlayingBGM());
		Assert.True(shown("TodayTr(Clone)/BtnStart"));
		// A cancelled run records no row.
		Assert.Equal(0, UserData.instance.trRecords.todayTr_record.getRecordItemCount());
	}

	// Study-again windows: 30-32 days (one month), 14-16 (two weeks), and 7-9 (one week) only when
	// nothing falls in the two-week window. Rows are "daysBack:level", offers "window:level".
	[Theory]
	[InlineData("33:1,17:2,13:3,10:4,6:5", "")]
	[InlineData("32:1,16:2", "TXT_1MONTH:1,TXT_2WEEK:2")]
	[InlineData("30:1,9:2", "TXT_1MONTH:1,TXT_1WEEK:2")]
	[InlineData("15:2,7:3", "TXT_2WEEK:2")]
	public void StudyAgainOffersOnlyRowsInsideItsWindows(string rows, string offers)
	{
		// Rows are written newest first. In the first case 33, 17, 13, 10 and 6 days all miss the
		// windows, so the guide shows at once; in the last, 7 days isn't offered because 15 fills
		// the two-week window.
		writeTodayRows(rows.Split(',').Select(r => r.Split(':')).Select(r => (int.Parse(r[0]), int.Parse(r[1]))).OrderBy(r => r.Item1).ToArray());
		startToday();
		until(() => popup() || shown("PastStudyPopup(Clone)"), "study-again popup or guide", 10f);
		if (offers == "")
		{
			Assert.Equal(StringsRes.format("FMT_GUIDE_TODAY_TR_STEP", 12), message());
			return;
		}
		var items = StandInHost.Find("PastStudyPopup(Clone)/Content").GetComponentsInChildren<PastStudyItemCtrl>();
		Assert.Equal(offers.Split(',').Select(o => o.Split(':')).Select(o => StringsRes.format("FMT_STUDY_AGAIN_INFO", StringsRes.get(o[0]), int.Parse(o[1]))), items.Select(i => i.textView.text));
		// BtnToday passes over the offers and starts the daily run at its flashback.
		click("PastStudyPopup(Clone)/BtnToday");
		ok("FlashBackTr(Clone)", StringsRes.get("MSG_FLASHBACK_START"));
	}
}
