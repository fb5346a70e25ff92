/*
 * Holds a pronunciation id beside its Toggle and returns that Toggle, fetching it lazily so
 * callers get it even before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using raldano;

[RequireComponent(typeof(Toggle))]
public class PronunCheckItemCtrl : MonoBehaviour {

	public int pronun_id;
	Toggle checkBox;

	public Toggle getCheckBox(){
		if (checkBox == null || !checkBox) {
			checkBox = GetComponent<Toggle> ();
		}
		return checkBox;
	}

	// Use this for initialization
	void Start () {
		checkBox = GetComponent<Toggle> ();
	}
}
