/*
 * Fills its Text once on Awake with the invite URL, formatted through StringsRes using
 * messageFormat.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Text))]
public class ShowInviteURL : MonoBehaviour {

	public string messageFormat;

	void Awake(){
		var txtValue = GetComponent<Text> ();
		txtValue.text = StringsRes.format (messageFormat, UserData.instance.invite_url);
	}
}
