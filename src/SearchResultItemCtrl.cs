/*
 * Shows one search result row. When tapped, it makes sure the word's downloadable content is
 * present and then starts a single-word training sequence. onClick shows a wait dialog, and
 * openWordView asks the download manager to check the word. The success callback builds and starts
 * the sequence, and the error callback reports the failure; both hide the wait dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SearchResultItemCtrl : MonoBehaviour {
	public SearchCtrl searchCtrl;
	public Text textNo;
	public Text textEng;
	public Text textJa;
	public WordData data;

	private WaitDlg waitDlg;

	public void updateItem(int number, SearchCtrl searchCtrl, WordData data){
		this.searchCtrl = searchCtrl;
		this.data = data;

		this.textNo.text = number + ".";
		this.textEng.text = this.data.word_en;
		this.textJa.text = this.data.word_jp;
	}

	public void onClick(Button btn){
		if(btn){
			btn.interactable = false;
		}

		// A dialog left over from an earlier tap is hidden before its reference is overwritten, so
		// only one wait dialog is tracked.
		if(waitDlg){
			waitDlg.hide();
		}
		this.waitDlg = WaitDlg.popup(null, 0);
		openWordView();

		if(btn){
			btn.interactable = true;
		}
	}

	private void openWordView(){
		List<WordData> words = new List<WordData>(1);
		words.Add(data);

		DownloadManager.instance.showCheckDlcPopup3(words, () => {
			startTraining();
		}, () => {
			onDownalodError();
		});
	}

	/** ダウンロードエラーが発生した */
	private void onDownalodError(){
		Debug.LogWarning("Download Error !!");
		MessagePopup.popup(StringsRes.get ("ERR_DOWNLOAD"), null);
		if(waitDlg){
			waitDlg.hide();
		}
	}

	private void startTraining(){
		// シーケンスを組んで、例文リストを表示する準備を行う
		SequenceableLoader seq_loader = new SequenceableLoader();
		seq_loader.clear();
		// BGM resumes whether the sequence finishes or is cancelled, which pairs with the pauseBGM
		// call after it starts.
		seq_loader.onFinished = AppEvent.playBGM;
		seq_loader.onCancled = AppEvent.playBGM;

		// 対象の単語リストを作成
		List<WordData> list = new List<WordData>(1);
		list.Add(data);

		// トレーニングに送るパラメータを作成
		BundleParams p = new BundleParams();
		p.put(BundleParams.Params.LV, data.level);
		p.put(BundleParams.Params.PLAY_TYPE, Settings.instance.eng_test_settings.play_type);
		p.put (BundleParams.Params.SPEED, Settings.instance.eng_test_settings.play_rate);
		p.put (BundleParams.Params.LOOP, Settings.instance.eng_test_settings.loop_count);
		p.put (BundleParams.Params.PRONUNCIATION_MODE, true);
		p.put (BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_INSTALL_WORDS_PRONUN"));
		p.put (BundleParams.Params.DATA, list);

		TrainingSequence seq = new TrainingSequence("InstallWords", p);
		seq_loader.push (seq);

		if(waitDlg){
			waitDlg.hide();
		}

		seq_loader.startSequence ();

		AppEvent.pauseBGM();
	}
}
