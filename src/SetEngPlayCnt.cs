/*
 * Radio-style buttons for the loop count. The button matching the saved setting starts disabled,
 * and selecting one saves its value, disables it and re-enables its siblings under the same
 * parent.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SetEngPlayCnt : MonoBehaviour
{
	Button btn;
	public Button getButton()
	{
		return btn;
	}

	public int loopCount = 1;
	
	void Start()
	{
		bool isChecked = loopCount == Settings.instance.eng_test_settings.loop_count;
		btn = GetComponent<Button>();
		btn.interactable = !isChecked;
	}

	public void selectThis()
	{
		Settings.instance.eng_test_settings.loop_count = loopCount;
		getButton().interactable = false;
		
		var tbtns = transform.parent.GetComponentsInChildren<SetEngPlayCnt>();
		foreach (var b in tbtns) {
			if(b != this)
			{
				b.getButton().interactable = true;
			}
		}
	}
}
