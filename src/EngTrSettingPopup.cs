/*
 * Fades the screen, opens the English-training settings popup, and writes settings when save is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

public class EngTrSettingPopup : MonoBehaviour {

	private const string PREFAB_NAME = "PopupEngTrSetting";
	
	public static EngTrSettingPopup popup()
	{ 
		raldano.Util.fadeout (100);
		GameObject go = raldano.Util.loadPrefabToUIRoot(PREFAB_NAME);
		return go.GetComponent<EngTrSettingPopup>();

	}	
	
	void Start () {
		
	}
	
	/// <summary>
	/// Saves the whole Settings instance, not only the values shown in this popup.
	/// </summary>
	public void save(){
		Settings.instance.save();
	}
}
