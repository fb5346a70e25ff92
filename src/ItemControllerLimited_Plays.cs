/*
 * Fills a horizontal infinite list where every sixth slot is a rank-up exam and the rest are level
 * steps. After setup it sizes the content for max slots and scrolls to the last played step, or
 * else to the current level. OnUpdateItem maps each recycled slot to a step or an exam, and
 * PlaysListScrollCtrl fills that slot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(InfiniteScroll))]
public class ItemControllerLimited_Plays : UIBehaviour, IInfiniteScrollSetup
{
	public PlaysListScrollCtrl itemController;
	ScrollRect scrollRect;
	/// <summary>
	/// Slot count is MAX_LV steps plus one exam slot per five steps; MAX_LV 50 gives 60.
	/// </summary>
	private int max
	{
		get{
			int ret = UserData.instance.MAX_LV;
			ret += ret/5;
			return ret;
		}
	}
	public int startLevel = 1;

	protected override void Awake()
	{
		scrollRect = GetComponentInParent<ScrollRect>();
	}
	public void OnPostSetupItems()
	{
		var scroll = GetComponent<InfiniteScroll>();
		scroll.onUpdateItem.AddListener(OnUpdateItem);

		if(!scrollRect)
		{
			scrollRect = GetComponentInParent<ScrollRect>();
		}
		scrollRect.movementType = ScrollRect.MovementType.Elastic;

		RectTransform rectTrans = GetComponent<RectTransform>();
		Vector2 temp = rectTrans.sizeDelta;
		// One itemScale per slot, so normalized scroll positions map evenly onto slot indices.
		temp.x = scroll.itemScale * max;
		rectTrans.sizeDelta = temp;
		ScrollToLastStudy(); // 最後にやったところへもってく
	}

	/// <summary>
	/// 最初に開かれた時に、最後にプレイされた段まで移動する
	/// </summary>
	public void ScrollToLastStudy()
	{
		int lastStep = Settings.instance.lastPlayStep;
		if(lastStep >= 1)
		{
			// Converts a step to a slot index the same way as max: step 12 becomes slot 14.
			int lastStepForScr = lastStep + lastStep/5;

			SetCenterItem(lastStepForScr);
		}
		else ScrollToCurrentLv();
	}
	/// <summary>
	/// 新しい問題を開始した時に、現在のレベルまで移動する
	/// </summary>
	public void ScrollToCurrentLv()
	{
		int currentStepForScr = UserData.instance.level + UserData.instance.level/5;
		SetCenterItem(currentStepForScr);
	}

	public void ScrollToLastItem()
	{
		scrollRect.normalizedPosition = new Vector2(1, 1);
	}

	public void ScrollToRight()
	{
		Vector2 curr = scrollRect.normalizedPosition;
		// Moves by 55 slots' worth of normalized distance and stops at the right end.
		float pos = curr.x + (1f/max)*55;
		if(pos > 1)
			pos = 1;
		scrollRect.normalizedPosition = new Vector2(pos, 1);
	}

	public void ScrollToLeft()
	{
		Vector2 curr = scrollRect.normalizedPosition;
		float pos = curr.x - (1f/max)*55;
		if(pos < 0)
			pos = 0;
		scrollRect.normalizedPosition = new Vector2(pos, 1);
	}


	void Update()
	{
		// Arrow keys scroll only in standalone macOS and Windows players.
		if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			if(Input.GetKeyDown(KeyCode.LeftArrow))
				ScrollToLeft();
			else if(Input.GetKeyDown(KeyCode.RightArrow))
				ScrollToRight();

		}
	}

	public void OnUpdateItem(int itemCount, GameObject obj) {
	    // update lv
		int page = itemCount / 6;
		// Subtracts the exam slots already passed: slot 6 is on page 1, so with startLevel 1 it
		// shows step 6.
		int step = startLevel + (itemCount - page);

		// Slots 5, 11, 17 and so on are exams; slot 11 gets page 1.
		if(itemCount > 0 && (itemCount + 1) % 6 == 0)
		{
			// 昇級試験ボタンの実装
			obj.SetActive(true);
			itemController.updateItemForExam(itemCount, page, obj);
		}
		else if(step <= 0)
		{
			obj.SetActive(false);
		}
		else
		{
			obj.SetActive(true);
			itemController.updateItem(itemCount, step, obj);
		}
	}

	public void refresh()
	{
		// Refreshes every PlaysItemCtrl in the scene, not only the ones under this list.
		var objs = FindObjectsOfType<PlaysItemCtrl>();
		foreach (var o in objs) {
			o.refresh();
		}
	}

	/// <summary>
	/// 指定したindexを中心に表示する
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetCenterItem(int index)
	{
		// Index 14 with max 60 gives (14-1)/60, about 0.217, which is then kept within 0..1.
		float normVal = ((float)index)/max - 1f/max;
		if(normVal > 1)
			normVal = 1;
		else if(normVal < 0)
			normVal = 0;
		scrollRect.normalizedPosition = new Vector2(normVal, 1);
	}
}

[RequireComponent(typeof(ScrollRect))]
public class PlaysListScrollCtrl : MonoBehaviour
{
	public RectTransform contentView;
	public bool enableRepeatMode = false;

	public void updateItemForExam(int itemIdx, int pageNum, GameObject o)
	{
		var c = o.GetComponentInChildren<PlaysItemCtrl>();
		c.controller = this;
		c.playsLvCtrl.gameObject.SetActive(false);
		c.rankUpTestCtrl.gameObject.SetActive(true);
		c.rankUpTestCtrl.page = pageNum;
		c.rankUpTestCtrl.itemIdx = itemIdx;
		c.rankUpTestCtrl.refresh();
	}
	public void updateItem(int itemIdx, int level, GameObject o)
	{
		var c = o.GetComponentInChildren<PlaysItemCtrl>();
		c.controller = this;
		c.playsLvCtrl.gameObject.SetActive(true);
		c.rankUpTestCtrl.gameObject.SetActive(false);
		c.playsLvCtrl.itemIdx = itemIdx;
		var r = c.playsLvCtrl;
		r.repeatMode = enableRepeatMode;
		r.refresh(level);
	}
}
