/*
 * Runs a timed multiple-choice vocabulary test: each question's text is shown and its sound
 * played, and the player picks one of the answer buttons or lets the six-second limit pass. Start
 * reads level, loop count and speed from the bundle, then loadData fills testDB and the button
 * labels from one of three sources: pattern data, a word list, or a data file in brain-doc mode.
 * After a download check, startTraining begins the round, and each answer or timeout goes through
 * processAnswer, which plays feedback, records misses and advances the shared enumerator i_q. When
 * the questions run out, endTest scores the round, may raise the user's level or rank, and routes
 * to a popup, a server report or the next sequence step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;
using System;
using System.IO;

public class EngTest : TrainingCtrlBase
{
	/// <summary>
	/// Static, so every instance shares it; each jump method clears it before pushing one sequence,
	/// so only the latest jump's callbacks remain.
	/// </summary>
	static SequenceableLoader jumpSeq = new SequenceableLoader();

	public enum PlayType {
		JP_ENG,
		ENG,
		JP,
		ENG_JP,
	}

	public class Settings
	{
		public int level;
		public PlayType playType;
		public int loopCount = 1;
		public float playRate = 1f;
	}

	public enum ServerReportType {
		ENG_TEST,
		BRAIN,
		TODAY,
	}

	private bool started;
	private float start_time;
	private float start_q_time;
	/// <summary>
	/// Update calls timeOver once the time since start_q_time reaches this many seconds.
	/// </summary>
	private const float sec_per_one_q = 6f;
	private int q_cnt;
	/// <summary>
	/// Set while an answer is being processed, so further clicks and timeouts are ignored until
	/// processAnswer moves on to the next question.
	/// </summary>
	private bool now_checking;
	private int correct_cnt;
	private const float EFT_SND_LEN = .6f;

	public Text txtQ;
	public Text txtTime;
	public Text txtLv;
	public Button[] answerBtns;
	public RectTransform testBoard;

	Settings config = new Settings();
	EngTestData testDB = new EngTestData();
	SoundLoader sndPool = new SoundLoader();
	/// <summary>
	/// Used in records, result UI and sound paths; in pattern mode it holds pattern_id rather than
	/// a level.
	/// </summary>
	int loaded_level = -1;
	AudioSource audioSrc;
	bool is_rankup_mode;
	bool is_brain_doc_mode;
	bool is_repeat_test_mode; // 오늘의 트레이닝 재도전 모드... 도전에 실패했을 경우 해당 레벨부터 진행(level up y/n 없이)
	ServerReportType report_type = ServerReportType.ENG_TEST;
	CharacterSound charSound = new CharacterSound();
	int pattern_id;
	bool stage_clear;
	bool is_level_up;
	int prev_rank;
	bool skip_result_ui;
	/// <summary>
	/// Any positive PATTERN_ID in the bundle selects pattern mode.
	/// </summary>
	bool is_pattern_mode		{ get { return pattern_id > 0; }}
	bool is_today_mode			{ get { return report_type == ServerReportType.TODAY; }}

	bool is_wrong_only_mode;
	List<EngTestData.Q> wrong_q_list = new List<EngTestData.Q>();

	/// <summary>
	/// playNextQ advances this with MoveNext, and checkUserAnswer, processAnswer and playQSound
	/// read Current, so it must have moved at least once before any answer is checked.
	/// </summary>
	List<EngTestData.Q>.Enumerator i_q;

	void Awake()
	{
		// Runs before loadData sets is_rankup_mode, so this stops the normal BGM player.
		hideBoard();
	}

	// Use this for initialization
	void Start ()
	{
		App.clearUnused();

		audioSrc = GetComponent<AudioSource>();
		
		// The second argument is the fallback, so a missing key keeps the Settings defaults, for
		// example loopCount 1 and playRate 1f.
		config.level = bundle.get<int>(BundleParams.Params.LV, config.level);
		config.loopCount = bundle.get<int>(BundleParams.Params.LOOP, config.loopCount);
		config.playRate = bundle.get<float>(BundleParams.Params.SPEED, config.playRate);

		preprocess_loading_data();
	}

	void preprocess_loading_data()
	{
		loadData();

		// Brain-doc and pattern tests use the generic download popup, while word-list tests pass
		// the loaded question list; both continue to preprocess_startTraining.
		if ( is_brain_doc_mode || is_pattern_mode )
		{
			DownloadManager.instance.showCheckDlcPopup(-1, true, false, preprocess_startTraining, null);
		}
		else
		{
			DownloadManager.instance.showCheckDlcPopup3(testDB.q_list, preprocess_startTraining, null);
		}
	}

	void preprocess_startTraining()
	{
		// A non-empty START_MSG delays the start until the popup is confirmed, and the ready sound
		// and the brain-doc guide speech play while it is shown; with no message the test starts
		// at once.
		string guide_msg = bundle.get<string>(BundleParams.Params.START_MSG, string.Empty);
		if ( !string.IsNullOrEmpty(guide_msg) )
		{
			string sndPath_ReadyTest = charSound.getSound_ReadyTest();
			if ( !string.IsNullOrEmpty(sndPath_ReadyTest) )
				StartCoroutine(playSound(sndPath_ReadyTest));

			MessagePopup.popup(guide_msg, startTraining);

			if ( is_brain_doc_mode )
			{
				PlayGuideSpeech PlayGuideSpeech_script = GetComponent<PlayGuideSpeech>();
				if ( PlayGuideSpeech_script )
					PlayGuideSpeech_script.startGuide();
			}
		}
		else
		{
			startTraining();
		}
	}

	public static EngTest show()
	{
		GameObject go = raldano.Util.loadPrefabToUIRoot("EnglishTest");
		return go.GetComponent<EngTest>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( !started )
			return;
		
		// The cast applies before the division; for example, 125.4 seconds gives min 2 and sec 5.
		float elps = Time.fixedTime - start_time;
		
		int min = (int)elps / 60;
		int sec = (int)elps % 60;
		txtTime.text = StringsRes.format("FMT_PAST_TIME", min, sec);

		// During the feedback pause this fires every frame, but timeOver returns early while
		// now_checking is set.
		if ( Time.fixedTime - start_q_time >= sec_per_one_q )
		{
			timeOver();
			return;
		}
	}

	/// <summary>
	/// 데이터 load한다.
	/// </summary>
	bool loadData(bool restart_mode = false)
	{
		// Captured before pattern mode overwrites config.level.
		int level = config.level;
		int rank = bundle.get<int>(BundleParams.Params.RANKUP_TEST, 0);

		// The mode flags are re-read on every call; a RANKUP_TEST value above zero selects rank-up
		// mode.
		is_rankup_mode = rank > 0;
		is_brain_doc_mode = bundle.get<bool>(BundleParams.Params.BRAIN_DOC_MODE, false);
		pattern_id = bundle.get<int>(BundleParams.Params.PATTERN_ID, 0);
		skip_result_ui = bundle.get<bool>(BundleParams.Params.HIDE_RESULT_UI, false);

		if ( is_pattern_mode )
		{
			// In pattern mode DATA already holds a built EngTestData, and the pattern id takes the
			// place of the level in both loaded_level and config.level.
			testDB = bundle.get<EngTestData>(BundleParams.Params.DATA, null);
			loaded_level = pattern_id;
			config.level = pattern_id;
		}
		else if ( !is_brain_doc_mode )
		{
			Debug.Log("EngTest: LoadData - 2");
			List<WordData> words = bundle.get<List<WordData>>(BundleParams.Params.DATA, null);
			// Returning here leaves the buttons and i_q unset.
			if ( words == null )
				return false;

			testDB.load(words);
			loaded_level = level;
		}
		else
		{
			// Brain-doc mode loads questions for the level from a data file, falling back to a
			// bundled sample path.
			string data_file = bundle.get<string>(BundleParams.Params.DATA_FILE, "Samples/eng_test_data");
			bool success = testDB.load(level, data_file, is_brain_doc_mode);
			loaded_level = level;
			if ( !success )
				return false;
		}

		// example policies
		{
			// Labels go to buttons in order, so testDB.examples must not outnumber answerBtns.
			// Listeners are added only outside restart_mode so a reload does not attach a second
			// handler, and btn is a per-iteration local, so each lambda checks its own button.
			int i = 0;
			foreach ( string example in testDB.examples )
			{
				Button btn = answerBtns[i++];
				btn.GetComponentInChildren<Text>().text = example;

				if ( !restart_mode )
					btn.onClick.AddListener(()=>{ checkUserAnswer(btn); });
			}
		}

		if ( is_brain_doc_mode )
		{
			// Preloads each question sound from Resources under its bare file name, for example
			// "a/apple.mp3" becomes "eng_sound/apple", keyed by snd_name; release frees the pool.
			foreach ( EngTestData.Q q in testDB.q_list )
			{
				string file_name = Path.GetFileNameWithoutExtension(q.snd_name);
				string res_key = string.Format("eng_sound/{0}", file_name);
				
				sndPool.loadFromResource(res_key, q.snd_name);
			}
		}

		// Positioned before the first question; playNextQ moves onto it.
		i_q = testDB.q_list.GetEnumerator();

		if ( !Defines.Build.RELEASE_MODE )
		{
			Debug.Log("level: " + level);
			Debug.Log("loaded_level: " + loaded_level);
		}

		charSound.load();
		return true;
	}

	void startTraining()
	{
		// prev_rank is captured here so showResultUI can spot a rank-up by comparing it with the
		// rank after endTest.
		started = true;
		start_time = Time.fixedTime;
		q_cnt = 0;
		correct_cnt = 0;
		is_level_up = false;
		
		prev_rank = UserData.instance.rank;

		PlayGuideSpeech.stopAllSpeech();
		showBoard();
		
		// Only the first question plays its sound from here; later ones get theirs at the end of
		// processAnswer.
		playNextQ(true);
	}

	void restart(bool wrong_only = false)
	{
		if ( is_rankup_mode )
		{
			int rank = bundle.get<int>(BundleParams.Params.RANKUP_TEST, 0);
			// The current sequence's cancel and finish handlers are detached before a fresh
			// rank-up test starts and this one stops.
			sequence.getLoader().onCancled = null;
			sequence.getLoader().onFinished = null;
			RankUpTestMenuCtrl.startTest(null, rank);
			stopTraining();
		}
		else
		{
			// The enumerator is taken from the old list before wrong_q_list is replaced, so the
			// list being replayed is not changed while new misses are added. now_checking is
			// cleared after startTraining has already shown the first question.
			is_wrong_only_mode = skip_result_ui = wrong_only;
			i_q = (wrong_only ? wrong_q_list : testDB.q_list).GetEnumerator();
			wrong_q_list = new List<EngTestData.Q>();
			startTraining();
			now_checking = false;
		}	
	}

	public void checkUserAnswer(Button btn)
	{
		if ( !started || now_checking )
			return;

		now_checking = true;

		Text txtChoice = btn.GetComponentInChildren<Text>();
		string choiceWord = txtChoice.text;

		// The button's label must equal the expected answer exactly; only a correct choice runs
		// its button's fade animation.
		bool is_correct = i_q.Current.correct.Equals(choiceWord);
		if ( is_correct )
		{
			btn.GetComponent<EngTestAnswer>().choiceThis();
		}

		StartCoroutine(processAnswer(is_correct));
	}

	void timeOver()
	{
		// Because of this check, a click and a timeout on the same question are never both scored.
		if ( now_checking )
			return;

		now_checking = true;
		StartCoroutine(processAnswer(false));
	}

	/// <summary>
	/// A character sound, if any, is awaited until it is loaded and started; otherwise a stock
	/// effect plays, and either way a fixed one-second pause follows.
	/// </summary>
	IEnumerator processAnswer(bool is_correct)
	{
		if ( is_correct )
		{
			correct_cnt++;

			string snd_atk = charSound.getSound_Attack();
			if ( string.IsNullOrEmpty(snd_atk) )
			{
				SoundPlay.play("SND_CORRECT2");
			}
			else
			{
				yield return StartCoroutine(playSound(snd_atk));
			}
		}
		else
		{
			string snd_wrong = charSound.getSound_Failed();
			if ( string.IsNullOrEmpty(snd_wrong) )
			{
				SoundPlay.play("SND_WRONG");
			}
			else
			{
				yield return StartCoroutine(playSound(snd_wrong));
			}

			// Missed and timed-out questions are collected for the wrong-only retry and for the
			// review sequence; each retry starts a new list, so it holds the last round's misses.
			wrong_q_list.Add(i_q.Current);
		}

		yield return new WaitForSeconds(1f);

		// After the last question endTest runs with now_checking still set, so no further answers
		// are accepted; otherwise the flag is cleared and the next sound plays.
		if ( !playNextQ() )
		{
			endTest();
		}
		else
		{
			now_checking = false;
			yield return StartCoroutine(playQSound(i_q.Current.snd_name));
		}
	}

	bool playNextQ(bool playSoundNow = false)
	{
		if ( !i_q.MoveNext() )
			return false;

		start_q_time = Time.time;
		txtQ.text = i_q.Current.text;
		
		// GUIDE_TEXT overrides the default format, whose arguments are the 1-based question
		// number, total and config.level; for the third of 10 questions at level 4 they are 3, 10
		// and 4.
		string guide_text = bundle.get<string>(BundleParams.Params.GUIDE_TEXT, StringsRes.get("FMT_ENG_TEST_LV"));
		txtLv.text = string.Format(guide_text, ++q_cnt, testDB.q_list.Count, config.level);

		if (playSoundNow)
		{
			if ( Defines.Build.DEBUG_MODE ) Debug.Log ("i_q.Current.snd_name: " + i_q.Current.snd_name);
			StartCoroutine(playQSound(i_q.Current.snd_name));
		}

		return true;
	}

	IEnumerator playQSound(string sound_name)
	{
		if ( Defines.Build.DEBUG_MODE ) Debug.Log("play sound: " + sound_name);

		string snd_name;
		// The folder depends on the mode; in word-list mode a question level of 0 or less falls
		// back to loaded_level.
		if ( is_pattern_mode )
		{
			snd_name = Defines.Path.BASIC_DATA + sound_name;
		}
		else if ( is_brain_doc_mode )
		{
			snd_name = Defines.Path.getTrDataPath(0) + sound_name;
		}
		else
		{
			int level = i_q.Current.level > 0 ? i_q.Current.level : loaded_level;
			snd_name = Defines.Path.getTrDataPathByLv(level) + sound_name;
		}

		yield return StartCoroutine(playSound(snd_name));
	}

	IEnumerator playSound(string sound_path)
	{
		if ( Defines.Build.DEBUG_MODE ) Debug.Log("play sound: " + sound_path);
		if ( global::Settings.instance.isSoundEnabled )
		{
			App.clearUnused();
			using (WWW www = new WWW("file://" + sound_path))
			{
				yield return www;
				audioSrc.clip = www.GetAudioClip();
				audioSrc.Play();
			}
		}
	}

	public override void release()
	{
		started = false;
		sndPool.release();
	}

	void endTest()
	{
		// Clearing started stops the Update timer before scoring.
		started = false;

		hideBoard();

		string sndPath_EndTest = charSound.getSound_EndTest();
		if ( string.IsNullOrEmpty(sndPath_EndTest) )
			SoundPlay.play("SND_END_TEST");
		else
			StartCoroutine(playSound(sndPath_EndTest));

		if ( Defines.Build.DEBUG_MODE && (Defines.Debug.MUST_PASS_ENG_TEST) )
		{
			correct_cnt = 8;
		}

		// Pattern mode stores no temp record; other modes store values as strings under
		// level-specific and generic keys, and the record is applied and saved now only if
		// APPLY_RECORD_NOW is set.
		ITrRecord record = getTrainingRecordFromParam();
		if ( record != null )
		{
			DateTime now = DateTime.Now;
			if ( is_pattern_mode )
			{
			}
			else
			{
				record.pushTempRecord(now, "lv" + loaded_level, getResultRank());
				record.pushTempRecord(now, "lv" + loaded_level + "_correct", correct_cnt.ToString());
				record.pushTempRecord(now, "level", loaded_level.ToString());
				record.pushTempRecord(now, "correct_cnt", correct_cnt.ToString());
				record.pushTempRecord(now, "total_cnt", testDB.q_list.Count.ToString());
				record.pushTempRecord(now, "repeat_cnt", config.loopCount.ToString());
				record.pushTempRecord(now, "play_rate", config.playRate.ToString());

				record.saveTempRecord();
			}

			bool apply_now = bundle.get<bool>(BundleParams.Params.APPLY_RECORD_NOW, false);
			if ( apply_now )
			{
				record.applyTempRecord();
				record.save();
			}
		}

		if ( is_rankup_mode )
		{
			// Rank-up correct answers add up across tests in user data, and clearing compares that
			// running total with 40.
			UserData.instance.trRecords.rankup_test_corrects += correct_cnt;
		}

		if ( !Defines.Build.RELEASE_MODE )
		{
			Debug.Log("lv: " + loaded_level);
			Debug.Log("correct_cnt: " + correct_cnt);
			Debug.Log("total_cnt: " + testDB.q_list.Count);
		}

		// For example, 8 of 10 gives 0.8, which clears the normal 0.79 bar, while 7 of 10 fails
		// it; the pattern bar of 0.65 is cleared by 7 of 10 but not by 6. An empty list gives NaN,
		// which never clears.
		float correct_percent = (float)correct_cnt / testDB.q_list.Count;

		if ( is_rankup_mode )
		{
			stage_clear = UserData.instance.trRecords.rankup_test_corrects >= 40;
		
			Debug.Log("total correct: " + UserData.instance.trRecords.rankup_test_corrects);
		}
		else if ( is_pattern_mode )
        {
            stage_clear = (correct_percent > 0.65f); // 65% 부터 클리어
        }
        else
        {
			stage_clear = (correct_percent > 0.79f); // 80% 부터 클리어
		}

		// Level and rank changes apply only with CHECK_CLEAR and never on a wrong-only retry.
		bool check_clear = !is_wrong_only_mode && bundle.get<bool>(BundleParams.Params.CHECK_CLEAR, false);
		if ( check_clear )
		{
			int stage_lv = loaded_level;

			if ( UserData.instance.level > UserData.instance.MAX_LV ) UserData.instance.level = UserData.instance.MAX_LV;
			// A level-up is offered only outside rank-up mode when the stage is at or above the
			// user's level; for example, user 5 at stage 5 gives 6, while stage 3 keeps 5.
			int user_lv = UserData.instance.level + (is_rankup_mode || (stage_lv < UserData.instance.level) ? 0 : 1); // user lv (1 base)

			if ( !Defines.Build.RELEASE_MODE )
			{
				Debug.Log("user level (1 base): " + UserData.instance.level);
				Debug.Log("next user level (1 base): " + user_lv);
				Debug.Log("stage level (1 base): " + stage_lv);
			}

			if ( stage_clear )
			{
				if ( user_lv > UserData.instance.level )
				{
					UserData.instance.level = user_lv;
					UserData.instance.correct_count += correct_cnt;
					is_level_up = true;
				}

				// RANKUP_TEST plus one, raised to 2 when both it and prev_rank are at most 1; a
				// normal test with prev_rank 1 therefore gives 2.
				int next_rank = bundle.get<int>(BundleParams.Params.RANKUP_TEST, 0) + 1;
				if ( prev_rank <= 1 && next_rank <= 1 )
					next_rank = 2;

				// Repeat-test mode only promotes from rank 1 or below; otherwise rank-up tests and
				// a first promotion raise the rank only when next_rank is higher, and each
				// promotion also adds correct_cnt.
				is_repeat_test_mode = bundle.get<bool>(BundleParams.Params.REPEAT_TEST_MODE, false);
				if ( is_repeat_test_mode )
				{
					// try again...
					if ( prev_rank <= 1 && next_rank >= 2 )
					{
						UserData.instance.rank = next_rank;
						UserData.instance.correct_count += correct_cnt;
					}
				}
				else if ( is_rankup_mode || (prev_rank <= 1 && next_rank >= 2) )
				{
					Debug.Log("next rank: " + next_rank);
					if ( UserData.instance.rank < next_rank )
					{
						UserData.instance.rank = next_rank;
						UserData.instance.correct_count += correct_cnt;
					}
				}
			}
		}

		// The rank-up message takes a third argument from COUNT.
		string resultFormat = bundle.get<string>(BundleParams.Params.RESULT_TEXT, StringsRes.get(is_rankup_mode ? "FMT_REPORT_RANKUP_TEST" : "FMT_REPORT_ENG_TEST"));

		string resultMsg;

		if ( is_rankup_mode )
		{
			resultMsg = string.Format(resultFormat, correct_cnt, testDB.q_list.Count, bundle.get<int>(BundleParams.Params.COUNT, 0));
		}
		else
		{
			resultMsg = string.Format(resultFormat, correct_cnt, testDB.q_list.Count);
		}

		// CONTINUE shows the popup and then the next step; brain-doc mode or skip_result_ui shows
		// it and then reports; otherwise the report runs at once.
		bool isContinue = bundle.get<bool>(BundleParams.Params.CONTINUE, false);
		if ( isContinue )
		{
			MessagePopup.popup(resultMsg, goNextTest);
		}
		else if ( is_brain_doc_mode || skip_result_ui )
		{
			MessagePopup.popup(resultMsg, reportToServer);
		}
		else
		{
			reportToServer();
		}
	}

	TrainingRank getResultRank()
	{
		// For example, 9 of 10 gives A, 7 of 10 gives B, 4 of 10 gives D and 3 of 10 gives E.
		float percent = (float)correct_cnt / testDB.q_list.Count;
		
		if ( percent >= 1f )
		{
			return TrainingRank.S;
		}
		else if ( percent >= 0.9f )
		{
			return TrainingRank.A;
		}
		else if ( percent >= 0.7f )
		{
			return TrainingRank.B;
		}
		else if ( percent >= 0.5f )
		{
			return TrainingRank.C;
		}
		else if ( percent >= 0.4f )
		{
			return TrainingRank.D;
		}
		else
		{
			return TrainingRank.E;
		}
	}

	void goNextTest()
	{
		moveNextSequence();
	}

	void reportToServer()
	{
		// This also sets the field read by is_today_mode and showResultUI.
		report_type = bundle.get<ServerReportType>(BundleParams.Params.SVR_REPORT_TYPE, ServerReportType.ENG_TEST);

		// With skip_result_ui nothing is reported: repeat-test mode still shows the result, and
		// the rest go straight to the next step. Each reporter hides the wait dialog through
		// onReportComplete.
		if ( !skip_result_ui )
		{
			WaitDlg dlg = WaitDlg.popup();

			if ( report_type == ServerReportType.ENG_TEST )
			{
				report_engtest(dlg);
			}
			else if ( report_type == ServerReportType.BRAIN )
			{
				report_braindoc(dlg);
			}
			else if ( report_type == ServerReportType.TODAY )
			{
				report_today(dlg);
			}
			else
			{
				if ( dlg )
					dlg.hide();
			}
		}
		else
		{
			if ( is_repeat_test_mode )
			{
				showResultUI(stage_clear);
			}
			else
			{
				moveNextSequence();
			}
		}
	}

	void report_engtest(WaitDlg dlg)
	{
		// The counter rises before the trial check, so trial users count too.
		if ( !is_pattern_mode && !is_brain_doc_mode )
			UserData.instance.remember_count++;

		if ( UserData.instance.is_trial )
		{
			onReportComplete(dlg, null);
			return;
		}

		string key = DateTime.Now.Ticks.ToString();
		// onReportComplete runs whether or not the request succeeded; errors from reloading user
		// data are only logged in debug builds.
		GameServerApi.getInstance().insertUserGameStatus(UserData.instance.level, loaded_level, UserData.instance.correct_count, key, testDB.q_list.Count, correct_cnt, "selection", (WWW www)=>
		{
			GameServerApi.Result result = new GameServerApi.Result(www);
			if ( result.is_success )
			{
				try
				{
					reloadUserData(result.jsonNode);
				}
				catch(Exception e)
				{
					if ( Defines.Build.DEBUG_MODE )
						Debug.Log(e);
				}
			}

			onReportComplete(dlg, www);
		});
	}
	
	void report_today(WaitDlg dlg)
	{
		onReportComplete(dlg, null);
	}

	void report_braindoc(WaitDlg dlg)
	{
		if ( UserData.instance.is_trial )
		{
			// Trial users get a brain count of 1 and a saved setting without contacting the
			// server.
			UserData.instance.brain = 1;
			global::Settings.instance.save();
			onReportComplete(dlg, null);
			return;
		}

		// The record parameter must be a BrainDocTrRecord here.
		BrainDocTrRecord rec = getTrainingRecordFromParam() as BrainDocTrRecord;
		BrainDocTrRecord.Item detailRecord = rec.getTempRecord();

		GameServerApi.getInstance().insertTotalRecord_forBrainTr(DateTime.Now, detailRecord, (WWW www)=>
		{
			// The brain count rises in the callback whatever the server result.
			if ( UserData.instance.brain <= 0 )
				UserData.instance.brain = 1;
			else
				UserData.instance.brain ++;

			onReportComplete(dlg, www);
		});
	}

	void reloadUserData(JSONNode jsonNode)
	{
		UserData.instance.loadFromJson(jsonNode);
		TopMenuCtrl.refreshUserDatas();
	}

	void onReportComplete(WaitDlg wait, WWW www)
	{
		wait.hide();
		if ( !Defines.Build.RELEASE_MODE )
		{
			Debug.Log("user level (1 base): " + UserData.instance.level);
			Debug.Log("prev_rank_id: " + prev_rank);
			Debug.Log("rankID: " + UserData.instance.rank);
		}

		// Brain-doc mode skips the result screen.
		if ( !is_brain_doc_mode )
			showResultUI(stage_clear);
		else
			moveNextSequence();
	}

	// BGM
	BGMPlayer getBgmPlayer()
	{
		// The BGM child is picked by mode, so the board must contain both BGM_RANKUP and
		// BGM_NORMAL.
		return testBoard.Find(is_rankup_mode ? "BGM_RANKUP" : "BGM_NORMAL").GetComponent<BGMPlayer>();
	}
	
	public void hideBoard()
	{
		BGMPlayer cpnt = getBgmPlayer();
		cpnt.stop();
		
		// As first sibling the board draws behind its siblings; showBoard makes it last so it
		// draws on top.
		testBoard.transform.SetAsFirstSibling();
	}
	
	public void showBoard()
	{
		BGMPlayer cpnt = getBgmPlayer();
		testBoard.transform.SetAsLastSibling();
		
		bool mute_bgm = bundle.get<bool>(BundleParams.Params.MUTE_BGM, false);
		if ( mute_bgm )
		{
			Debug.Log("BGM off");
			cpnt.stop();
		}
		else
		{
			Debug.Log("BGM on");
			cpnt.play();
		}
	}

	public override void cancelTraining()
	{
		pauseTest();
		
		hideBoard();
		
		string message = bundle.get<string>(BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_ENGTEST"));
		new MessagePopup.Builder()
			.setMessage(message)
			.setCancelButton(StringsRes.get("TXT_TR_RESUME"), resumeTraining)
			.setOkButton(StringsRes.get("TXT_EXIT"), stopTraining)
			.popup();
	}
	
	void pauseTest()
	{
		started = false;
		// A time scale of 0 also freezes Time.time, Time.fixedTime and WaitForSeconds, so neither
		// timer advances during the pause; stopTraining and resumeTraining restore 1.
		Time.timeScale = 0f;
	}
	
	protected override void stopTraining()
	{
		Time.timeScale = 1f;
		base.stopTraining();
	}
	
	protected override void resumeTraining()
	{
		showBoard();
		
		Time.timeScale = 1f;
		started = true;

		base.resumeTraining();
	}

	void showResultUI(bool is_clear)
	{
		TrainingResult ctrl = TrainingResult.create();
		ctrl.correctCount = correct_cnt;
		ctrl.totalCount = testDB.q_list.Count;
		ctrl.isClear = is_clear;
		ctrl.level = loaded_level;
		ctrl.isLevelUp = is_level_up;
		ctrl.isTodayTr = (report_type == ServerReportType.TODAY) || is_pattern_mode;

		// A rank-up counts if the rank rose at any point since startTraining.
		if ( prev_rank < UserData.instance.rank )
		{
			ctrl.isRankUp = true;
		}

		ctrl.onRetryClick = ()=>
		{
			restart();
		};

		ctrl.onHomeClick = ()=>
		{
			// Rank-up tests refresh item lists first, and a today repeat test goes straight on.
			// With speech-to-text supported and pronunciation unlocked, outside pattern and
			// rank-up modes, a clear offers the speaking test and a failure with misses offers
			// wrong-word study.
			if ( !is_pattern_mode && !is_brain_doc_mode )
			{
				if ( is_rankup_mode )
				{
					PlaysItemCtrl[] array = GameObject.FindObjectsOfType<PlaysItemCtrl>();
					foreach ( PlaysItemCtrl item in array )
					{
						if ( item )
							item.refresh();
					}
				}

				if ( is_today_mode && is_repeat_test_mode )
				{
					moveNextSequence();
					return;
				}
			}

			if ( Defines.Environment.is_support_SPEECH_TO_TEXT && !is_pattern_mode && !is_rankup_mode && global::Settings.instance.trial_data.unlock_pronun )
			{
				if ( is_clear )
				{
					showSpeakTestDlg();
				}
				else if ( !is_clear && correct_cnt < testDB.q_list.Count )
				{
					showRestartModeDlg();
				}
				else
				{
					moveNextSequence();
				}
			}
			else
			{
				moveNextSequence();
			}
		};
	}

	void showRestartModeDlg()
	{
		new MessagePopup.Builder()
			.setMessage(StringsRes.get("MSG_RETRY_MODE"))
			.setOkButton(null, jumpToStudyPlaysAgain)
			.setCancelButton(null, moveNextSequence)
			.popup();
	}

	void showSpeakTestDlg()
	{
		new MessagePopup.Builder()
			.setMessage(StringsRes.get("MSG_JUMP_SPEAK_TEST"))
			.setOkButton(null, jumpToSpeakTest)
			.setCancelButton(null, moveNextSequence)
			.popup();
	}

	// 시험 실행...
	void checkTestForStudyAgain()
	{
		// Past records are searched 30 to 32 days back, then 14 to 16, then 7 to 9, and the first
		// window with a match wins.
		DateTime now = DateTime.Now;

		TodayTrRecord rec = UserData.instance.trRecords.todayTr_record;
		TodayTrRecord.Item pastRecord = null;
		string message = string.Empty;

		// 1개월 전...
		DateTime past_m_from = now.AddDays(-32);
		DateTime past_m_to = now.AddDays(-30);
		pastRecord = rec.find(past_m_from, past_m_to);
		if ( pastRecord != null )
		{
			message = StringsRes.get("TXT_1MONTH");
		}

		// 2주 전...
		if ( pastRecord == null )
		{
			DateTime past_w2_from = now.AddDays(-16);
			DateTime past_w2_to = now.AddDays(-14);
			pastRecord = rec.find(past_w2_from, past_w2_to);
			if ( pastRecord != null )
			{
				message = StringsRes.get("TXT_2WEEK");
			}
		}

		// 1주 전...
		if ( pastRecord == null )
		{
			DateTime past_w_from = now.AddDays(-9);
			DateTime past_w_to = now.AddDays(-7);
			pastRecord = rec.find(past_w_from, past_w_to);
			Debug.Log("begin_d: " + past_w_from.Month + "-" + past_w_from.Day);
			Debug.Log("end_d: " + past_w_to.Month + "-" + past_w_to.Day);
			if ( pastRecord != null )
			{
				message = StringsRes.get("TXT_1WEEK");
			}
		}

		if ( Defines.Build.DEBUG_MODE )
		{
			Debug.Log("-- past record --");
			Debug.Log("date: " + (pastRecord != null ? pastRecord.date.ToString() : "none"));
			Debug.Log("level: " + (pastRecord != null ? pastRecord.level.ToString() : "none"));
		}

		// 해당 레벨과 현재 레벨이 다르고 마지막 학습 이후로 다른 레벨 학습을 했을 경우 한번 해본 것으로 간주하고 실행하지 않는다.
		if ( pastRecord != null && pastRecord.level != UserData.instance.level && pastRecord.level != global::Settings.instance.last_study_again_lv )
		{
			new MessagePopup.Builder()
				.setMessage(StringsRes.format("FMT_STUDY_AGAIN_INFO", message, pastRecord.level))
				.setOkButton(StringsRes.get("TXT_STUDY_AGAIN"), ()=>
				{
					loadWordDataFromServer_forStudyAgain(pastRecord.level);
				})
				.setCancelButton(moveNextSequence)
				.popup();
		}
		else
		{
			moveNextSequence();
		}
	}

	void jumpToTestForStudyAgain(int level, WordDB data)
	{
		// Storing the level stops checkTestForStudyAgain from offering the same level again.
		global::Settings.instance.last_study_again_lv = level;

		jumpSeq.clear();
		jumpSeq.onFinished = moveNextSequence;
		BundleParams bundle = new BundleParams();
		bundle.put(BundleParams.Params.START_MSG, StringsRes.format("TXT_GUIDE_ENG_TEST_PLAY_RANK", level));
		bundle.put(BundleParams.Params.LV, level);
		bundle.put(BundleParams.Params.DATA, data.items);
		bundle.put(BundleParams.Params.CHECK_CLEAR, true);
		bundle.put(BundleParams.Params.REPEAT_TEST_MODE, true);
		TrainingSequence seq = new TrainingSequence("EnglishTest", bundle);
		jumpSeq.push(seq);
		jumpSeq.startSequence();
	}

	void loadWordDataFromServer_forStudyAgain(int level)
	{
		WaitDlg wait_dlg = WaitDlg.popup();

		// Levels hold 10 items, 1-based, so level 3 requests items 21 to 30.
		int from_idx = ((level-1) * 10) + 1;
		GameServerApi.getInstance().getContents(from_idx, 10, (WWW www)=>
		{
			GameServerApi.Result result = new GameServerApi.Result(www);
			if ( result.is_success )
			{
				WordDB db = new WordDB();
				db.loadFromJson(result.jsonNode["items"].AsArray, level);
				jumpToTestForStudyAgain(level, db);
			}
			else
			{
				MessagePopup.popup(StringsRes.get("ERR_NET"), moveNextSequence);
			}

			wait_dlg.hide();
		});
	}

	void jumpToStudyPlaysAgain()
	{
		jumpSeq.clear();
		jumpSeq.onCancled = moveNextSequence;
		jumpSeq.onFinished = moveNextSequence;
		BundleParams bundle = new BundleParams();

		List<WordData> words = new List<WordData>();

		Debug.Log("-- wrong_q_list --");
		// Each miss becomes a WordData for the InstallWords step: q.text goes to word_jp, snd_name
		// to snd_jp, and the level falls back to loaded_level as in playQSound.
		foreach ( EngTestData.Q q in wrong_q_list )
		{
			WordData item = new WordData();

			item.level = q.level > 0 ? q.level : loaded_level;
			item.pkidx = q.id;
			item.idx = q.id;
			item.img_name = q.image;
			item.word_en = q.correct;
			item.word_jp = q.text;
			item.snd_en = q.snd_eng;
			item.snd_jp = q.snd_name;

			words.Add(item);
		}

		bundle.put(BundleParams.Params.LV, loaded_level);
		bundle.put(BundleParams.Params.DATA, words);
		bundle.put(BundleParams.Params.SPEED, global::Settings.instance.eng_test_settings.play_rate);
		bundle.put(BundleParams.Params.PLAY_TYPE, global::Settings.instance.eng_test_settings.play_type);
		bundle.put(BundleParams.Params.PRONUNCIATION_MODE, true);
		TrainingSequence seq = new TrainingSequence("InstallWords", bundle);

		jumpSeq.push(seq);
		jumpSeq.startSequence();
	}

	void jumpToSpeakTest()
	{
		jumpSeq.clear();
		jumpSeq.onCancled = moveNextSequence;
		jumpSeq.onFinished = moveNextSequence;
		BundleParams bundle = new BundleParams();

		// this.bundle is the test's own bundle, which supplies the original word list; the local
		// bundle is the one being built for the speaking test.
		List<WordData> source = this.bundle.get<List<WordData>>(BundleParams.Params.DATA, null);

		Debug.Log("source: " + source.Count);

		bundle.put(BundleParams.Params.LV, loaded_level);
		bundle.put(BundleParams.Params.DATA, source);
		bundle.put(BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_TR"));
		TrainingSequence seq = new TrainingSequence("EnglishSpeakTest", bundle);

		jumpSeq.push(seq);
		jumpSeq.startSequence();
	}

}
