/*
 * Sets the button's interactable state once at wake from the build type, then removes this
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class EnableWhenTVBuild : MonoBehaviour {

	public bool disable_when_tv_build;

	void Awake(){
		var button = GetComponent<Button> ();

		// Works as an exclusive-or: with the flag set the button is enabled only in non-SMART_ENG
		// builds, and with it cleared only in SMART_ENG builds.
		button.interactable = (disable_when_tv_build && !Defines.Build.IS_SMART_ENG_APP) || 
							  (!disable_when_tv_build && Defines.Build.IS_SMART_ENG_APP);
		Destroy (this);

	}
}
