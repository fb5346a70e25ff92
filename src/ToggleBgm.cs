/*
 * This toggle handler plays or pauses every BGMPlayer found at Start, following the music setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleBgm : MonoBehaviour {

	private BGMPlayer[] bgms;
	
	// Use this for initialization
	void Start ()
	{
		this.bgms = GameObject.FindObjectsOfType<BGMPlayer> ();
	}
	
	public void onChanged()
	{
		// Calls that arrive before Start has run are ignored.
		if (this.bgms == null)
			return;

		foreach(BGMPlayer bgm in this.bgms)
		{
			if(Settings.instance.isMusicEnabled)
				bgm.play ();
			else
				bgm.pause ();
		}
	}
}
