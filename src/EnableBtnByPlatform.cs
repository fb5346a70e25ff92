/*
 * Makes the button interactable only when the running platform is in the configured list;
 * otherwise, including an empty list, it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class EnableBtnByPlatform : MonoBehaviour {

	public RuntimePlatform[] platforms; 

	void Awake(){
		var button = GetComponent<Button> ();

		foreach (var p in platforms) {
			if(p == Application.platform){
				button.interactable = true;
				// Removes only this component after a match; the button itself stays.
				Destroy (this);
				return;
			}
		}
		button.interactable = false;

	}
}
