/*
 * Enables the next-page button of a plays list only when the first level of the next page is
 * within the maximum level allowed by the user's rank; a debug flag keeps it always enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class BtnMoveNextPage : MonoBehaviour {

	public PlaysListCtrl paysList;
	Button btn;

	Button getButton(){ 
		if(!btn){
			btn = GetComponent<Button> ();
		}
		return btn;
	}

	public void onClick(){
		paysList.moveNextPage (); 

		if(Defines.Debug.UNLIMITED_MOVE_PAGE){
			getButton().interactable = true;
		}

	}

	public void refresh(){
		if(Defines.Debug.UNLIMITED_MOVE_PAGE){ 
			getButton().interactable = true;
			return;
		}

		// Example: if the next page begins at level 21 and the rank allows up to level 20, the
		// button is disabled.
		int beginLv = UserData.instance.getBeginLvInPage (paysList.getCurrentPage()+1);
		getButton().interactable = (beginLv <= UserData.instance.getMaxLvByRank());
	}
}
