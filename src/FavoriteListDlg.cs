/*
 * Dialog listing favorite phrases. create stores the FavoriteData. Start sends the favorites'
 * plays numbers to the server, loads the returned items into plays_data, then runs a DLC check for
 * grades 1 to the user's grade. On success it builds one row per item, one per frame; on the other
 * path it only hides the loading wheel. Tapping a row starts pronunciation word-install training
 * over the whole list from that row's index and closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using raldano;

[RequireComponent(typeof(PopupWindow))]
public class FavoriteListDlg : MonoBehaviour {

	private const string PREFAB_ITEM = "FavoriteListItem";

	public RectTransform contentRect;

	public GameObject loadingWheel;

	/// <summary>
	/// The order of its items defines the row indexes later passed as START_FROM.
	/// </summary>
	public WordDB plays_data = new WordDB();
	public FavoriteData fav_data;

	public static FavoriteListDlg create(FavoriteData data)
	{
		Util.fadeout (100);
		GameObject go =	Util.loadPrefabToUIRoot("FavoriteListDlg");

		FavoriteListDlg dlg = go.GetComponent<FavoriteListDlg>();
		dlg.fav_data = data;

		return dlg;

	}

	void Start () {
		downloadFavoriteList ();
	}

	System.Collections.IEnumerator loadList() { 
		// Waits one frame before the first row, and the yield inside the loop adds one row per
		// frame.
		yield return null;
		int index = 0;
		foreach(var item in plays_data.items) {   

			{
				GameObject child_obj = Util.loadPrefab (PREFAB_ITEM, contentRect);
				FavoriteListItem child = child_obj.GetComponentInChildren<FavoriteListItem> ();
				child.listCtrl = this;
				child.text1.text = item.word_en;
				child.text2.text = item.word_jp;
				// Post-increment numbers the rows 0, 1, 2 in item order.
				child.index = index++;
			}
			yield return null;
		}
	}

	/// <summary>リストのデータをサーバーから取得する</summary>
	void downloadFavoriteList(){ 
		var items = fav_data.items.Values;
		int[] pnums = new int[items.Count];
		int idx = 0;
		foreach(var fav in items){
			pnums[idx++] = fav.plays_num;
		}

		// Lists every grade from 1 up to the user's grade. For example, grade 3 gives {1, 2, 3},
		// and grade 0 gives an empty array.
		int[] dlc_nums = new int[UserData.instance.grade];
		for(int i = 1; i <= UserData.instance.grade; i++){
			dlc_nums [i-1] = i; 
		}

		GameServerApi.getInstance ().getContents (pnums, www => {
			GameServerApi.Result res = new GameServerApi.Result(www);

			// On failure nothing happens, and the loading wheel stays visible.
			if(res.is_success)
			{
				plays_data.loadFromJson(res.jsonNode["items"].AsArray, 0);

				// Both callbacks hide the wheel, but only the first builds the rows.
				DownloadManager.instance.showCheckDlcPopup2(dlc_nums, false,
				                                            ()=>{ 
					loadingWheel.SetActive(false);
					StartCoroutine (loadList ());
				} , 
				                                            ()=>{ 
					loadingWheel.SetActive(false);
				}
				);

			}


		});
	}

	//リスト単焼訓練
	public void startTrainingForFavoriteList(int fromIndex = 0)
	{
		List<WordData> plays_list = plays_data.items;

		SequenceableLoader seq_loader = new SequenceableLoader ();
		seq_loader.clear();
		seq_loader.onFinished = AppEvent.playBGM;
		seq_loader.onCancled = AppEvent.playBGM;
		// Fixed to true, so the cancel message is always the pronunciation one.
		bool pronunciationMode = true;

		{	
			BundleParams pr = new BundleParams ();
			pr.put (BundleParams.Params.PLAY_TYPE, Settings.instance.eng_test_settings.play_type); 
			pr.put (BundleParams.Params.SPEED, Settings.instance.eng_test_settings.play_rate);
			pr.put (BundleParams.Params.LOOP, Settings.instance.eng_test_settings.loop_count);
			pr.put (BundleParams.Params.PRONUNCIATION_MODE ,pronunciationMode);
			pr.put (BundleParams.Params.CANCEL_MSG,
			        pronunciationMode ? 
			        StringsRes.get("TXT_CANCEL_INSTALL_WORDS_PRONUN") : 
			        StringsRes.get("TXT_CANCEL_INSTALL_WORDS") );

			// The full list goes in with START_FROM, so training begins at the tapped row instead
			// of on a trimmed list.
			pr.put (BundleParams.Params.DATA, plays_list); 
			//お気に入り対応
			pr.put (BundleParams.Params.FAVORITE_LIST, fav_data);
			pr.put (BundleParams.Params.START_FROM, fromIndex);
			TrainingSequence tseq = new TrainingSequence ("InstallWords", pr);
			seq_loader.push (tseq);
		}

		seq_loader.startSequence();
		// Paused after starting; both finishing and cancelling resume BGM.
		AppEvent.pauseBGM ();

		// The dialog closes right after training is queued.
		close ();
	}

	public void close(Button btn = null){
		if (btn) {
			btn.interactable = false;
		}

		// Stops the row-building coroutine so rows stop being added while the window hides.
		StopAllCoroutines ();

		PopupWindow pw = GetComponent <PopupWindow>();

		pw.hide ();
	}


}
