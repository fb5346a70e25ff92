/*
 * Popup that lists one button per level group, from group 2 up to the user's rank; a click closes
 * the popup and opens the word player at that group's first level.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordPlaySelector : MonoBehaviour
{
	public RectTransform content;

	public static WordPlaySelector create()
	{
		GameObject popup = raldano.Util.loadPrefabToUIRoot("WordPlaySelection", true);
		return popup.GetComponent<WordPlaySelector>();
	}
	
	// Use this for initialization
	void Start ()
	{
		this.loadAll ();
	}

	private void loadAll()
	{
		// Trial builds show only group 2, starting at level 1; the rank is raised to at least 2,
		// so at least one row always appears.
		int rank = Defines.Build.APP_INFO.isTrial() ? 2 : UserData.instance.rank;
		if (rank < 2) rank = 2;
		for (int i = 2; i <= rank; i++)
		{
			int begin_lv = Defines.Build.APP_INFO.isTrial() ? 1 : UserData.instance.getTestGroupBeginLv(i);
			// Each row spans five levels, so a group beginning at 6 reads 6 ~ 10.
			int end_lv = begin_lv + 4;

			GameObject prefab = raldano.Util.loadPrefab("Item_PlaysLevel", content, true);
			Button child_btn = prefab.GetComponent<Button>();
			Text label = prefab.GetComponentInChildren<Text>();
			// The GameObject name stores begin_lv so that selectThis can parse it back.
			prefab.name = begin_lv.ToString ();
			label.text = string.Format ("ステップ {0} ~ {1}", begin_lv, end_lv);
			child_btn.onClick.AddListener(()=>{ this.selectThis(child_btn); });
		}
	}

	public void selectThis(Button btn)
	{
		btn.interactable = false;

		int lv = int.Parse (btn.name);

		this.GetComponent<PopupWindow>().hide ();
		WordPlayer.showPLayer (lv);
	}
}
