/*
 * Runs a keyword search against the game server and shows the matching words in an infinite scroll
 * list. search normalises and checks the keyword, then shows a wait dialog. When the response
 * arrives it stores the words in searchResult, resizes the content panel to fit them and resets
 * the scroll. The scroll then calls OnUpdateItem to fill each visible row from searchResult.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class SearchCtrl : MonoBehaviour
{
	public InputField searchText;
	public RectTransform contentView;
	public InfiniteScroll infiniteScroll;
	public Text searchCountView;

	/// <summary>
	/// Replaced as a whole on each successful search, and read by setupInfiniteScroll and
	/// OnUpdateItem.
	/// </summary>
	private readonly List<WordData> searchResult = new List<WordData>();

	public static SearchCtrl create(){
		GameObject obj = raldano.Util.loadPrefabToUIRoot("Search", true);
		return obj.GetComponent<SearchCtrl>();
	}

	// Use this for initialization
	void Start () {
	}

	/** コンテンツビューをクリア */
	public void clear(){
		foreach(RectTransform item in contentView.transform){
			if(item){
				GameObject.Destroy(item.gameObject);
			}
		}
	}

	/** 検索を実行 */
	public void search(Button btn=null){
		if(btn){
			btn.interactable = false;
		}

		// Newlines and full-width spaces become ASCII spaces before trimming, so surrounding
		// full-width spaces don't count toward the two-character minimum.
		string keyword = searchText.text.Replace("\n", " ").Replace("　", " ").Trim();
		if(keyword.Length < 2){
			//２桁未満なら警告
			MessagePopup.popup("検索する単語を２桁以上で入力してください", null);

			if(btn){
				btn.interactable = true;
			}
			return;
		}

		WaitDlg wait_dlg = WaitDlg.popup(null, 0);
		GameServerApi.getInstance().searchContents(keyword, delegate(WWW www) {
			GameServerApi.Result result = new GameServerApi.Result(www);
			if(result.is_success){
				WordDB db = new WordDB();
				db.loadFromJson(result.jsonNode["items"].AsArray, 0);

				//検索結果を格納しておく
				this.searchResult.Clear();
				this.searchResult.AddRange(db.items);

				//個数を更新
				this.searchCountView.text = string.Format("検索件数：{0} 件", db.items.Count);

				//リストをうにょーんとさせる
				setupInfiniteScroll();

				//リストを更新する
				infiniteScroll.ResetItems();

				//一番上にスクロールさせる
				this.GetComponentInChildren<ScrollRect>().normalizedPosition = new Vector2(0, 1);
			}
			else{
				MessagePopup.popup(StringsRes.get("ERR_NET"), null);
			}
			// The wait dialog is hidden on failure too.
			if(wait_dlg){
				wait_dlg.hide();
			}
		});

		if(btn){
			btn.interactable = true;
		}
	}

	private void setupInfiniteScroll(){
		var panelRect = contentView.GetComponent<RectTransform>();
		Vector2 panelSize = panelRect.sizeDelta;
		// The panel height is row height times result count: 25 results at an itemScale of 100
		// give a 2500-unit panel, and zero results collapse it to 0.
		panelSize.y = infiniteScroll.itemScale * this.searchResult.Count;

		panelRect.sizeDelta = panelSize;
	}

	public void OnUpdateItem(int itemCount, GameObject obj){
		Debug.Log("OnUpdateItem: " + itemCount);

		// Indices outside the results, and every index when the list is empty, hide the row so it
		// doesn't show stale data.
		if(itemCount < 0 || itemCount >= this.searchResult.Count || this.searchResult.Count < 1){
			obj.SetActive(false);
		}else{
			obj.SetActive(true);
			// Rows are numbered from 1, so index 0 is labelled "1.".
			obj.GetComponent<SearchResultItemCtrl>().updateItem( itemCount+1, this, this.searchResult[itemCount]);
		}
	}

	/** 入力完了イベント */
	public void OnInputEnd(string text){
		//文字列の途中の改行を削除
		this.searchText.text = text.Replace("\n", string.Empty);		//Enterを押すと改行が入るので消す
	}
}
