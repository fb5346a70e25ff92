/*
 * Radio-style buttons for playback rate: selecting one saves its rate, disables it and re-enables
 * the sibling rate buttons.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SetEngPlayRate : MonoBehaviour
{
	Button btn;
	public Button getButton()
	{
		return btn;
	}

	public float playRate = 1.0f;
	
	void Start()
	{
		float curr_rate = Settings.instance.eng_test_settings.play_rate;
		// Float rates match within ±0.05, so a 1.0 button counts a saved 0.98 as current.
		bool isChecked = playRate >= curr_rate-0.05f && playRate <= curr_rate+0.05f;
		btn = GetComponent<Button>();
		btn.interactable = !isChecked;
	}

	public void selectThis()
	{
		Settings.instance.eng_test_settings.play_rate = playRate;
		getButton().interactable = false;
		
		var tbtns = transform.parent.GetComponentsInChildren<SetEngPlayRate>();
		foreach (var b in tbtns) {
			if(b != this)
			{
				b.getButton().interactable = true;
			}
		}
	}
}
