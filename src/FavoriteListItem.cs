/*
 * One row of the favorites list. Its index is set by the dialog, and tapping it disables the
 * button and starts training from that index.
 */
using UnityEngine;
using UnityEngine.UI;

public class FavoriteListItem : MonoBehaviour {

	public FavoriteListDlg listCtrl;

	public Text text1;
	public Text text2;
	public int index;


	public void excute (Button btn) {
		if (btn) {
			btn.interactable = false;
		}
		listCtrl.startTrainingForFavoriteList (index);
	}
}
