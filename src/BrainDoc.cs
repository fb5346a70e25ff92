/*
 * Builds the assessment screen and, when training starts, queues a fixed chain of scenes into one
 * SequenceableLoader. The chain is a listening step, three EnglishTest runs at levels 1, 2 and 3
 * that share the brain-doc record, an optional word-install and English-training pair, and a
 * BrainResult scene last. The sound check stops the guide speech, pauses background music and
 * plays a test sound; its popup then either starts training or reruns the check. When the whole
 * sequence finishes, the screen changes to the top menu, while a cancel only resumes background
 * music.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using raldano;
using UnityEngine.EventSystems;

public class BrainDoc : UIFragmentContent {

	/// <summary>
	/// Public so it can be set in the Inspector; when left null, getGuidePlayer fills it from this
	/// object.
	/// </summary>
	public PlayGuideSpeech guidePlayer;
	/// <summary>
	/// Kept as a field and reused by every startTraining call, which is why startTraining clears it
	/// first.
	/// </summary>
	SequenceableLoader seq_loader = new SequenceableLoader ();

	/// <summary>
	/// Returns the assigned guide player, or looks up the component on the same object once and
	/// caches it.
	/// </summary>
	PlayGuideSpeech getGuidePlayer(){
		if(guidePlayer == null){
			guidePlayer = GetComponent<PlayGuideSpeech> ();
		}
		return guidePlayer; 

	}

	void Start () {

		// The bottom menu is created for this fragment but hidden at once, so this screen shows
		// none.
		BottomMenuCtrl.create (fragment).hide();

		// Only the back action is wired, and it leads to the top menu.
		SystemMenuCtrl.create (transform, null, null, returnToBack);

		AppEvent.playBGM ();

	}

	public static BrainDoc create() 
	{
		GameObject go = Util.loadPrefabToUIRoot("BrainDoc");
		return go.GetComponent<BrainDoc>();
	}

	public void release() 
	{
		Destroy(this.gameObject);
	}

	/// <summary>
	/// The cancel button calls soundTest again, so the user can repeat the check any number of
	/// times before starting.
	/// </summary>
	public void soundTest(){
		getGuidePlayer ().stop ();
		AppEvent.pauseBGM ();
		SoundPlay.play ("SND_TEST", true);

		new MessagePopup.Builder().setMessage(StringsRes.get("TXT_SOUND_CHECK")).setOkButton(StringsRes.get("TXT_START"), startTraining).setCancelButton(StringsRes.get("TXT_SOUND_AGAIN"), soundTest).popup();




	}

	void returnToBack(){
		fragment.changeTo (TopMenuCtrl.create ());
	}

	public void startTraining(){

		// Clearing first keeps steps queued by an earlier call from running ahead of the new ones.
		seq_loader.clear ();
		// Runs after the last queued step, the BrainResult scene, and leaves this screen for the
		// top menu.
		seq_loader.onFinished = () => {
			returnToBack(); 
			Debug.Log("called: sequnce.onFinished");
		};
		seq_loader.onCancled = ()=>{
			AppEvent.playBGM(); 
		};

		// リスニング
		{
			// The listening step writes to the same brain-doc record as the three tests, and a
			// cancel returns to "BrainDoc".
			BundleParams pr = new BundleParams ();
			pr.put (BundleParams.Params.RECORD, UserData.instance.trRecords.brainDoc_record);
			pr.put (BundleParams.Params.CANCEL_MSG,StringsRes.get("TXT_CANCEL_LISTEN"));
			pr.put (BundleParams.Params.CANCEL_TO,"BrainDoc");
			seq_loader.push (new TrainingSequence ("ListeningTr", pr));
		}

		// 単語テスト
		{
			BundleParams pr = new BundleParams ();
			pr.put (BundleParams.Params.RECORD, UserData.instance.trRecords.brainDoc_record);
			// Level 1 test with CONTINUE true, so it chains into the level 2 test pushed next.
			pr.put (BundleParams.Params.LV, 1);
			pr.put (BundleParams.Params.DATA_FILE, "samples/no_doc_test_data");
			pr.put (BundleParams.Params.BRAIN_DOC_MODE, true);
			pr.put (BundleParams.Params.GUIDE_TEXT, StringsRes.get("FMT_BRAINDOC_ENGTEST_PROGRESS1"));
			pr.put (BundleParams.Params.RESULT_TEXT, StringsRes.get("FMT_BRAINDOC_ENGTEST_RESULT1"));
			pr.put (BundleParams.Params.CONTINUE, true);
			pr.put (BundleParams.Params.START_MSG,StringsRes.get("TXT_GUIDE_BRAINDOC_ENG_TEST"));
			pr.put (BundleParams.Params.CANCEL_MSG,StringsRes.get("TXT_CANCEL_ENGTEST"));
			pr.put (BundleParams.Params.CANCEL_TO,"BrainDoc");
			seq_loader.push( new TrainingSequence ("EnglishTest", pr));
		}

		//文章テスト
		{
			BundleParams pr = new BundleParams ();
			pr.put (BundleParams.Params.RECORD, UserData.instance.trRecords.brainDoc_record);
			pr.put (BundleParams.Params.LV, 2);
			pr.put (BundleParams.Params.DATA_FILE, "samples/no_doc_test_data");
			pr.put (BundleParams.Params.BRAIN_DOC_MODE, true);
			pr.put (BundleParams.Params.GUIDE_TEXT, StringsRes.get("FMT_BRAINDOC_ENGTEST_PROGRESS2"));
			pr.put (BundleParams.Params.RESULT_TEXT, StringsRes.get("FMT_BRAINDOC_ENGTEST_RESULT2"));
			pr.put (BundleParams.Params.CONTINUE, true);
			pr.put (BundleParams.Params.CANCEL_MSG,StringsRes.get("TXT_CANCEL_ENGTEST"));
			pr.put (BundleParams.Params.CANCEL_TO,"BrainDoc");
			seq_loader.push( new TrainingSequence ("EnglishTest", pr));
		}

		//レベルテスト
		{
			// True only when brain is below 1, rank is at most 1 and level is at most 1. For
			// example, brain 0, rank 1, level 1 gives true, but rank 2 gives false. It picks the
			// first-time result text and decides whether English training is inserted.
			bool is_first = UserData.instance.brain < 1 && UserData.instance.rank <= 1 && UserData.instance.level <= 1;
			BundleParams pr = new BundleParams ();
			pr.put (BundleParams.Params.RECORD, UserData.instance.trRecords.brainDoc_record);
			pr.put (BundleParams.Params.LV, 3);
			pr.put (BundleParams.Params.DATA_FILE, "samples/no_doc_test_data");
			pr.put (BundleParams.Params.BRAIN_DOC_MODE, true);
			pr.put (BundleParams.Params.GUIDE_TEXT, StringsRes.get("FMT_BRAINDOC_ENGTEST_PROGRESS3"));
			pr.put (BundleParams.Params.RESULT_TEXT, StringsRes.get(is_first ? "FMT_BRAINDOC_ENGTEST_RESULT3_FIRST" : "FMT_BRAINDOC_ENGTEST_RESULT3" ));
			// The level 3 test is the only one with CONTINUE false and a server report type of
			// BRAIN.
			pr.put (BundleParams.Params.CONTINUE, false);
			pr.put (BundleParams.Params.CANCEL_MSG,StringsRes.get("TXT_CANCEL_ENGTEST"));
			pr.put (BundleParams.Params.CANCEL_TO,"BrainDoc");
			pr.put(BundleParams.Params.SVR_REPORT_TYPE, EngTest.ServerReportType.BRAIN);
			seq_loader.push( new TrainingSequence ("EnglishTest", pr));

			// When inserted, the training steps are pushed after the level 3 test and before the
			// result scene, and only in builds other than the SMART_ENG one.
			if(!Defines.Build.IS_SMART_ENG_APP && is_first) {
				insertEnglishTraining (seq_loader);
			}
		}

		// 脳ドック
		{
			// The result scene applies the temporary record, gets this GameObject as its caller
			// and opens on the BRAIN tab.
			BundleParams pr = new BundleParams(); 
			pr.put(BundleParams.Params.RECORD, UserData.instance.trRecords.brainDoc_record);
			pr.put(BundleParams.Params.APPLY_TEMP_RECORD, true);
			pr.put(BundleParams.Params.CALL_FROM, gameObject);
			pr.put (BundleParams.Params.TAB,BrainDocResult.Tab.BRAIN);
			TrainingSequence tseq = new TrainingSequence ("BrainResult", pr);
			seq_loader.push (tseq);
		}

		// Reset after all steps are queued but before the sequence starts, so the tests fill a
		// freshly reset temporary record that the result scene then applies.
		UserData.instance.trRecords.brainDoc_record.getTempRecord ().reset ();

		seq_loader.startSequence ();
		


	}




	/// 英語トレーニング を挿入する
	void insertEnglishTraining(SequenceableLoader seq_l)
	{
		// 単語インストール
		{
			// Appends two steps to the given loader in this order: word install at level 1, then
			// an EnglishTest at level 1.
			BundleParams pr = new BundleParams ();
			pr.put (BundleParams.Params.LV, 1);
			pr.put (BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_INSTALL_WORDS")); 
			TrainingSequence seq = new TrainingSequence ("InstallWords", pr); 
			seq_l.push (seq);
		}

		// トレーニング
		{
			BundleParams pr = new BundleParams ();
			// This step uses the English-training record, not the brain-doc one. It applies its
			// result at once, checks for a clear and hides the result UI.
			pr.put (BundleParams.Params.RECORD, UserData.instance.trRecords.englishTr_record);
			pr.put (BundleParams.Params.START_MSG, StringsRes.format("TXT_GUIDE_ENG_TEST", 1));
			pr.put (BundleParams.Params.APPLY_RECORD_NOW, true);
			pr.put (BundleParams.Params.LV, 1); // 英語力１の訓練をする
			pr.put (BundleParams.Params.CHECK_CLEAR, true);
			pr.put (BundleParams.Params.CANCEL_MSG,StringsRes.get("TXT_CANCEL_TR"));
			pr.put (BundleParams.Params.HIDE_RESULT_UI, true);
			pr.put (BundleParams.Params.RESULT_TEXT,StringsRes.get("FMT_BRAINDOC_ENGTEST_RESULT_SIMPLE"));
			
			TrainingSequence seq = new TrainingSequence ("EnglishTest", pr); 
			seq_l.push (seq); 
		}
	}
	/// <summary>
	/// Goes through getGuidePlayer, so it works even when guidePlayer was not set in the Inspector.
	/// </summary>
	void playGuide(){
		getGuidePlayer ().togglePlay ();
	}

}
