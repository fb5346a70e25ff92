/*
 * Radio-style buttons for the play type. The button whose type equals the saved setting starts
 * disabled, and selecting one saves its type, disables it and re-enables every sibling play-type
 * button under the same parent.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SetEngPlayType : MonoBehaviour
{
	Button btn;
	public Button getButton()
	{
		return btn;
	}

	public EngTest.PlayType playType = EngTest.PlayType.ENG_JP;
	
	void Start()
	{
		bool isChecked = playType == Settings.instance.eng_test_settings.play_type;
		btn = GetComponent<Button>();
		btn.interactable = !isChecked;
	}

	public void selectThis()
	{
		Settings.instance.eng_test_settings.play_type = playType;
		getButton().interactable = false;

		var tbtns = transform.parent.GetComponentsInChildren<SetEngPlayType>();
		foreach (var b in tbtns) {
			if(b != this)
			{
				b.getButton().interactable = true;
			}
		}
	}
}
