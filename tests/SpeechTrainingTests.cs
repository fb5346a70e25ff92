using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpeechTrainingTests : GameTest
{
	// Clicks the step button of that level in the phrase or rank-up list on screen.
	void step(int level)
	{
		// Half a second lets a list that was just opened build its selectors before they are
		// searched.
		StandInHost.Run(0.5f);
		// Selectors of the same level can exist in more than one list, so only the active one is
		// taken; First throws when none is shown. The step button is a sibling named "Step" under
		// the selector's parent.
		var s = UnityEngine.Object.FindObjectsOfType<PlaysLvSelector>().First(x => x.level == level && x.gameObject.activeInHierarchy);
		click(s.transform.parent.name + "/Step");
	}

	/// <summary>
	/// Null when the object isn't shown, so reading .text on a missing label throws instead of
	/// failing an assertion.
	/// </summary>
	Text label(string path) { var g = StandInHost.Find(path); return g ? g.GetComponent<Text>() : null; }

	/// <summary>
	/// Keeps the order in which sounds were played; an empty prefix returns every sound line.
	/// </summary>
	string[] sounds(string prefix) { return output.Where(l => l.StartsWith("Sound: " + prefix)).ToArray(); }

	void openSpeechMenu(RuntimePlatform platform)
	{
		login();
		// The platform is changed after the login, so only the screens opened from here on see it.
		StandInHost.Platform = platform;
		click("BottomMenu/BtnSpeech");
	}

	// Pronunciation practice of step 12 (words 111 to 120).
	void openPronunciation(RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
	{
		openSpeechMenu(platform);
		click("SpeechTraining/BtnSpeechTraining");
		// Step 12 holds words 111 to 120, ten per step, so the board opens on word 111.
		step(12);
		// Waits up to 30 simulated seconds for the board; on failure the message carries the scene
		// dump.
		Assert.True(StandInHost.RunUntil(() => shown("InstallWords/Board/Move/BtnNext"), 30), StandInHost.Show());
	}

	void speechCheck(string said, Color expected)
	{
		// SpeechText echoes what was said and is coloured green for a match and red for a miss.
		click("Rec/BtnSpeechCheck");
		StandInHost.Say(said);
		Assert.Equal(said, label("SpeechText").text);
		Assert.Equal(expected, label("SpeechText").color);
	}

	// Answers the ten questions of the speaking test; the first `right` ones correctly.
	void answerSpeakTest(int level, int right, Func<GameServer.Server.Word, string> say)
	{
		// The question is the Japanese word, so the spoken answer comes from the server word with
		// that word_jp at this level; answers past `right` say "no idea", which matches no word.
		for (int i = 0; i < 10; i++) {
			var q = label("EnglishSpeakTest/Question").text;
			click("EnglishSpeakTest/BtnAnswer");
			StandInHost.Say(i < right ? say(server.Words.First(w => w.level == level && w.word_jp == q)) : "no idea");
			// 3.5 seconds per answer gives the test time to judge it and move to the next
			// question.
			StandInHost.Run(3.5f);
		}
		Assert.True(StandInHost.RunUntil(() => shown("TrainingResult"), 10));
	}

	[Fact]
	public void SpeechMenuOpensTheSpeakRankUpMenuAndPronunciationSteps()
	{
		// The speech test button opens the rank-up menu in speak mode without the random test; the
		// training button opens the pronunciation steps, which skip the flashback, and Finish
		// leads on to the English test.
		openSpeechMenu(RuntimePlatform.WindowsPlayer);
		click("SpeechTraining/BtnSpeechTest");
		StandInHost.Run(0.5f);
		Assert.Equal("発音TEST", label("RankUpTest/Plays/Title").text);
		Assert.False(shown("RankUpTest/BtnRandomTest"));
		Assert.True(Settings.instance.eng_opt_testmode_speak);
		click("RankUpTest/Plays/SystemMenu/BtnBack");
		click("SpeechTraining/BtnSpeechTraining");
		Assert.Equal("発音訓練場", label("EngTr_Plays/Title").text);
		Assert.True(Settings.instance.eng_opt_pron);
		step(12);
		Assert.True(StandInHost.RunUntil(() => shown("InstallWords/Board/Rec/BtnRecord"), 30));
		Assert.False(shown("FlashBackTr"));
		click("InstallWords/Board/Move/BtnFinish");
		Assert.True(StandInHost.RunUntil(() => shown("EnglishTest"), 10));
	}

	[Fact]
	public void PronunciationPracticeMovesPlaysRecordsAndChecksSpeechOnAndroidOnly()
	{
		openPronunciation();
		// The first word has no previous one, so Click reports false rather than failing the test.
		Assert.False(StandInHost.Click("Move/BtnPrev"));
		// Next and the right arrow each move one word on: 1 to 2 to 3, shown as "3/10".
		click("Move/BtnNext");
		StandInHost.Key(KeyCode.RightArrow);
		Assert.Equal("3/10", label("Board/Progress").text);
		StandInHost.Key(KeyCode.LeftArrow);
		// The left arrow and Prev bring the board back to word 111.
		click("Move/BtnPrev");
		Assert.Equal("a big hat\n大きな帽子", label("Board/Word").text);
		click("Move/BtnPlay");
		StandInHost.Run(1f);
		StandInHost.Key(KeyCode.Space);
		StandInHost.Run(1f);
		StandInHost.Key(KeyCode.Return);
		StandInHost.Run(2f);
		// The button, Space and Return together give exactly these four sounds of word 111 in this
		// order.
		Assert.Equal(new[] { "Sound: w0111_en", "Sound: w0111_en", "Sound: w0111_jp", "Sound: w0111_en" }, sounds("w0"));

		click("Rec/BtnRecord");
		StandInHost.Run(2f);
		// Only the first four characters are compared, so the fractional digits after "02.0" don't
		// matter.
		Assert.Equal("02.0", label("Rec/RecTime").text.Substring(0, 4));
		click("Rec/BtnStop");
		// Stopping writes the take as rec/<word number>.wav; the RIFF tag at the start marks a WAV
		// file.
		var rec = Path.Combine(dataPath, "rec", "111.wav");
		Assert.Equal("RIFF", Encoding.ASCII.GetString(File.ReadAllBytes(rec), 0, 4));
		output.Clear();
		click("Rec/BtnPlayRecord");
		StandInHost.Run(2f);
		// The model word plays before the take here; with wp_opt_both off only the take plays, as
		// the recording test shows.
		Assert.Equal(new[] { "Sound: w0111_en", "Sound: 111" }, sounds(""));

		// On Windows the check prints no prompt and leaves SpeechText empty.
		click("Rec/BtnSpeechCheck");
		StandInHost.Say("a big hat");
		Assert.False(printed("Speech prompt"));
		Assert.Equal("", label("SpeechText").text);
		StandInHost.Platform = RuntimePlatform.Android;
		speechCheck("a big hat", Color.green);
		// The Android prompt shows the English line and its Japanese meaning together.
		Assert.True(printed("Speech prompt: 「a big hat\n大きな帽子」"));
		speechCheck("a small door", Color.red);
	}

	[Fact]
	public void SpeakingTestRaisesTheLevelFromSevenRightAndOffersPronunciationTraining()
	{
		// Six right answers keep level 12 and store a rate of 60; seven raise the level to 13 on
		// both sides and log a "speak" exam, after which Home offers pronunciation training.
		openSpeechMenu(RuntimePlatform.Android);
		click("SpeechTraining/BtnSpeechTest");
		step(12);
		Assert.True(StandInHost.RunUntil(() => shown("EnglishSpeakTest") && label("EnglishSpeakTest/Question").text != "", 30));
		answerSpeakTest(12, 6, w => w.word_en);
		Assert.Equal("6/10", label("TrainingResult/CorrectCount").text);
		Assert.Equal(12, UserData.instance.level);
		// The rate is the correct count times ten: 6 of 10 gives 60.
		Assert.Equal(60, (int)server.Accounts["member1"]["last_3exam_correct_rate"]);

		click("TrainingResult/BtnRetry");
		answerSpeakTest(12, 7, w => w.word_en);
		Assert.Equal(13, UserData.instance.level);
		Assert.Equal(13, (int)server.Accounts["member1"]["level"]);
		// [^1] picks the newest status entry of the account.
		Assert.Equal("speak", server.GameStatuses["member1"][^1]["exam_type"]);

		click("TrainingResult/BtnHome");
		Assert.Equal(StringsRes.get("MSG_JUMP_SPEAK_TR"), label("MessagePopup/Message").text);
		click("MessagePopup/group2/BtnOk");
		Assert.True(StandInHost.RunUntil(() => shown("InstallWords/Board/Move/BtnNext"), 10));
		Assert.False(shown("EnglishSpeakTest"));
	}

	[Fact]
	public void WordPlayerAndPronunciationPlayerPlayAndPause()
	{
		// Level 6 plays words 51 to 60; rate and loop are each clicked once from their defaults.
		login();
		click("TopMenu/BtnPlayer");
		click("PlayerMenu/BtnWordPlayer");
		click("WordPlaySelection/List/Content/6");
		Assert.True(StandInHost.RunUntil(() => shown("WordPlayer/BtnPlay") && !shown("WaitDlg"), 10));
		Assert.Equal("レベル6/10", label("WordPlayer/Progress").text);
		click("WordPlayer/BtnRate");
		click("WordPlayer/BtnLoop");
		Assert.Equal("1.2倍速", label("BtnRate/Text").text);
		Assert.Equal("くり返し：2回", label("BtnLoop/Text").text);
		output.Clear();
		click("WordPlayer/BtnPlay");
		StandInHost.Run(2.5f);
		// Only the first three sounds are compared: word 51 plays Japanese before English.
		Assert.Equal(new[] { "Sound: w0051_jp", "Sound: w0051_en", "Sound: w0052_jp" }, sounds("w").Take(3));
		click("WordPlayer/BtnPause");
		StandInHost.Run(1f);
		// One second after the pause any sound in progress has ended, so the count must stay put
		// for the next three seconds.
		var played = sounds("w").Length;
		StandInHost.Run(3f);
		Assert.Equal(played, sounds("w").Length);
		click("WordPlayer/BtnPlay");
		StandInHost.Run(2f);
		Assert.True(sounds("w").Length > played);
		// Resuming goes on from where it stopped: word 51's Japanese sound is still heard only
		// once.
		Assert.Single(sounds("w0051_jp"));
		click("WordPlayer/BtnClose");
		Assert.True(StandInHost.RunUntil(() => !shown("WordPlayer"), 5));

		click("TopMenu/BtnPlayer");
		click("PlayerMenu/BtnSpeechPlayer");
		output.Clear();
		click("SpeechPlayer/BtnPlay");
		StandInHost.Run(4f);
		Assert.Equal(new[] { "Sound: prn_01", "Sound: prn_02", "Sound: prn_03", "Sound: prn_04" }, sounds("prn"));
		// Playing the patterns leaves no pattern CSV in the data folder.
		Assert.False(File.Exists(Path.Combine(dataPath, "patterns", "prn_csv.csv")));
		click("SpeechPlayer/BtnChapters");
		// This click leaves no chapter chosen, as in the empty-chapter test, before chapters 1 and
		// 3 are checked directly on their toggles.
		click("PronunChapters/SelectAll");
		foreach (var item in UnityEngine.Object.FindObjectsOfType<PronunCheckItemCtrl>().Where(c => c.pronun_id == 1 || c.pronun_id == 3))
			item.getCheckBox().isOn = true;
		click("PronunChapters/BtnOK");
		// Chosen chapter ids are kept as a string, each id followed by a comma, and also saved to
		// settings.json.
		Assert.Equal("1,3,", Settings.instance.selected_pronuns);
		Assert.Contains("\"selected_pronuns\":\"1,3,\"", File.ReadAllText(Path.Combine(dataPath, "settings.json")));
		output.Clear();
		click("SpeechPlayer/BtnPlay");
		StandInHost.Run(3f);
		Assert.Equal(new[] { "Sound: prn_01", "Sound: prn_03" }, sounds("prn"));
		// With two chapters chosen the progress shows the second of two plus the chapter title.
		Assert.Equal("2/2　第3章 子音 th", label("SpeechPlayer/Progress").text);
		click("SpeechPlayer/BtnChapters");
		Assert.Equal(new[] { 1, 3 }, UnityEngine.Object.FindObjectsOfType<PronunCheckItemCtrl>().Where(c => c.getCheckBox().isOn).Select(c => c.pronun_id).OrderBy(i => i));
		// SelectAll stays off while only some chapters are checked.
		Assert.False(StandInHost.Find("PronunChapters/SelectAll").GetComponent<Toggle>().isOn);
	}

	[Fact]
	public void UnlockCodeIsRefusedAndTheSpeakChoiceStaysLocked()
	{
		// The full edition asks for the code only at the speak choice of a repeat step (Android).
		login();
		// The code dialog is reached through the speak choice of the rank-up test at step 12 on
		// Android.
		StandInHost.Platform = RuntimePlatform.Android;
		click("BottomMenu/BtnEnglish");
		click("EnglishTraining/BtnRankUpTest");
		step(12);
		click("EngTestTypeDlg/BtnSpeak");
		Assert.True(StandInHost.Type("InputCodeDlg/Code", "ABCD-1234"));
		click("InputCodeDlg/BtnOK");
		StandInHost.Run(1f);
		Assert.Equal("コードが間違っています", label("MessagePopup/Message").text);
		click("MessagePopup/group1/BtnOk");
		StandInHost.Run(2f);
		// A refused code leaves unlock_pronun false and neither the dialog nor the speaking test
		// on screen.
		Assert.False(Settings.instance.trial_data.unlock_pronun);
		Assert.False(shown("InputCodeDlg") || shown("EnglishSpeakTest"));
	}

	[Fact]
	public void PronunciationCheckIgnoresCaseAndSymbolsAndAcceptsTheSpeechVariant()
	{
		// The variant is set on the server before login, so the board of word 111 gets it.
		server.Words.First(w => w.pkidx == 111).speech_eng = "a big cap";
		openPronunciation(RuntimePlatform.Android);
		// Case and trailing symbols are set aside, a partial phrase misses, and the variant counts
		// as a match once case and symbols are set aside; a symbols-only answer on word 112
		// misses.
		speechCheck("A BIG HAT!", Color.green);
		speechCheck("a big", Color.red);
		speechCheck("A big-cap.", Color.green);
		click("Move/BtnNext");
		speechCheck("?!", Color.red);
	}

	[Fact]
	public void SpeakingTestSkipsSymbolOnlyAnswersAndALowerStepKeepsTheLevel()
	{
		// Step 11 covers words 101 to 110; word 101 gets a spoken variant.
		server.Words.First(w => w.pkidx == 101).speech_eng = "spoken variant";
		openSpeechMenu(RuntimePlatform.Android);
		click("SpeechTraining/BtnSpeechTest");
		step(11);
		Assert.True(StandInHost.RunUntil(() => shown("EnglishSpeakTest") && label("EnglishSpeakTest/Question").text != "", 30));
		var q = label("EnglishSpeakTest/Question").text;
		click("EnglishSpeakTest/BtnAnswer");
		StandInHost.Say("?!");
		StandInHost.Run(3.5f);
		// A symbols-only answer is skipped: the progress stays on the first question with the same
		// word.
		Assert.Equal("<1/10>", label("EnglishSpeakTest/Progress").text);
		Assert.Equal(q, label("EnglishSpeakTest/Question").text);
		// Upper case with a full stop still counts, and word 101 is answered with its variant.
		answerSpeakTest(11, 10, w => w.pkidx == 101 ? "Spoken variant!" : w.word_en.ToUpper() + ".");
		Assert.Equal("10/10", label("TrainingResult/CorrectCount").text);
		// A perfect score at step 11 still leaves the level at 12.
		Assert.Equal(12, UserData.instance.level);
		Assert.Equal(100, (int)server.Accounts["member1"]["last_3exam_correct_rate"]);
	}

	[Fact]
	public void RecordingIsBlockedWhileTheWordPlaysAndStopsAfterElevenSeconds()
	{
		openPronunciation();
		click("Move/BtnPlay");
		StandInHost.Run(0.2f);
		// While the word plays, Record isn't clickable.
		Assert.False(StandInHost.Click("Rec/BtnRecord"));
		StandInHost.Run(1f);
		click("Rec/BtnRecord");
		// After 11.5 seconds the recording has ended by itself: Record is back and Stop is gone.
		StandInHost.Run(11.5f);
		Assert.True(shown("Rec/BtnRecord") && !shown("Rec/BtnStop"));
		var b = File.ReadAllBytes(Path.Combine(dataPath, "rec", "111.wav"));
		Assert.Equal("RIFF", Encoding.ASCII.GetString(b, 0, 4));
		// With wp_opt_both off, playing the take skips the model word.
		Settings.instance.wp_opt_both = false;
		output.Clear();
		click("Rec/BtnPlayRecord");
		StandInHost.Run(1f);
		Assert.Equal(new[] { "Sound: 111" }, sounds(""));
	}

	[Fact]
	public void PronunciationPlayerWithNoChapterChosenSaysSoAndPlaysNothing()
	{
		login();
		click("TopMenu/BtnPlayer");
		click("PlayerMenu/BtnSpeechPlayer");
		click("SpeechPlayer/BtnChapters");
		// Chapter 5 can't be ticked in this state.
		Assert.False(UnityEngine.Object.FindObjectsOfType<PronunCheckItemCtrl>().Single(c => c.pronun_id == 5).getCheckBox().interactable);
		click("PronunChapters/SelectAll");
		click("PronunChapters/BtnOK");
		// Clearing every chapter stores an empty selection.
		Assert.Equal("", Settings.instance.selected_pronuns);
		output.Clear();
		click("SpeechPlayer/BtnPlay");
		StandInHost.Run(1f);
		Assert.Equal(StringsRes.get("ERR_EMPTY_SPEECH"), label("MessagePopup/Message").text);
		Assert.Empty(sounds("prn"));
		// The empty-chapter error leaves the player idle, with Play shown and Chapters still
		// usable.
		Assert.True(shown("SpeechPlayer/BtnPlay") && StandInHost.Find("SpeechPlayer/BtnChapters").GetComponent<Button>().interactable);
	}
}
