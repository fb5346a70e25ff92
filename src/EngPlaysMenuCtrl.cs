/*
 * Phrase menu screen that can be reached from either English training or speech training. create
 * records the origin in back_to and sets the title to match, and the back action returns to that
 * origin. Each creation also turns off the speak test-mode option.
 */
using UnityEngine;
using UnityEngine.UI;
using raldano;

public class EngPlaysMenuCtrl : UIFragmentContent {

	public enum BackTo{
		EnglishTrCtrl,
		SpeechTrCtrl
	}
	
	public static EngPlaysMenuCtrl create(BackTo returnFragment = BackTo.EnglishTrCtrl)
	{
		GameObject go = Util.loadPrefabToUIRoot("EngTr_Plays", Vector2.zero);
		EngPlaysMenuCtrl c = go.GetComponent<EngPlaysMenuCtrl>();
		// Reset on every creation, so the speak test mode never carries over into this menu.
		Settings.instance.eng_opt_testmode_speak = false;
		c.back_to = returnFragment;
		if(returnFragment == BackTo.SpeechTrCtrl){
			c.title.text = "発音訓練場";
		}else {
			c.title.text = "フレーズ";
		}
		
		return c;
	}

	public Text title;

	public BackTo back_to;

	void Start () {
		SystemMenuCtrl.create (transform, ()=>{ EngTrSettingPopup.popup(); }, null, returnToBack);
	}

	void returnToBack(){
		// Any value other than SpeechTrCtrl returns to English training.
		if(back_to == BackTo.SpeechTrCtrl){
			fragment.changeTo (SpeechTrCtrl.create ());
		}else {
			fragment.changeTo (EnglishTrCtrl.create ());
		}
	}
	
	public void moveToRankUp(Button btn)
	{ 
		// The button is disabled to block repeat taps while the fragment changes; the rank-up menu
		// is always told to return to English training.
		if (btn) {
			btn.interactable = false;
		}
		fragment.changeTo(RankUpTestMenuCtrl.create(RankUpTestMenuCtrl.BackTo.EnglishTrCtrl));
	}
}
