/*
 * Builds a popup that lists past study entries and reports which level the user picks. create
 * loads the popup prefab, adds one item per entry and then stores the caller's callback. Each item
 * forwards its level to onItemClick, which hides the popup before invoking that callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/**
 * @brief 過去の単語表示アイテムコンポーネント
 */
public class PastStudyItemCtrl : MonoBehaviour{
	public int level;
	public Text textView;
	public System.Action<int> onSelected;

	//ボタンが押された時に呼ばれるレシーバメソッド
	public void onClick(Button btn){
		btn.interactable = false;

		// addItems sets this to the popup's onItemClick, so the level reaches the popup's own
		// callback after the popup is hidden.
		onSelected(level);

		btn.interactable = true;
	}
}

/**
 * @brief 過去の単語表示コンポーネント
 */
public class PastStudyPopup : MonoBehaviour {
	public System.Action<int> onSelected;
	public RectTransform contentView;

	/** インスタンスを作る */
	public static PastStudyPopup create(List<TodayTraining.PastStudyInfo> items, System.Action<int> onSelected){
		GameObject obj = raldano.Util.loadPrefabToUIRoot("PastStudyPopup", true);
		PastStudyPopup instance = obj.GetComponent<PastStudyPopup>();
		instance.addItems(items);
		instance.onSelected = onSelected;

		return instance;
	}

	/** アイテムを追加 */
	public void addItems(List<TodayTraining.PastStudyInfo> items){
		foreach(var info in items){
			//リストに表示するアイテムを生成して、そのラベルを値を設定
			GameObject item_obj = raldano.Util.loadPrefab("PastStudyItem", contentView, true);

			//レシーバを取得して各プロパティを設定
			PastStudyItemCtrl item_ctrl = item_obj.GetComponentInChildren<PastStudyItemCtrl>();
			item_ctrl.level = info.level;
			item_ctrl.textView.text = info.message;
			item_ctrl.onSelected = onItemClick;
		}
	}

	/** アイテムがクリックされた */
	public void onItemClick(int level){
		//自分を閉じる
		GetComponent<PopupWindow>().hide();

		//イベント実行
		onSelected(level);
	}
}
