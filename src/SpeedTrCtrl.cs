/*
 * Menu screen that runs a speed training course as one chained sequence. startSpeedTraining stops
 * the guide voice and BGM, then queues four drills and a result screen that all share one
 * TrRecord. It resets the temporary record and starts the sequence. Whether the sequence finishes
 * or is cancelled, onEndTraining restores BGM and, if enabled, the guide voice.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedTrCtrl : UIFragmentContent {
	/// <summary>
	/// One loader per screen, cleared and reused on every run.
	/// </summary>
	SequenceableLoader seq_loader = new SequenceableLoader();

	public static SpeedTrCtrl create(){
		GameObject obj = raldano.Util.loadPrefabToUIRoot("SpeedTraining", Vector2.zero, true);
		return obj.GetComponent<SpeedTrCtrl>();
	}

	// Use this for initialization
	void Start () {
		BottomMenuCtrl.create(fragment);
		SystemMenuCtrl.create(transform, null, null, delegate {
			returnToBack();
		});
	}

	/** 一つ前に戻る */
	private void returnToBack(){
		fragment.changeTo(TopMenuCtrl.create());
	}

	/** ガイド音声を停止させる。 */
	private void stopGuideSpeech(){
		var playguide = GetComponent<PlayGuideSpeech>();
		if(playguide){
			playguide.stop();
		}
	}

	void onEndTraining(){
		AppEvent.playBGM();	//シーケンス終了後、BGMを再開する

		//ガイド音声がONならば、ガイド音声を開始する
		if(Settings.instance.isGuideSoundEnabled){
			PlayGuideSpeech play_guide = GetComponent<PlayGuideSpeech>();
			if(play_guide){
				play_guide.startGuide();
			}
		}
	}

	/** デザイントレーニング -　3 Min Starting */
	public void start3minStarting( Button btn ){
		startSpeedTraining(btn, UserData.instance.trRecords.speed_3min_record, false, BrainDocResult.Tab.SPEED_3);
	}

	/** デザイントレーニング -　5 Min Starting */
	public void start5minStarting( Button btn ){
		// The 5-minute course differs from the 3-minute one only in its record, the long-version
		// flag and the result tab.
		startSpeedTraining(btn, UserData.instance.trRecords.speed_5min_record, true, BrainDocResult.Tab.SPEED_5);
	}

	void startSpeedTraining(Button btn, TrRecord record, bool long_ver, BrainDocResult.Tab tab){
		btn.interactable = false;
		stopGuideSpeech();
		AppEvent.pauseBGM();

		seq_loader.clear();
		seq_loader.onFinished = onEndTraining;
		seq_loader.onCancled = onEndTraining;

		// The drills run in the listed order, and each gets the same record and cancel message.
		foreach(string name in new string[]{"EyeMuscleTr", "ViewExpansionTr", "FixedReadingTr", "SpeedRememberTr"}){
			BundleParams pr = new BundleParams();
			pr.put(BundleParams.Params.RECORD, record);
			pr.put(BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_TR"));
			// Only the reading drills read LONG_VER.
			if(long_ver && (name == "FixedReadingTr" || name == "SpeedRememberTr")) pr.put(BundleParams.Params.LONG_VER, true);
			seq_loader.push(new TrainingSequence(name, pr));
		}
		{
			BundleParams pr = new BundleParams();
			pr.put(BundleParams.Params.RECORD, record);
			// Only the result step gets APPLY_TEMP_RECORD and the tab to open.
			pr.put(BundleParams.Params.APPLY_TEMP_RECORD, true);
			pr.put(BundleParams.Params.TAB, tab);
			seq_loader.push(new TrainingSequence("BrainResult", pr));
		}

		record.resetTempRecord();
		seq_loader.startSequence();
		btn.interactable = true;
	}
}
