/*
 * This button handler opens the speech player popup and disables the button until the call
 * returns.
 */
using UnityEngine;
using UnityEngine.UI;
using raldano;

public class ShowSpeechPlayer : MonoBehaviour
{
    public void excute(Button btn)
    {
		if(!!btn)
			btn.interactable = false;

		SpeechPlayer.showPLayer ();

		if(!!btn)
			btn.interactable = true;
    }
}
