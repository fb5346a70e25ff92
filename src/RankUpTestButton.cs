using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rank-up exam cell after steps 5*page+1..5*page+5, the levels of rank page+2: its exam leads to
/// rank page+3. Passed once the user holds that rank, open at the rank below it, locked otherwise.
/// </summary>
[RequireComponent(typeof(Button))]
public class RankUpTestButton : MonoBehaviour
{
	public int page;
	public int itemIdx;
	public Text label;
	public Image clearMarker;

	int targetRank { get { return page + 3; } }

	void Awake()
	{
		GetComponent<Button>().onClick.AddListener(showStartUI);
	}

	public void refresh()
	{
		// The paged list never sets page; its current page is the one shown.
		var list = GetComponentInParent<PlaysListCtrl>();
		if (list) page = list.getCurrentPage();

		int rank = UserData.instance.rank;
		bool open = rank == targetRank - 1;
		label.text = UserData.instance.getUserRankName(targetRank);
		label.color = open ? Color.white : Color.gray;
		clearMarker.enabled = rank >= targetRank;
		GetComponent<Button>().interactable = open;
	}

	void showStartUI()
	{
		RankUpStartUICtrl.create(App.instance.getUIRoot().transform).targetRank = targetRank;
	}
}
