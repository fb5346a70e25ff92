using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TweenPos))]
public class BottomMenuCtrl : MonoBehaviour {
	const string PREFAB_NAME = "BottomMenu";
	/// <summary>
	/// Single shared instance: create fills it on demand and release clears it, so calls through
	/// create share one menu.
	/// </summary>
	static BottomMenuCtrl __instance;
	public static BottomMenuCtrl instance { get { return __instance; } }
	
	public UIFragment targetFragment;
	
	/// <summary>
	/// Loads the prefab only when no instance exists. Unity's bool test also treats a destroyed
	/// object as missing. A null targetFragment keeps the previous target, and a hidden menu is
	/// shown again.
	/// </summary>
	public static BottomMenuCtrl create(UIFragment targetFragment) {
		if(!__instance) {
			var obj = raldano.Util.loadPrefabToUIRoot(PREFAB_NAME, new Vector2(0,-539), true);
			obj.name = PREFAB_NAME;
			__instance = obj.GetComponent<BottomMenuCtrl>();
		}
		
		if(targetFragment) {
			__instance.targetFragment = targetFragment;
		}
		
		if(!__instance.gameObject.activeSelf) {
			__instance.show();
		}
		return __instance;
	}
	public static void release() {
		if(__instance) {
			Destroy(__instance.gameObject);
			// Clearing the field lets the next create load a fresh prefab instead of returning the
			// destroyed one.
			__instance = null;
		}
	}
	
	void Start () {
	}
	
	public void show() {
		gameObject.SetActive(true);
	}
	public void hide() {
		if(gameObject.activeSelf) {
			gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The button is disabled while the check and fragment switch run, then re-enabled; every open
	/// method follows this pattern.
	/// </summary>
	public void openSpeedTraining(Button btn) {
		btn.interactable = false;
		if(TopMenuCtrl.checkBrainDoc()) {
			targetFragment.changeTo(SpeedTrCtrl.create());
		}
		btn.interactable = true;
	}
	public void openSpeechTraining(Button btn) {
		btn.interactable = false;
		if(TopMenuCtrl.checkBrainDoc()) {
			// When this debug flag is set, the stored unlock is dropped before the trial check
			// below.
			if(Defines.Debug.RESET_TRIAL_UNLOCK_CODE) {
				Settings.instance.trial_data.unlock_pronun = false;
			}
			if(Defines.Build.APP_INFO.isTrial() && !Settings.instance.trial_data.unlock_pronun) {
				openUnlockCodeDlg();
			} else {
				targetFragment.changeTo(SpeechTrCtrl.create());
			}
		}
		btn.interactable = true;
	}
	void openUnlockCodeDlg() {
		queryPronunUnlock(()=>{ targetFragment.changeTo(SpeechTrCtrl.create()); });
	}
	
	/// <summary>
	/// Fades, asks for a code, shows a wait dialog, fetches the server's key list, then compares
	/// case-insensitively. A match is saved to settings and runs onUnlocked; for example, "abc1"
	/// matches key "ABC1".
	/// </summary>
	public static void queryPronunUnlock(System.Action onUnlocked) {
		raldano.Util.fadeout(100);
		InputCodeDlg.create((code)=>{
			var wait_dlg = WaitDlg.popup(null, 0f);
			GameServerApi.getInstance().getTrialUnlockCodes((www)=>{
				// The wait dialog is hidden before the result is read, so it closes on success,
				// wrong code and network error alike.
				wait_dlg.hide();
				
				var result = new GameServerApi.Result(www);
				if(result.is_success) {
					var keys = result.jsonNode["keys"].AsArray;
					foreach(SimpleJSON.JSONNode key in keys) {
						if(code.ToUpper().Equals(key.Value.ToUpper())) {
							Settings.instance.trial_data.unlock_pronun = true;
							Settings.instance.save();
							
							if(onUnlocked!=null) {
								onUnlocked();
							}
							// Returning here skips the wrong-code popup after the loop.
							return;
						}
					}
					//認証コードが違うよ
					MessagePopup.popup("コードが間違っています", null);
				} else {
					//net error
					MessagePopup.popup(StringsRes.get("ERR_NET"), null);
				}
				});
			});
	}

	public void openTodayTraining(Button btn) {
		btn.interactable = false;
		if(TopMenuCtrl.checkBrainDoc()) {
			targetFragment.changeTo(TodayTraining.create());
		}
		btn.interactable = true;
	}
	
	
	public void openEnglishTraining(Button btn) {
		btn.interactable = false;
		if(TopMenuCtrl.checkBrainDoc()) {
			targetFragment.changeTo(EnglishTrCtrl.create());
		}
		btn.interactable = true;
	}
}
