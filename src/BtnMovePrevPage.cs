/*
 * Enables the previous-page button of a plays list only when the list is past its first page; a
 * debug flag keeps it always enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class BtnMovePrevPage : MonoBehaviour {

	public PlaysListCtrl paysList;
	Button btn;

	Button getButton(){ 
		if(!btn){
			btn = GetComponent<Button> ();
		}
		return btn;
	}

	public void onClick(){
		paysList.movePrevPage ();
		if(Defines.Debug.UNLIMITED_MOVE_PAGE){
			getButton().interactable = true;
		}


	}


	public void refresh(){
		if(Defines.Debug.UNLIMITED_MOVE_PAGE){ 
			getButton().interactable = true;
		}else{
			// Page indexes start at 0, so the button is disabled on the first page.
			getButton().interactable = (paysList.getCurrentPage() > 0);
		}
	}
}
