/*
 * Shows one page of level selectors plus the rank-up button. The page comes from the user's level
 * and rank, and the selectors get consecutive levels starting at that page's first level.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaysListCtrl : MonoBehaviour
{
	public PlaysLvSelector[] lv_list;
	public BtnMovePrevPage btnPrev;
	public BtnMoveNextPage btnNext;

	private int curr_page = 1;
	private RankUpTestButton rankUpBtn;

	public int getCurrentPage()
	{
		return curr_page;
	}

	void Start()
	{
		refresh(UserData.instance.level);
	}

	public void refresh(int level)
	{
		refreshWithPage(UserData.instance.getPage(level, UserData.instance.rank));
	}

	private void refreshWithPage(int page)
	{
		Debug.Log("refreshWithPage: " + page);
		curr_page = page;

		if(btnPrev)
			btnPrev.refresh();
		if(btnNext)
			btnNext.refresh();

		int beginLv = UserData.instance.getBeginLvInPage(page);
		foreach (var c in lv_list) {
			// A page that begins at level 11 with four selectors fills levels 11, 12, 13 and 14.
			c.refresh(beginLv++);
		}

		if(!rankUpBtn)
		{
			rankUpBtn = GetComponentInChildren<RankUpTestButton>();
		}
		rankUpBtn.refresh();
	}

	public bool movePrevPage()
	{
		if(curr_page > 0)
		{
			refreshWithPage(curr_page - 1);
			return true;
		}
		else
			return false;
	}

	public bool moveNextPage()
	{
		int	nextPage	= curr_page + 1;
		// The next page opens only while its first level is within the rank's max level, unless
		// the debug flag lifts the limit.
		if(UserData.instance.getBeginLvInPage(nextPage) <= UserData.instance.getMaxLvByRank() || Defines.Debug.UNLIMITED_MOVE_PAGE)
		{
			refreshWithPage(curr_page + 1);
			return true;
		}
		else
			return false;
	}
}
