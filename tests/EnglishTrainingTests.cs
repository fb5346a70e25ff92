/*
 * Drives the English training screens through StandInHost. This covers a phrase step's flashback,
 * install, test and result, the play settings, the random and rank-up exams, favourites kept on
 * the server, and pattern groups. drive polls each frame and clicks every new one-button OK popup
 * once, so flows with messages can run without help. answerTests reads the running EngTest's
 * private question enumerator by reflection to click a right or a wrong answer. The tests check
 * user data, the server's accounts and favourites, the sounds written to output, and that no
 * output line starts with Exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class EnglishTrainingTests : GameTest
{
	/// <summary>
	/// OK buttons already clicked, by object, so drive clicks each popup only once.
	/// </summary>
	readonly HashSet<GameObject> answered = new HashSet<GameObject>();

	// Runs until done holds, clicking OK on each one-button message on the way.
	void drive(Func<bool> done, float max = 300f)
	{
		// done is checked before each frame. The default limit is 300 s, and on timeout the
		// message carries the UI's text view.
		Assert.True(StandInHost.RunUntil(() =>
		{
			if (done()) return true;
			var ok = StandInHost.Find("MessagePopup/group1/BtnOk");
			if (ok && answered.Add(ok)) StandInHost.Click("MessagePopup/group1/BtnOk");
			return false;
		}, max), "timed out:\n" + StandInHost.Show());
	}

	// Answers every question until the result shows: the button whose text is (or is not) the answer.
	List<EngTestData.Q> answerTests(bool right)
	{
		var asked = new List<EngTestData.Q>();
		// i_q is EngTest's private enumerator of questions. Its Current is the question on the
		// board.
		var current = typeof(EngTest).GetField("i_q", BindingFlags.NonPublic | BindingFlags.Instance);
		drive(() =>
		{
			if (shown("TrainingResult")) return true;
			var test = Object.FindObjectOfType<EngTest>();
			// With no EngTest in the scene, q is null and nothing is clicked.
			var q = test ? ((IEnumerator<EngTestData.Q>)current.GetValue(test)).Current : null;
			if (q != null && !asked.Contains(q)) asked.Add(q);
			// A question stays on the board for several frames, so it is clicked again on each of
			// them, and asked keeps each question once. If no button fits, First throws.
			if (q != null) StandInHost.Click("Answers/" + test.answerBtns.First(b => (b.GetComponentInChildren<Text>().text == q.correct) == right).name);
			return false;
		});
		StandInHost.Run(0.5f);
		return asked;
	}

	void goHome()
	{
		click("TrainingResult/BtnHome");
		drive(() => !shown("TrainingResult") && !shown("EnglishTest"));
	}

	// The list cell ("Item3/Step") whose label reads text.
	static string cell(string text)
	{
		// Only active Labels count. The cell's path is the label's grandparent and parent names.
		Func<Text> find = () => Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name == "Label" && t.gameObject.activeInHierarchy && t.text == text);
		Assert.True(StandInHost.RunUntil(() => find() != null, 5f), "no cell " + text + "\n" + StandInHost.Show());
		var label = find();
		return label.transform.parent.parent.name + "/" + label.transform.parent.name;
	}

	static string step(int level) { return cell(StringsRes.format("FMT_STEP_X_V", level)); }

	/// <summary>
	/// The test fails if any output line starts with Exception.
	/// </summary>
	void noExceptions() { Assert.DoesNotContain(output, l => l.StartsWith("Exception")); }

	/// <summary>
	/// The level field of member1's account on the server.
	/// </summary>
	int serverLevel { get { return (int)server.Accounts["member1"]["level"]; } }

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PhraseStepRunsFlashbackInstallTestAndResultAndLevelsUpOnlyWhenCleared(bool allRight)
	{
		login();
		click("BottomMenu/BtnEnglish");
		click("EnglishTraining/BtnPlays");
		// Step 13 is locked before step 12 is cleared, so Click returns false and nothing opens.
		Assert.False(StandInHost.Click(step(13)));
		Assert.False(shown("WaitDlg") || shown("FlashBackTr"));
		click(step(12));
		drive(() => shown("FlashBackTr"));
		drive(() => shown("InstallWords"));
		drive(() => shown("EnglishTest"));
		// Step 12 asks ids 111 to 120, each once, in any order.
		Assert.Equal(Enumerable.Range(111, 10), answerTests(allRight).Select(q => q.id).OrderBy(i => i));
		Assert.Equal(allRight ? "10/10" : "0/10", text("TrainingResult/CorrectCount"));
		Assert.Equal(allRight, shown("TrainingResult/Clear"));
		goHome();
		// The level goes up to 13 only when all ten answers are right.
		int level = allRight ? 13 : 12;
		Assert.Equal(level, UserData.instance.level);
		Assert.Equal(level, serverLevel);
		Assert.Equal(allRight, StandInHost.Find(step(13)).GetComponent<Button>().interactable);
		var row = UserData.instance.trRecords.englishTr_record.getRecordRow(0);
		// The first four columns of the row are the step, the rank, the correct count and the
		// question count.
		Assert.Equal(new[] { "12", allRight ? "S" : "E", allRight ? "10" : "0", "10" }, row.cols.Take(4));
		noExceptions();
	}

	[Fact]
	public void PlaySettingsChangeWhatTheNextInstallPlays()
	{
		login();
		click("BottomMenu/BtnEnglish");
		Assert.Equal(Vector3.one, Object.FindObjectOfType<EnglishTrCtrl>().transform.localScale);
		click("EnglishTraining/BtnPlays");
		click("SystemMenu/BtnSetting");
		// These choose English-only sound, rate 0.5 and two loops.
		foreach (var b in new[] { "PlayType/ENG", "PlayRate/Rate0.5", "PlayCount/Count2", "PopupEngTrSetting/BtnClose" })
			click(b);
		var es = Settings.instance.eng_test_settings;
		Assert.Equal((EngTest.PlayType.ENG, 0.5f, 2), (es.play_type, es.play_rate, es.loop_count));
		click(step(12));
		drive(() => shown("InstallWords"));
		var lengths = new List<double>();
		// Output stays replaced for the rest of the test. Each word sound also records its clip's
		// length rounded to 0.01 s, and every line is still added to output.
		StandInHost.Output = s =>
		{
			if (s.StartsWith("Sound: w")) lengths.Add(Math.Round(Object.FindObjectOfType<InstallWords>().GetComponent<AudioSource>().clip.length, 2));
			output.Add(s);
		};
		drive(() => shown("EnglishTest"));
		Assert.Equal(60, lengths.Count);
		Assert.Equal(new[] { 0.33, 0.5, 1.0 }, lengths.Distinct());
		Assert.All(output.Where(s => s.StartsWith("Sound: w")), s => Assert.EndsWith("_en", s));
		noExceptions();
	}

	[Fact]
	public void RandomTestKeepsTheLevelAndTheRankUpExamRanksUp()
	{
		login();
		click("BottomMenu/BtnEnglish");
		click("EnglishTraining/BtnRankUpTest");
		click("RankUpTest/BtnRandomTest");
		var asked = answerTests(true);
		// The random test asks ten distinct ids, all from 1 to 120.
		Assert.Equal(10, asked.Select(q => q.id).Distinct().Count(i => i >= 1 && i <= 120));
		goHome();
		Assert.Equal(12, UserData.instance.level);
		Assert.Equal(12, serverLevel);
		// The list opens around step 12; dragged one cell back, it shows the rank-4 exam, on the levels of
		// rank 3, between steps 10 and 11, and the next exam locked.
		Object.FindObjectOfType<ItemControllerLimited_Plays>().SetCenterItem(13);
		var exam = cell(UserData.instance.getUserRankName(4));
		// The exam's itemIdx is one below the cell that repeats step 11.
		Assert.Equal(StandInHost.Find(cell(StringsRes.format("FMT_STEP_REPEAT_X_V", 11))).GetComponent<PlaysLvSelector>().itemIdx - 1, StandInHost.Find(exam).GetComponent<RankUpTestButton>().itemIdx);
		var next = cell(UserData.instance.getUserRankName(5));
		Assert.False(StandInHost.Find(next).GetComponent<Button>().interactable);
		click(exam);
		click("RankTestStartUI/BtnStart");
		// The rank-4 exam asks ids 51 to 100, fifty questions.
		Assert.Equal(Enumerable.Range(51, 50), answerTests(true).Select(q => q.id).OrderBy(i => i));
		Assert.True(shown("TrainingResult/RankUp"));
		goHome();
		Assert.Equal(4, UserData.instance.rank);
		Assert.Equal(4, (int)server.Accounts["member1"]["class"]);
		Assert.False(shown("RankTestStartUI"));
		Assert.False(StandInHost.Find(exam).GetComponent<Button>().interactable);
		// After a pass, the exam is locked, its Clear image is on and the next exam opens.
		Assert.True(StandInHost.Find(exam + "/Clear").GetComponent<Image>().enabled);
		Assert.True(StandInHost.Find(next).GetComponent<Button>().interactable);
		noExceptions();
	}

	[Fact]
	public void FavouritesAreListedRemovedAndAddedOnTheServerUntilTheListIsEmpty()
	{
		login();
		var favs = server.Favorites["member1"];
		click("BottomMenu/BtnEnglish");
		click("EnglishTraining/BtnFavorites");
		StandInHost.Run(1f);
		Assert.Equal(3, Object.FindObjectsOfType<FavoriteListItem>().Length);
		// Find returns the last match in depth-first order, so this is the last item in the list,
		// the same one clicked next.
		var last = StandInHost.Find("FavoriteListDlg/List/Content/FavoriteListItem").GetComponent<FavoriteListItem>().text1.text;
		click("FavoriteListDlg/List/Content/FavoriteListItem");
		drive(() => shown("InstallWords"));
		// The board shows that item's text, then a newline.
		Assert.StartsWith(last + "\n", text("InstallWords/Board/Word"));
		click("BtnFav");
		click("MessagePopup/group2/BtnCancel");
		Assert.True(StandInHost.Find("BtnFav").GetComponent<Button>().interactable);
		Assert.Equal(3, favs.Count);
		// Each toggle confirms with OK and then allows 1 s for the server to change the
		// favourites.
		var toggle = new Action(() => { click("BtnFav"); click("MessagePopup/group2/BtnOk"); StandInHost.Run(1f); });
		toggle();
		Assert.Equal(2, favs.Count);
		toggle();
		Assert.Equal(3, favs.Count);
		// Steps back with BtnPrev between removals until all three favourites are gone.
		for (int i = 0; i < 3; i++)
		{
			if (i > 0) click("Move/BtnPrev");
			toggle();
		}
		Assert.Empty(favs);
		click("InstallWords/BtnQuit");
		click("MessagePopup/group2/BtnOk");
		StandInHost.Run(1f);
		click("EnglishTraining/BtnFavorites");
		StandInHost.Run(1f);
		Assert.Equal(StringsRes.get("ERR_EMPTY_FAV_LIST"), message());
		click("MessagePopup/group1/BtnOk");
		click("EnglishTraining/BtnPlays");
		click(step(12));
		drive(() => shown("Board/BtnFavBatch"));
		StandInHost.Run(0.2f);
		var word = text("Board/Word");
		click("Board/BtnFavBatch");
		drive(() => shown("EnglishTest"));
		// The favourites must be exactly the step-12 words, ids 111 to 120, whose English or
		// Japanese text is the word on the board.
		Assert.Equal(server.Words.Where(w => w.pkidx > 110 && w.pkidx <= 120 && (w.word_en == word || w.word_jp == word)).Select(w => w.pkidx), favs);
		noExceptions();
	}

	[Fact]
	public void PatternGroupsCountTheirStudyAndRunTheirTest()
	{
		login();
		click("BottomMenu/BtnEnglish");
		click("EnglishTraining/BtnPatterns");
		var row = "Pattern_Scroll_View/Content/perttern_list_item";
		Assert.Equal(StringsRes.get("TXT_NOT_STUDY"), text(row + "/Count"));
		click(row);
		drive(() => shown("InstallWords"));
		// Only lines written after this point are searched for the blank sound.
		var played = output.Count;
		drive(() => !shown("InstallWords"));
		Assert.Contains("Sound: blank", output.Skip(played));
		Assert.Equal(StringsRes.format("FMT_N_COUNT", 1), text(row + "/Count"));
		// The study count is stored per pattern id under the pattern record.
		Assert.Equal(1, new PatternRecord("pattern").getCount(int.Parse(text(row + "/Id"))));
		click("EngTr_Patterns/Tabs/Advanced");
		Assert.False(Settings.instance.pattern_opt_basic);
		// The Advanced list's first row has not been studied.
		Assert.Equal(StringsRes.get("TXT_NOT_STUDY"), text(row + "/Count"));
		click("EngTr_Patterns/Tabs/Basic");
		Assert.True(Settings.instance.pattern_opt_basic);
		click("EngTr_Patterns/BtnRange");
		// One press of BtnRange moves the test to groups 6 to 10.
		Assert.Equal("TEST 6 ~ 10", text("BtnRange/Text"));
		click("EngTr_Patterns/BtnTest");
		// Skip(5).Take(5) gives groups 6 to 10, matching the range label above.
		var range = new EnglishPatternData().loadAll(true).Skip(5).Take(5).SelectMany(g => g.items).Select(i => i.eng);
		// Every correct answer asked must be one of those groups' English items.
		Assert.Subset(new HashSet<string>(range), new HashSet<string>(answerTests(true).Select(q => q.correct)));
		Assert.True(shown("TrainingResult/Clear"));
		played = output.Count;
		goHome();
		Assert.True(shown("Pattern_Scroll_View"));
		Assert.Contains("Sound: blank", output.Skip(played));
		noExceptions();
	}

	[Fact]
	public void LaterRankUpExamsAreLockedAndOneAboveTheUsersLevelIsRefused()
	{
		login("member3", "pass4567");
		click("BottomMenu/BtnEnglish");
		click("EnglishTraining/BtnRankUpTest");
		// The right arrow moves the list on to later exams, all of them locked and none marked
		// clear.
		StandInHost.Key(KeyCode.RightArrow);
		var exams = Object.FindObjectsOfType<RankUpTestButton>().Where(b => b.gameObject.activeInHierarchy).ToArray();
		Assert.NotEmpty(exams);
		Assert.All(exams, b => Assert.False(b.GetComponent<Button>().interactable || b.clearMarker.enabled));
		StandInHost.Key(KeyCode.LeftArrow);
		click(cell(UserData.instance.getUserRankName(3)));
		click("RankTestStartUI/BtnStart");
		// Member3 is refused because the rank-3 exam asks for level 6.
		Assert.Equal(StringsRes.format("FMT_RANK_UP_UNDER_LV", 6), message());
		StandInHost.Run(1f);
		Assert.False(shown("WaitDlg") || shown("EnglishTest"));
		// The rank stays 2.
		Assert.Equal(2, UserData.instance.rank);
	}
}
