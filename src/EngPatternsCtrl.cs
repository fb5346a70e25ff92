/*
 * Shows the sentence-pattern list and runs a test on a block of consecutive pattern groups. Start
 * reloads both pattern records, loads a separate scroll-view prefab into the UI root and keeps it
 * in a static field so OnDestroy can remove it along with this screen. start_num is the 1-based
 * first group of the block. changeTestRange moves it forward by 5 with wrap-around, and
 * checkTestRange wraps it after a list refresh. startTest gathers the items of the block's groups,
 * draws distinct random questions and runs one EnglishTest sequence, with BGM paused until it ends
 * or is cancelled.
 */
using UnityEngine;
using UnityEngine.UI;
using raldano;

public class EngPatternsCtrl : UIFragmentContent {
	private ShowPatternList pattern_list;
	/// <summary>
	/// 1-based index of the first group in the test block; the block is start_num to start_num+4,
	/// or three groups in trial.
	/// </summary>
	private int start_num = 1;
	public Button btnChangeRange;

	public PlayGuideSpeech guidePlayer;
	/// <summary>
	/// Static, so it holds the scroll view of whichever instance ran Start last.
	/// </summary>
	private static GameObject pattern_view_obj;

	public static EngPatternsCtrl create()
	{
		GameObject go = Util.loadPrefabToUIRoot ("EngTr_Patterns");
		return go.GetComponent<EngPatternsCtrl> ();
	}

	// Use this for initialization
	void Start () {

		BottomMenuCtrl.create(fragment).hide();

		// システムメニューつくる
		SystemMenuCtrl.create (transform, openSettings, null, returnToBack);

		//TEST用に常に再読み込みする
		UserData.instance.trRecords.pattern_record.load();
		UserData.instance.trRecords.pattern_adv_record.load();

		GameObject patternscroll_obj = Util.loadPrefabToUIRoot("Pattern_Scroll_View");
		patternscroll_obj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-1, -37);
		pattern_list = patternscroll_obj.GetComponentInChildren<ShowPatternList>();
		pattern_view_obj = patternscroll_obj;

