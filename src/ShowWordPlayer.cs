/*
 * This button handler opens either the level selection dialog or the word player directly with
 * level -1, depending on open_with_select_dlg.
 */
using UnityEngine;
using UnityEngine.UI;
using raldano;

public class ShowWordPlayer : MonoBehaviour
{
	public bool open_with_select_dlg = false;

    public void excute(Button btn)
    {
		if(!!btn)
			btn.interactable = false;

		if (this.open_with_select_dlg)
			WordPlaySelector.create ();
		else
			WordPlayer.showPLayer (-1);

		if(!!btn)
			btn.interactable = true;
    }
}
