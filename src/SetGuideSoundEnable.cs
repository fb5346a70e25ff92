/*
 * Keeps a Toggle in step with the guide sound setting. Start and refresh copy the setting into the
 * toggle, and setValue copies the toggle back, logging both values when the debug flag is set.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * @file
 * @breif 設定 - ガイド音声チェックボックスコンポーネント
 */

[RequireComponent(typeof(Toggle))]
public class SetGuideSoundEnable : MonoBehaviour 
{
    Toggle checkBox;

	void Start()
	{
        // checkBox is assigned only here, so refresh and setValue depend on Start having run.
        checkBox = GetComponent<Toggle>();
		refresh();
	}

	public void refresh()
	{
		checkBox.isOn = Settings.instance.isGuideSoundEnabled;
	}

	public void setValue()
	{
        if (Defines.Build.DEBUG_MODE)
        {
            Debug.Log("-- before --");
            Debug.Log("(Settings) isGuideSoundEnabled: " + Settings.instance.isGuideSoundEnabled);
            Debug.Log("(Toggle) isOn: " + checkBox.isOn);
        }

        Settings.instance.isGuideSoundEnabled = checkBox.isOn;

        if(Defines.Build.DEBUG_MODE)
        {
            Debug.Log("-- after --");
            Debug.Log("(Settings) isGuideSoundEnabled: " + Settings.instance.isGuideSoundEnabled);
            Debug.Log("(Toggle) isOn: " + checkBox.isOn);
        }
	}
}
