/*
 * A button handler that disables the pressed button and swaps the current fragment for the top
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;
using raldano;

public class ReturnToTop : MonoBehaviour {

	public UIFragmentContent contentRoot;

	// Use this for initialization
	void Start () {
	
	}
	
	public void excute(Button btn){
		btn.interactable = false;
		contentRoot.fragment.changeTo(TopMenuCtrl.create());
	}
}
