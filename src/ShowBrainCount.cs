/*
 * Writes the user's brain value into its Text once at Start, through the inspector-set format, so
 * later changes are not shown.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Text))]
public class ShowBrainCount : MonoBehaviour {
	public string format;
	Text txtValue;

	void Awake(){
		txtValue = GetComponent<Text> ();
	}


	// Use this for initialization
	void Start () {
		txtValue.text = string.Format (format, UserData.instance.brain);
	}
}