		updatePatternlist();
	}


	void OnDestroy(){ 
		try{
			// The scroll view lives under the UI root rather than under this object, so it is
			// destroyed explicitly here, and any exception is swallowed.
			Destroy(pattern_view_obj);
		}catch(System.Exception e){
			e.ToString();
		}

	}

	// Update is called once per frame
	void Update () {
	
	}
	public void updatePatternlist()
	{
		
		pattern_list.refresh();
		checkTestRange();
	}

	/// <summary>
	/// Same as the parameterless overload but passes is_basic to the list refresh.
	/// </summary>
	public void updatePatternlist(bool is_basic)
	{
		pattern_list.refresh(is_basic);  
		checkTestRange();
	}

	void returnToBack(){
		fragment.changeTo (EnglishTrCtrl.create ());
	}

	void openSettings(){
		EngTrSettingPopup.popup ();
	}

	public void checkTestRange()
	{
		// A refresh can shrink the list. For example, start_num 11 with 10 groups resets to 1.
		if (start_num > pattern_list.getPatternCount()) {
			start_num = 1;
		}
		updateTestRange (btnChangeRange.GetComponentInChildren<Text> ());
		
	}

	public void changeTestRange(Button btn) //文型を5ずつ表示
	{
		btn.interactable = false;
		// In trial the range never moves, but the button is still re-enabled below.
		if (!UserData.instance.is_trial) {
			// With 12 groups the start cycles 1, 6, 11, then 16 exceeds 12 and wraps to 1.
			start_num += 5;
			if (start_num > pattern_list.getPatternCount()) {
				start_num = 1;
			}
			updateTestRange (btn.GetComponentInChildren<Text> ());	
		}
		btn.interactable = true;
	}

	void updateTestRange(Text caption){
		if (UserData.instance.is_trial) {
			// Fixed caption for trial, matching the three groups startTest uses there.
			caption.text = "TEST 1 ~ 3";
		} else {
			int start_ofs = 0;
			// Only the displayed numbers shift. In a SMART_ENG build whose first group id is over
			// 100, start_num 6 shows "TEST 106 ~ 110".
			if (Defines.Build.IS_SMART_ENG_APP && pattern_list.getPatterns ().groups [0].group_id > 100) {
				start_ofs = 100;
			}
			caption.text = string.Format ("TEST {0} ~ {1}", start_num + start_ofs, start_num + start_ofs + 4);
		}
	}

	public void startTest() //TEST○の開始
	{
		// end_num is exclusive. For a non-trial user with start_num 6, groups 6 to 10 (indexes 5
		// to 9) are used; in trial, three groups.
		int end_num = start_num + (UserData.instance.is_trial ? 3 : 5);
		EnglishPatternData pattern_data = pattern_list.getPatterns ();
		System.Collections.Generic.List<EnglishPatternData.Item> item_list = new System.Collections.Generic.List<EnglishPatternData.Item>();
		for (int i = start_num; i < end_num; i++) { //選択文型リストの作成
			EnglishPatternData.Group group = pattern_data.groups[i - 1];
			foreach (EnglishPatternData.Item item in group.items) {
				item_list.Add (item);
			}
		}

		EngTestData e_data = new EngTestData ();
		System.Collections.Generic.List<EnglishPatternData.Item> q_item_list = new System.Collections.Generic.List<EnglishPatternData.Item> ();
		// Draws 9 questions in trial and 10 otherwise. Each draw starts at a random index and
		// steps forward, wrapping around, past items already chosen, so no item is asked twice.
		for (int i = 0; i < (UserData.instance.is_trial ? 9 : 10); i++) { //文型の数だけ出題リストを作成
			int idx = Random.Range(0, item_list.Count);
			while (q_item_list.Contains(item_list[idx])) {
				idx = (idx + 1) % item_list.Count;
			}

			EnglishPatternData.Item item = item_list[idx];
			EngTestData.Q q = new EngTestData.Q();
			// The Japanese text and its sound form the prompt, and the English text is the
			// expected answer.
			q.text = item.jp;
			q.snd_name = item.snd_jp;
			q.correct = item.eng;
			e_data.q_list.Add(q);
			q_item_list.Add (item);
			if (Defines.Build.DEBUG_MODE) {
				Debug.Log ("q.text: " + q.text);
				Debug.Log ("q.correct: " + q.correct);
				Debug.Log ("-----------");
			}
		}
		e_data.initExamples ();
		e_data.shuffle (0); //m=0:B1,m=1:B2

		SequenceableLoader loadSeq = new SequenceableLoader ();
		loadSeq.clear();

		// Both finishing and cancelling resume BGM and, when enabled, the guide speech.
		loadSeq.onFinished = () =>{ resumeBgm(); };
		loadSeq.onCancled = () => {resumeBgm(); };
		
		//出題
		{
			BundleParams pr = new BundleParams ();
			pr.put (BundleParams.Params.SVR_REPORT_TYPE, EngTest.ServerReportType.ENG_TEST);
			// Reports the block's first group number, not the offset shown in the caption.
			pr.put (BundleParams.Params.PATTERN_ID, start_num);
			pr.put (BundleParams.Params.DATA, e_data);
			pr.put (BundleParams.Params.APPLY_RECORD_NOW, true);
			pr.put (BundleParams.Params.SPEED, Settings.instance.eng_test_settings.play_rate);
			pr.put (BundleParams.Params.LOOP, Settings.instance.eng_test_settings.loop_count);
			loadSeq.push (new TrainingSequence ("EnglishTest", pr));
		}


		loadSeq.startSequence();
		// Paused after the sequence starts; resumeBgm undoes it when the sequence ends either way.
		AppEvent.pauseBGM();

	}

	void resumeBgm(){
		AppEvent.playBGM ();
		// The guide restarts only when guide sound is enabled.
		if(Settings.instance.isGuideSoundEnabled){
			guidePlayer.startGuide();
		}
	}

}
