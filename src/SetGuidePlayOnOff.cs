/*
 * At start, shows one of two objects according to the guide sound setting. setOff and setOn switch
 * the setting and pause or play the first PlayGuideSpeech found in the scene.
 */
using UnityEngine;

public class SetGuidePlayOnOff : MonoBehaviour {
	public GameObject whenOn;
	public GameObject whenOff;

	// Use this for initialization
	void Start () {
		if (Settings.instance.isGuideSoundEnabled) {
			whenOn.SetActive (true);
			whenOff.SetActive (false);
		} else {
			whenOn.SetActive (false);
			whenOff.SetActive (true);
		}
	}

	public void setOff()
	{
		PlayGuideSpeech guide = GameObject.FindObjectOfType<PlayGuideSpeech>();
		if(guide){
			guide.pause();
		}
		Settings.instance.isGuideSoundEnabled = false;
	}

	public void setOn()
	{
		PlayGuideSpeech guide = GameObject.FindObjectOfType<PlayGuideSpeech>();
		if(guide){
			guide.play();
		}
		Settings.instance.isGuideSoundEnabled = true;
	}
}
