/*
 * Drives the brain check-up and its training records through StandInHost by scene paths, and
 * checks what the server's TotalRecords receives, the user's brain count, the record screen's
 * dated rows and ranks, and the record file read back from the data folder. startCheckUp runs the
 * sound check and the ten words. checkUp adds the recall test, the three English tests and the
 * BRAIN tab of the result screen. The answers table lets englishTest pick a right or wrong button
 * by the prompt's text. pressed makes every ok call wait for an OK button object it has not
 * clicked before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BrainDocTests : GameTest
{
	// The check-up's English test sample: prompt text -> correct answer.
	static readonly Dictionary<string, string> answers = File.ReadLines(Path.Combine(StandInHost.ResourcesPath, "samples", "no_doc_test_data.csv"))
		.Skip(1).Select(l => l.Split(',')).ToDictionary(p => p[1], p => p[2]);
	/// <summary>
	/// OK buttons already clicked, by object, so a popup whose button object stays in the scene is
	/// not taken twice.
	/// </summary>
	readonly HashSet<GameObject> pressed = new HashSet<GameObject>();

	/// <summary>
	/// Reads the sprite name of the Rank image in the given row of the BRAIN record, or an empty
	/// string when the image has no sprite.
	/// </summary>
	string rank(int row) { var s = StandInHost.Find("TrRecord_BrainDoc/Row" + row + "/Rank").GetComponent<Image>().sprite; return s ? s.name : ""; }
	string today { get { return StringsRes.format("FMT_YYYYMMDD", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day); } }

	// Clicks OK on the next message popup (on the sound check and on a cancel question, OK goes on).
	void ok()
	{
		string path = null;
		// group1 is tried before group2. The assignment inside the condition is always non-null,
		// and it records which path matched so that the click after the wait uses it. The wait
		// gives up after 120 s.
		Assert.True(StandInHost.RunUntil(() => new[] { "MessagePopup/group1/BtnOk", "MessagePopup/group2/BtnOk" }.Any(p =>
		{
			var b = StandInHost.Find(p);
			return b && pressed.Add(b) && (path = p) != null;
		}), 120), "no popup:\n" + StandInHost.Show());
		click(path);
	}

	// Starts the check-up from the top menu: the sound check, then the ten words shown and played, up to the recall test.
	void startCheckUp()
	{
		click("TopMenu/BtnBrainDoc");
		click("BrainDoc/BtnStart");
		Assert.True(printed("Sound: SND_TEST"));
		ok();
		// apple is the first of the ten words listed in checkUp, and the wait gives it up to 5 s
		// to appear.
		Assert.True(StandInHost.RunUntil(() => text("ListeningTr/WordList/Word") == "apple", 5));
		ok();
		// juice is the tenth word, so its sound shows that the whole list was played.
		Assert.True(printed("Sound: juice"));
	}

	// Answers the five questions of an English test right, wrong, or (null) lets each 6 s run out; then OK on its result.
	void englishTest(bool? right)
	{
		// q starts empty, so the first wait lasts only until any question is on the board.
		string q = "";
		// With right null the loop is skipped, and ok waits out the five 6 s limits, 30 s in all,
		// within its 120 s.
		for (int i = 0; right != null && i < 5; i++)
		{
			Assert.True(StandInHost.RunUntil(() => text("Board/Question") != q, 10));
			q = text("Board/Question");
			// This takes the first non-empty answer of Answer0 to Answer9 whose match with the
			// sample's answer equals right. A prompt missing from the sample, or no such button,
			// makes the test throw.
			click("Answers/Answer" + Enumerable.Range(0, 10).First(n => text("Answer" + n + "/Text") != "" && (text("Answer" + n + "/Text") == answers[q]) == right));
		}
		ok();
	}

	// A whole check-up: one tap in the recall test then its 30 s run out (later taps on the target words count for nothing), the three English tests, the BRAIN tab.
	void checkUp(bool? right)
	{
		startCheckUp();
		click("Choices/BtnSample");
		// The wait of 40 s covers the recall test's 30 s.
		Assert.True(StandInHost.RunUntil(() => message() == StringsRes.get("TXT_GUIDE_NEXT_TO_ENG"), 40));
		string found = text("Test/CorrectCnt");
		// StandInHost.Click is used here and not click, so a word that can no longer be pressed
		// does not fail the test.
		foreach (var w in new[] { "apple", "bird", "chair", "dog", "egg", "flower", "guitar", "house", "island", "juice" }) StandInHost.Click(w);
		Assert.Equal(found, text("Test/CorrectCnt"));
		ok();
		ok();
		for (int lv = 1; lv <= 3; lv++) englishTest(right);
		Assert.True(StandInHost.RunUntil(() => shown("BrainResult/Fragment/TrRecord_BrainDoc"), 10), StandInHost.Show());
	}

	[Fact]
	public void CheckUpFromTheTopMenuReportsTheTotalRecordAndShowsANewDatedRowWhoseRanksFollowTheAnswers()
	{
		login();
		int brain = UserData.instance.brain;
		checkUp(true);
		// Exactly one total record is expected for member1 after one check-up.
		var sent = Assert.Single(server.TotalRecords["member1"]);
		Assert.Equal(new[] { "0", "0", "0", "0" }, new[] { "listening", "english_element", "english_middle", "english_high" }.Select(k => sent[k]));
		Assert.Equal(brain + 1, UserData.instance.brain);
		Assert.Equal(today, text("BrainResult/Date"));
		// With every answer right, row 2 shows the S rank.
		Assert.Equal("number_s", rank(2));
		click("BrainResult/SystemMenu/BtnBack");
		Assert.True(StandInHost.RunUntil(() => shown("TopMenu/BtnBrainDoc") && !shown("BrainResult") && !shown("BrainDoc"), 5));

		checkUp(null);
		Assert.Equal(2, server.TotalRecords["member1"].Count);
		// The second run timed out, so its newest row shows E in rows 2 to 4, and BtnNext pages
		// back to the first run's S rows.
		Assert.Equal(new[] { "number_e", "number_e", "number_e" }, new[] { rank(2), rank(3), rank(4) });
		click("TrRecord_BrainDoc/BtnNext");
		Assert.Equal(new[] { "number_s", "number_s", "number_s" }, new[] { rank(2), rank(3), rank(4) });
	}

	[Fact]
	public void CancellingTheCheckUpMidWayReturnsToBrainDocWithNothingApplied()
	{
		login();
		int brain = UserData.instance.brain;
		startCheckUp();
		ok();
		ok();
		englishTest(true);
		StandInHost.Run(2f);
		click("EnglishTest/BtnClose");
		// This OK answers the cancel question, and nothing is sent or saved.
		ok();
		Assert.True(StandInHost.RunUntil(() => !shown("EnglishTest"), 5));
		Assert.True(shown("BrainDoc/BtnStart"));
		Assert.True(AppEvent.isPlayingBGM());
		Assert.Empty(server.TotalRecords);
		Assert.Equal(brain, UserData.instance.brain);
		var rec = UserData.instance.trRecords.brainDoc_record;
		// load re-reads the record from the data folder, so a row saved by the cancelled run would
		// be counted here.
		rec.load();
		Assert.Equal(0, rec.getRecordItemCount());
	}

	[Fact]
	public void TrainingRecordsScreenPagesThroughItsTabsAndAnEmptyRecordShowsNoDate()
	{
		// Two rows, newest first, as tab-separated key=value fields.
		File.WriteAllLines(Path.Combine(dataPath, "record_braindoc.txt"), new[] { "date=20240305120000\tlv1=S\tlv2=A\tlv3=B", "date=20231224090000\tlv1=E\tlv2=E\tlv3=E" });
		login();
		click("TopMenu/BtnResult");
		Assert.True(StandInHost.RunUntil(() => shown("BrainResult/Fragment/TrRecord_Total"), 5));
		Assert.Equal("", text("BrainResult/Date"));
		click("Tabs/TabBRAIN");
		Assert.Equal("2024年3月5日", text("BrainResult/Date"));
		// Rows 2 to 4 are lv1 to lv3. Row 0 expects A where those are S, A and B.
		Assert.Equal(new[] { "number_s", "number_a", "number_b", "number_a" }, new[] { rank(2), rank(3), rank(4), rank(0) });
		click("TrRecord_BrainDoc/BtnNext");
		// There are only two records. Next twice then Prev once returns to the 2024 row, so the
		// second Next must stay on the oldest row.
		click("TrRecord_BrainDoc/BtnNext");
		Assert.Equal("2023年12月24日", text("BrainResult/Date"));
		click("TrRecord_BrainDoc/BtnPrev");
		Assert.Equal("2024年3月5日", text("BrainResult/Date"));
		// Each entry is a tab name and its fragment's suffix, separated by a colon.
		foreach (var tab in new[] { "SPEED_3:Speed3min", "SPEED_5:Speed5min", "ENGLISH:EngTest", "TODAY:Today" })
		{
			click("Tabs/Tab" + tab.Split(':')[0]);
			Assert.True(shown("Fragment/TrRecord_" + tab.Split(':')[1]) && !shown("Fragment/TrRecord_BrainDoc"), tab);
			click("TrRecord_" + tab.Split(':')[1] + "/BtnNext");
			Assert.Equal("", text("BrainResult/Date"));
		}
		click("BrainResult/SystemMenu/BtnBack");
		Assert.True(StandInHost.RunUntil(() => !shown("BrainResult") && shown("TopMenu/BtnResult"), 5));
	}

	[Fact]
	public void RecordKeepsAPendingTempThroughLoadAndAppliesItAsTheNewestDatedRowReadBackFromTheDataFolder()
	{
		// Every step uses a new TrRecords, so state passes from one step to the next only through
		// the files saved in the data folder.
		var rec = new TrRecords().brainDoc_record;
		rec.pushTempRecord(new DateTime(2023, 1, 2, 3, 4, 5), "lv1", TrainingRank.A);
		rec.saveTempRecord();
		rec.load();
		rec.applyTempRecord();
		rec.save();
		var other = new TrRecords().brainDoc_record;
		other.pushTempRecord(new DateTime(2024, 6, 7, 8, 9, 10), "lv1", TrainingRank.S);
		other.saveTempRecord();
		var fresh = new TrRecords().brainDoc_record;
		fresh.load();
		fresh.applyTempRecord();
		fresh.save();

		var back = new TrRecords().brainDoc_record;
		Assert.True(File.Exists(Path.Combine(dataPath, "record_braindoc.txt")));
		Assert.Equal(new[] { new DateTime(2024, 6, 7, 8, 9, 10), new DateTime(2023, 1, 2, 3, 4, 5) }, new[] { back.getRecordRow(0).date, back.getRecordRow(1).date });
		// cols[2] holds the lv1 rank.
		Assert.Equal(new[] { "S", "A" }, new[] { back.getRecordRow(0).cols[2], back.getRecordRow(1).cols[2] });
		back.load();
		back.applyTempRecord();
		// The count stays at 2, so applying a second time adds no row.
		Assert.Equal(2, back.getRecordItemCount());
	}

	[Theory]
	[InlineData("S", "C", "E", TrainingRank.C)]
	[InlineData("A", "B", "B", TrainingRank.B)]
	[InlineData("S", "S", null, TrainingRank.B)]
	public void ListenRankIsTheMeanOfTheThreeListeningTestsAnUnrecordedOneCountingLowest(string lv1, string lv2, string lv3, TrainingRank listen)
	{
		var rec = new BrainDocTrRecord();
		var now = DateTime.Now;
		foreach (var kv in new[] { ("lv1", lv1), ("lv2", lv2), ("lv3", lv3) })
			if (kv.Item2 != null) rec.pushTempRecord(now, kv.Item1, kv.Item2);
		Assert.Equal(listen, rec.getTempRecord().getListenRank());
	}
}
