/*
 * Slides a UI marker along x between an empty and a full anchored position by a 0–1 amount, and
 * can print the amount as a percent; Update calls refresh every frame, so edits to amount show on
 * the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gauge : MonoBehaviour {

	public RectTransform movingTarget;
	public float amount;
	public float positionWhenEmpty;
	public float positionWhenFull;

	RectTransform targetRect;
	public Text txtProgress;

	public bool apply_round = false;

	// Use this for initialization
	void Start () {
	
	}

	void Update()
	{
		refresh();
	}

	RectTransform getTarget()
	{
		if(!targetRect)
		{
			targetRect = movingTarget.GetComponent<RectTransform>();
		}
		return targetRect;
	}

	public void refresh()
	{
		var target = getTarget();
		var pos = target.anchoredPosition;
		var length = positionWhenFull - positionWhenEmpty;

		// Amounts outside 0..1 pin the marker to an end; with empty 0, full 200 and amount 0.25, x
		// becomes 50.
		if(amount >= 1)
			pos.x = positionWhenFull;
		else if(amount <= 0)
			pos.x = positionWhenEmpty;
		else
			pos.x = positionWhenEmpty + length * amount;
		target.anchoredPosition = pos;

		if(txtProgress)
		{
			float percent = amount*100;
			// Rounds half up, so 45.6 shows as 46.
			if(apply_round)
				percent = (float)System.Math.Floor(percent+0.5f);
			// 毎回確認して、今のAmountに応じて文字列を変化させます
			txtProgress.text = string.Format("{0}%", percent);
		}

	}
}
