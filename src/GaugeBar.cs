/*
 * Sets an Image's width between the empty and full values by a 0–1 amount, but only when refresh
 * is called; it does not update itself each frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GaugeBar : MonoBehaviour {

	public float widthWhenFull = 1.0f;
	public float widthWhenEmpty;
	public float amount;

	Image img;
	Image getImage()
	{
		if(!img)
		{
			img = GetComponent<Image>();
		}
		return img;
	}

	// Use this for initialization
	void Start () {
	
	}

	public void refresh()
	{
		// Writes the clamped value back, so the field itself ends up in 0..1.
		if(amount > 1)
			amount = 1;
		else if(amount < 0)
			amount = 0;

		RectTransform rectTrans = getImage().GetComponent<RectTransform>();
		var current_width = widthWhenEmpty + (widthWhenFull - widthWhenEmpty) * amount;
		rectTrans.sizeDelta = new Vector2(current_width, rectTrans.sizeDelta.y);
	}
}
