/*
 * Adds the system menu prefab under a parent at the anchored origin and routes its setting, help
 * and back buttons to actions supplied by the caller. Start hides the setting and help buttons
 * when their action is null and leaves the back button as the prefab has it. After its action
 * runs, the back button destroys the menu.
 */
using UnityEngine;
using UnityEngine.UI;

/** システムメニュー用コンポーネント */
public class SystemMenuCtrl : MonoBehaviour {
	public System.Action onSetting;
	public System.Action onHelp;
	public System.Action onBack;

	public Button btnSetting;
	public Button btnHelp;
	public Button btnBack;

	/** インスタンスを作成 */
	public static SystemMenuCtrl create(Transform parent, System.Action onSetting, System.Action onHelp, System.Action onBack){
		GameObject obj = raldano.Util.loadPrefab("SystemMenu", parent, true);

		var rcttr = obj.GetComponent<RectTransform>();
		rcttr.anchoredPosition = Vector2.zero;

		SystemMenuCtrl comp = obj.GetComponent<SystemMenuCtrl>();
		comp.onSetting = onSetting;
		comp.onHelp = onHelp;
		comp.onBack = onBack;
		return comp;
	}

	void Start(){
		btnSetting.gameObject.SetActive( onSetting != null );
		btnHelp.gameObject.SetActive( onHelp != null );
	}

	/** 設定ボタンがクリック */
	public void excuteSettingAction( Button btn){
		btn.interactable = false;

		if(onSetting != null){
			onSetting();
		}

		btn.interactable = true;
	}

	/** ヘルプボタンがクリック */
	public void excuteHelpAction( Button btn){
		btn.interactable = false;

		if(onHelp != null){
			onHelp();
		}

		btn.interactable = true;
	}

	/** 戻るボタンがクリック */
	public void excuteBackAction( Button btn){
		btn.interactable = false;

		if(onBack != null){
			onBack();
		}
		// The button is not re-enabled here because the menu object is destroyed right after.
		Destroy(this.gameObject);
	}
}
