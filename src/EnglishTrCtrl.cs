/*
 * Hub screen for English training. Each navigation handler disables the tapped button, stops this
 * object's guide speech and swaps the fragment to the target screen, and back goes to the top
 * menu. Trial builds get a message instead of the pattern screen. The favorites button fetches the
 * list from the server behind a wait dialog and opens the list dialog only when it has items.
 */
using UnityEngine;
using UnityEngine.UI;
using raldano;


//英語トレーニング画面のスクリプト
public class EnglishTrCtrl : UIFragmentContent { //EnglishTr.unityを管理するスクリプト

	public static EnglishTrCtrl create()
	{
		GameObject go = Util.loadPrefabToUIRoot("EnglishTraining", Vector2.zero);
		return go.GetComponent<EnglishTrCtrl>();
		
	}
	
	void Start () {
		BottomMenuCtrl.create(fragment);

		SystemMenuCtrl.create (transform, null, null, returnToBack);

	}

	/// <summary>
	/// Looks the guide up on every call and does nothing when the component is absent; also runs
	/// from OnDestroy.
	/// </summary>
	void stopGuideSpeech() {
		var guidePlayer = GetComponent<PlayGuideSpeech> (); 
		if (guidePlayer) {
			guidePlayer.stop ();
		}
	}

	void returnToBack(){
		fragment.changeTo (TopMenuCtrl.create ());

	}

	public void openPlaysMenu(Button btn){
		if (btn) {
			btn.interactable = false;
		}
		stopGuideSpeech ();
		// Pronunciation mode is switched off before the phrase menu opens.
		Settings.instance.eng_opt_pron = false;
		fragment.changeTo (EngPlaysMenuCtrl.create (EngPlaysMenuCtrl.BackTo.EnglishTrCtrl));
	}
	public void showPlayerMenu(Button btn){
		if (btn) {
			btn.interactable = false;
		}
		stopGuideSpeech ();

		raldano.Util.fadeout (100);

		// The player menu opens on top of this screen, so the button is re-enabled at once.
		raldano.Util.loadPrefabToUIRoot("PlayerMenu");

		if (btn) {
			btn.interactable = true;
		}
	}

	public void openRankUpTestMenu(Button btn)
	{ 
		if (btn) {
			btn.interactable = false;
		}
		stopGuideSpeech ();
		fragment.changeTo(RankUpTestMenuCtrl.create(RankUpTestMenuCtrl.BackTo.EnglishTrCtrl));
	}

	public void openPatterns(Button btn) 
	{
		if (btn) {
			btn.interactable = false;
		}
		// In a trial build, shows a message and re-enables the button, and no navigation happens.
		if (Defines.Build.APP_INFO.isTrial()) {
			MessagePopup.popup (StringsRes.get("MSG_NOT_USE_TRIAL"));
			if (btn) {
				btn.interactable = true;
			}
			return;
		}
		stopGuideSpeech ();
		fragment.changeTo (EngPatternsCtrl.create ());
	}

	void OnDestroy(){
		stopGuideSpeech ();
	}

	public void playFavoriteList(Button btn) {
		if (btn) {
			btn.interactable = false;
		}
		var waitDlg = WaitDlg.popup ();

		GameServerApi.getInstance().getFavorite (www => {
			// The wait dialog is hidden before the result is checked, so a failed request also
			// closes it; a failure shows nothing else.
			waitDlg.hide();

			GameServerApi.Result res = new GameServerApi.Result(www);
			if(res.is_success){
				var data = new FavoriteData();
				data.loadFromJSON(res.jsonNode);
				if(data.items.Count > 0){
					FavoriteListDlg.create(data);
				}else {
					MessagePopup.popup(StringsRes.get("ERR_EMPTY_FAV_LIST"));
				}
			}

		});
		// Re-enabled when getFavorite returns, regardless of what the callback does with the
		// response.
		if (btn) {
			btn.interactable = true;
		}
	}


}
