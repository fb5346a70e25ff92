/*
 * Loads the today's-lesson settings screen; its close handler disables the tapped button, if one
 * is given, and saves Settings.instance.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * @brief 「今日のレッスン」設定画面コンポーネント
 */
public class TodayTrSettings : MonoBehaviour {
	private const string PREFAB_NAME = "TodaySettings";

	public static TodayTrSettings create(){
		GameObject obj = raldano.Util.loadPrefabToUIRoot(PREFAB_NAME, true);
		return obj.GetComponent<TodayTrSettings>();
	}

	// Use this for initialization
	void Start () {
		
	}

	/** 閉じるボタンタップ時。 */
	public void onClose(Button btn)
	{
		if(btn){
			btn.interactable = false;
		}

		Settings.instance.save();
	}
}
