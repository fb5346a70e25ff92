/*
 * Menu screen for speech lessons that adds the bottom and system menus on start, with the system
 * back action returning to the top menu. Each start button sets eng_opt_pron before switching the
 * fragment: true for the lesson menu and false for the rank-up test menu. Both buttons tell the
 * next screen to come back here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/**
 * @brief スピーチレッスンメニューコンポーネント
 */
public class SpeechTrCtrl : UIFragmentContent {
	public static SpeechTrCtrl create(){
		GameObject obj = raldano.Util.loadPrefabToUIRoot("SpeechTraining", Vector2.zero, true);
		return obj.GetComponent<SpeechTrCtrl>();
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

	/** スピーチレッスンを開始する */
	public void startSpeechTraining(Button btn){
		if(btn){
			btn.interactable = false;
		}

		//スピーチ発音ポイント
		Settings.instance.eng_opt_pron = true;

		fragment.changeTo( EngPlaysMenuCtrl.create(EngPlaysMenuCtrl.BackTo.SpeechTrCtrl));

		if(btn){
			btn.interactable = true;
		}
	}

	/** スピーチテストを開始する */
	public void startSpeechTest(Button btn){
		if(btn){
			btn.interactable = false;
		}

		Settings.instance.eng_opt_pron = false;

		//単語ランク
		fragment.changeTo( RankUpTestMenuCtrl.create(RankUpTestMenuCtrl.BackTo.SpeechTrCtrl));

		if(btn){
			btn.interactable = true;
		}
	}
}
