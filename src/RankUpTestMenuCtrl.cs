/*
 * Menu for rank-up exams and a random test. create loads the prefab and sets it up as either the
 * exam menu or the speaking test menu, saving that choice in settings. startTest downloads fifty
 * words covering the five levels up to a rank's max level, then builds one EnglishTest step per
 * level, each taking the next ten words, and only the last step checks clearance. startRandomTest
 * picks ten distinct item numbers up to the user's level and runs one test with the clearance
 * check off.
 */
using UnityEngine;
using UnityEngine.UI;
using raldano;
using System.Collections.Generic;

public class RankUpTestMenuCtrl : UIFragmentContent {
	public enum BackTo
	{
		EnglishTrCtrl,
		SpeechTrCtrl,
	}

	public RankupPlaysCtrl playsCtrl;

	public Button buttonRandomTest;
	public const string PREFAB_NAME = "RankUpTest";

	public static RankUpTestMenuCtrl create(BackTo returnTo = BackTo.EnglishTrCtrl)
	{
		var prefab = Util.loadPrefabToUIRoot(PREFAB_NAME, true);
		var ctrl = prefab.GetComponent<RankUpTestMenuCtrl>();
		
		var isSpeakTest = returnTo == BackTo.SpeechTrCtrl;
		ctrl.playsCtrl.back_to = returnTo;
		ctrl.playsCtrl.title.text = isSpeakTest ? "発音TEST" : "昇級試験";
		ctrl.buttonRandomTest.gameObject.SetActive(!isSpeakTest);
		// The saved flag makes PlaysLvSelector in repeat mode go straight to the speaking test.
		Settings.instance.eng_opt_testmode_speak = isSpeakTest;

		return ctrl;
	}


	void Start()
	{
		BottomMenuCtrl.create (this.fragment);
		playsCtrl.gameObject.SetActive (true);
	}

	void release()
	{
		Destroy(gameObject);
	}


	static List<WordData> test_all_source;
	
	public void startRandomTest(Button btn)
	{
		if(btn)
			btn.interactable = false;

		var q = new List<int>(10);
		// Below level 2 the first ten items are used; otherwise ten distinct numbers are drawn
		// from 1 to level*10, so level 3 draws from 1 to 30.
		if(UserData.instance.level < 2)
		{
			for (int i = 1; i <= 10; i++) {
				q.Add (i);
			}
		}
		else
		{
			do
			{
				var x = Random.Range(1, UserData.instance.level*10 + 1);
				if(!q.Contains(x))
					q.Add(x);
				
			}while(q.Count < 10);
		}
		
		var wait_dlg = WaitDlg.popup();

		GameServerApi.getInstance().getContents(q.ToArray(), (www)=>
	    	{
	    		var res = new GameServerApi.Result(www);
	    		if(res.is_success)
	    		{
					WordDB source = new WordDB();
					source.loadFromJson(res.jsonNode["items"].AsArray, 0);
					excuteRandomTest(source.items);
				}
				else
					MessagePopup.popup(StringsRes.get("ERR_NET"));
				wait_dlg.hide();
			});


		if(btn)
			btn.interactable = true;
	}

	void excuteRandomTest(List<WordData> source)
	{
		List<int> dlc_list = new List<int> ();
		foreach (var word in source) {
			// Collects each distinct content pack that the words' levels belong to, for the
			// download check.
			int dlc_num = UserData.instance.getDlcNumByLevel(word.level);
			if(!dlc_list.Contains(dlc_num))
				dlc_list.Add(dlc_num);
		}

		DownloadManager.instance.showCheckDlcPopup2(dlc_list.ToArray(), false, ()=>{
			
			var tr_sequence = new SequenceableLoader();
			tr_sequence.clear();
			
			tr_sequence.onFinished = AppEvent.playBGM;
			tr_sequence.onCancled = AppEvent.playBGM;
			
			BundleParams b2 = new BundleParams();
			b2.put (BundleParams.Params.LV, UserData.instance.level);
			b2.put (BundleParams.Params.CHECK_CLEAR, false); // 不正の防止
			b2.put (BundleParams.Params.DATA, source);
			
			tr_sequence.push( new TrainingSequence ("EnglishTest", b2));
			tr_sequence.startSequence();
			AppEvent.pauseBGM ();
		}, null);
	}

	public static void startTest(Button btn, int curr_rank, System.Action onLoaded = null)
	{
		if(btn)
			btn.interactable = false;

		int dlc_num = UserData.instance.getDlcNumByRank (curr_rank);


		var wait_dlg = WaitDlg.popup();

		// A rank with max level 25 gives levels 21 to 25 and asks for items 201 to 250.
		int target_lv = getMinLvInRank (curr_rank);
		int from_idx = (target_lv-1)*10+1;
		GameServerApi.getInstance().getContents(from_idx, 50, (www)=>
			{
				var res = new GameServerApi.Result(www);
				if(res.is_success)
				{
					WordDB source = new WordDB();
					source.loadFromJson(res.jsonNode["items"].AsArray, target_lv);
					// Kept static so that excuteRankUpTest, which gets only the rank, can slice
					// the words per level.
					test_all_source = source.items;
					
					DownloadManager.instance.showCheckDlcPopup3(test_all_source, ()=>{
						if(onLoaded != null)
							onLoaded();
						excuteRankUpTest(curr_rank);
					}, null);
				}
				else
					MessagePopup.popup(StringsRes.get("ERR_NET"));

				wait_dlg.hide();
			});


		if(btn)
			btn.interactable = true;
	}

	static int getMaxLvInRank(int rank)
	{
		return UserData.instance.getMaxLvByRank(rank);
	}

	static int getMinLvInRank(int rank)
	{
		return getMaxLvInRank(rank) - (10-1)/2;
	}

	static void excuteRankUpTest(int curr_rank)
	{
		var tr_sequence = new SequenceableLoader();
		tr_sequence.clear();
		
		tr_sequence.onFinished = AppEvent.playBGM;
		tr_sequence.onCancled = AppEvent.playBGM;

		// Resets the shared correct count before the first level's test.
		UserData.instance.trRecords.rankup_test_corrects = 0;
		int cnt = 1;
		for (int max_lv = getMaxLvInRank(curr_rank), lv = getMinLvInRank(curr_rank); lv <= max_lv; lv++) {
			BundleParams b2 = new BundleParams();
			b2.put (BundleParams.Params.LV, lv);
			b2.put (BundleParams.Params.RANKUP_TEST, curr_rank);
			// Every step but the last continues the chain, only the final level checks clearance,
			// and COUNT numbers the steps from 1.
			b2.put (BundleParams.Params.CONTINUE, lv < max_lv);
			b2.put (BundleParams.Params.CHECK_CLEAR, lv == max_lv);
			b2.put (BundleParams.Params.COUNT, cnt++);
			b2.put (BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_ENGTEST_RANKUP"));

			if(test_all_source != null)
			{
				// Takes the next ten words on each pass and removes them from the list, so five
				// levels use all fifty.
				var part_source = test_all_source.GetRange(0, 10);
				test_all_source.RemoveRange(0, 10);
				b2.put (BundleParams.Params.DATA, part_source); // 指定が無い場合は、レベル((BundleParams.Params.LV)で決められた分になる
			}
			tr_sequence.push( new TrainingSequence ("EnglishTest", b2));

		}

		tr_sequence.startSequence();
		AppEvent.pauseBGM ();
	}

}
