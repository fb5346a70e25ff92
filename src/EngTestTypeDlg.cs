/*
 * Popup that lets the user pick the selection test or the speaking test, and runs the callback
 * supplied for that choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class EngTestTypeDlg : MonoBehaviour  {


	public System.Action onChoice_Selection;
	public System.Action onChoice_Speak;

	public static EngTestTypeDlg popup(System.Action onChoice_Selection, System.Action onChoice_Speak ){
		raldano.Util.fadeout (100);
		GameObject go = raldano.Util.loadPrefabToUIRoot("EngTestTypeDlg");
		EngTestTypeDlg menu = go.GetComponent<EngTestTypeDlg>();
		menu.onChoice_Selection = onChoice_Selection;
		menu.onChoice_Speak = onChoice_Speak;

		return menu;
	}

	/// <summary>
	/// The tapped button stays disabled, so the choice cannot be invoked twice from it.
	/// </summary>
	public void onBtnClick_Selection(Button btn){
		btn.interactable = false;
		onChoice_Selection.Invoke ();
	}
	public void onBtnClick_Speak(Button btn){
		btn.interactable = false;

		// When pronunciation is locked, the speak callback runs only from the unlock query's
		// callback.
		if (Settings.instance.trial_data.unlock_pronun) { 
			onChoice_Speak.Invoke ();
		}else{
			BottomMenuCtrl.queryPronunUnlock(()=> {
				onChoice_Speak.Invoke ();
			});
		}
	}
}
