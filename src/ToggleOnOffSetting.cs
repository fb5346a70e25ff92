/*
 * Binds a Toggle to an integer PlayerPrefs key named by prefName, stored as 1 for on and 0 for
 * off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleOnOffSetting : MonoBehaviour {

	private Toggle toggleOnOff;
	public string prefName;
	public Text caption;

	public Image hideImageWhenOn;

	// Use this for initialization
	void Start ()
	{
		this.toggleOnOff = this.GetComponent<Toggle> ();
		// A missing key defaults to 1, so the toggle starts on.
		this.toggleOnOff.isOn = PlayerPrefs.GetInt(this.prefName, 1) == 1;
	}
	
	/// <summary>
	/// The caption and the image are updated only here and never at Start.
	/// </summary>
	public void toggle()
	{
		PlayerPrefs.SetInt (this.prefName, this.toggleOnOff.isOn ? 1 : 0);
		
		if(!!this.caption)
			this.caption.text = this.toggleOnOff.isOn ? "ON" : "OFF";

		if(!!this.hideImageWhenOn)
			this.hideImageWhenOn.enabled = !this.toggleOnOff.isOn;

	}
}
