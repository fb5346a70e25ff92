/*
 * Runs one level button. refresh labels it and enables it only for levels the user has reached
 * that are within MAX_LV. A press fetches that level's ten words from the server, runs the
 * download check, then chains training steps in a SequenceableLoader and saves the level as the
 * last played step. In repeat mode with speech support, a setting or a dialog can pick a speaking
 * test instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(Button))]
public class PlaysLvSelector : MonoBehaviour
{
	public int itemIdx;
	public int level;
	public Text label;
	public Image clearMarker;
	public bool repeatMode;

	Button button;
	private Button getButton()
	{
		if (!button)
		{
			button = GetComponent<Button>();
		}
		return button;
	}
	/// <summary>
	/// Refresh
	/// </summary>
	public void refresh()
	{
		refresh(level);
	}

	/// <summary>
	/// Refresh
	/// </summary>
	/// <param name="level">Level.</param>
	public void refresh(int level)
	{

		this.level = level;
		label.text = StringsRes.format(repeatMode ? "FMT_STEP_REPEAT_X_V" : "FMT_STEP_X_V", this.level);
		// Levels below the user's level count as cleared.
		clearMarker.enabled = level < UserData.instance.level;

		bool isEnable = (UserData.instance.level >= level && level <= UserData.instance.MAX_LV);
		getButton().interactable = isEnable;
		if(isEnable)
		{
			// Enabled buttons move to the end of their parent's child list and disabled ones to
			// the front, which reorders them in the layout.
			transform.SetAsLastSibling();
			label.color = Color.white;
		}
		else
		{
			transform.SetAsFirstSibling();
			label.color = Color.gray;
		}
	}

	public void selectThis(Button btn)
	{
		// The passed button stays disabled only while choiceTraining runs.
		if(btn)
			btn.interactable = false;
		choiceTraining();
		if(btn)
			btn.interactable = true;
	}
	private void onDownalodError()
	{
		Debug.LogWarning("Download Error !!");
		MessagePopup.popup(StringsRes.get("ERR_DOWNLOAD"));
	}

	void choiceTraining()
	{
		if(repeatMode && Defines.Environment.is_support_SPEECH_TO_TEXT)
		{
			if(Settings.instance.eng_opt_testmode_speak)
			{
				startTraining(true);
			}
			else {
				// The first callback runs the listening path and the second runs the speaking
				// test.
				EngTestTypeDlg.popup(()=>{
					startTraining(false);
				}, ()=>{
					startTraining(true);
				});
			}
		}
		else
			startTraining(false);
	}

	void startTraining(bool speak_test_mode)
	{

		WaitDlg wait_dlg = WaitDlg.popup();
		// Each level owns ten consecutive items, so level 3 asks for items 21 to 30.
		int from_idx = (level-1)*10+1;
		GameServerApi.getInstance().getContents(from_idx, 10, (www)=>
			{
				var res = new GameServerApi.Result(www);
				if(res.is_success)
				{
					WordDB source = new WordDB();
					source.loadFromJson(res.jsonNode["items"].AsArray, level);
					DownloadManager.instance.showCheckDlcPopup3(source.items, ()=>{
						do_startTraining(speak_test_mode, source.items);
					}, onDownalodError);
				}
				else
					MessagePopup.popup(StringsRes.get("ERR_NET"));

				// The wait dialog is hidden on both success and error, right after the download
				// check popup is requested.
				wait_dlg.hide();
		});
	}

	readonly SequenceableLoader tr_sequence = new SequenceableLoader();
	void do_startTraining(bool speak_test_mode, System.Collections.Generic.List<WordData> plays_source = null)
	{
		// The loader is a field reused across presses, so clear drops steps from an earlier run
		// before new ones are pushed.
		tr_sequence.clear();
		
		tr_sequence.onCancled = AppEvent.playBGM;


		// The speaking path pushes only EnglishSpeakTest.
		if(repeatMode && speak_test_mode)
		{
			BundleParams br = new BundleParams();
			br.put (BundleParams.Params.LV, level);
			br.put (BundleParams.Params.DATA, plays_source);
			br.put (BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_TR"));
			
			var tr = new TrainingSequence ("EnglishSpeakTest", br);
			tr_sequence.push (tr);
			
			tr_sequence.onFinished = () => {
				var list = FindObjectOfType<ItemControllerLimited_Plays>();
				list.refresh ();
				AppEvent.playBGM();
			};
		}
		else
		{
			bool pronunciation_mode = Settings.instance.eng_opt_pron;
			// Order: FlashBackTr only in normal mode without pronunciation, then InstallWords in
			// any normal mode, then EnglishTest always; repeat mode without speaking runs
			// EnglishTest alone.
			if(!repeatMode && !pronunciation_mode)
			{
				BundleParams brf = new BundleParams ();
				brf.put (BundleParams.Params.LV, level);
				brf.put (BundleParams.Params.START_MSG, StringsRes.get("MSG_FLASHBACK_START"));
				brf.put (BundleParams.Params.END_MSG, StringsRes.get("MSG_FLASHBACK_END"));
				brf.put (BundleParams.Params.CANCEL_MSG, StringsRes.get("MSG_FLASHBACK_CANCEL"));
				if(plays_source != null)
					brf.put (BundleParams.Params.DATA, plays_source);
				
				var trf = new TrainingSequence ("FlashBackTr", brf);
				tr_sequence.push (trf);
			}

			if(!repeatMode)
			{
				BundleParams brs = new BundleParams();
				brs.put (BundleParams.Params.LV, level);
				brs.put (BundleParams.Params.PLAY_TYPE, Settings.instance.eng_test_settings.play_type);
				brs.put (BundleParams.Params.SPEED, Settings.instance.eng_test_settings.play_rate);
				brs.put (BundleParams.Params.LOOP, Settings.instance.eng_test_settings.loop_count);
				brs.put (BundleParams.Params.PRONUNCIATION_MODE, pronunciation_mode);
				brs.put (BundleParams.Params.CANCEL_MSG, StringsRes.get(pronunciation_mode ? "TXT_CANCEL_INSTALL_WORDS_PRONUN" : "TXT_CANCEL_INSTALL_WORDS"));
				if(plays_source != null)
					brs.put (BundleParams.Params.DATA, plays_source);
				
				var trs = new TrainingSequence ("InstallWords", brs);
				tr_sequence.push (trs);
			}

			BundleParams bre = new BundleParams();
			if(repeatMode)
			{
				// Repeat and normal tests keep separate records.
				bre.put (BundleParams.Params.RECORD, UserData.instance.trRecords.engRepeatTr_record);
				bre.put (BundleParams.Params.START_MSG, StringsRes.format("TXT_GUIDE_ENG_TEST_PLAY_RANK", level));
			}
			else
			{
				bre.put (BundleParams.Params.RECORD, UserData.instance.trRecords.englishTr_record);
				bre.put (BundleParams.Params.START_MSG, StringsRes.format("TXT_GUIDE_ENG_TEST", level));
			}
			
			
			// D) 聞き取りテスト	
			bre.put (BundleParams.Params.DATA, plays_source);
			bre.put (BundleParams.Params.APPLY_RECORD_NOW, true);
			bre.put (BundleParams.Params.LV, level);
			bre.put (BundleParams.Params.SPEED, Settings.instance.eng_test_settings.play_rate);
			bre.put (BundleParams.Params.LOOP, Settings.instance.eng_test_settings.loop_count);
			bre.put (BundleParams.Params.CHECK_CLEAR, true);
			
			bre.put (BundleParams.Params.REPEAT_TEST_MODE, repeatMode);
			bre.put (BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_TR"));
			bre.put (BundleParams.Params.ASK_OTHER_TEST, repeatMode);
			
			var tr = new TrainingSequence ("EnglishTest", bre);
			tr_sequence.push (tr);
			
			// When the chain finishes, every list item refreshes and so re-reads the user's level.
			tr_sequence.onFinished = () => {
				var list = FindObjectOfType<ItemControllerLimited_Plays>();
				list.refresh ();
				AppEvent.playBGM();
			};
		}


		
		// Saved before starting, so ItemControllerLimited_Plays.ScrollToLastStudy can scroll back
		// to this level.
		Settings.instance.lastPlayStep = level;
		tr_sequence.startSequence();
		// Music pauses while training runs; the finish and cancel callbacks resume it.
		AppEvent.pauseBGM ();
		
		if(Defines.Build.DEBUG_MODE)
		{
			Debug.Log("!! startSequence !!");
		}
	}
}
