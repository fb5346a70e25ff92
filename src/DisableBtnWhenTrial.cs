/*
 * For trial users, disables the button on this object when it wakes and dims its child label to
 * half opacity.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DisableBtnWhenTrial : MonoBehaviour {

	void Awake(){
		if(UserData.instance.is_trial){
			var button = GetComponent<Button> ();
			button.interactable = false;
			Text text = button.GetComponentInChildren<Text> (); 
			if (text) {
				// Keeps the label's RGB and only sets alpha to 0.5.
				text.color = new Color(text.color.r, text.color.g, text.color.b, 0.5f);
			}
		}
	}
}
