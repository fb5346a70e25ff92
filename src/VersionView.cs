/*
 * Writes the app version into the required Text on Start, passing the version and a course label
 * to format.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バージョンを表示するコンポーネント
/// </summary>
[RequireComponent(typeof(Text))]
public class VersionView : MonoBehaviour 
{
	Text txtVersion;
	public string format;

	// Use this for initialization
	void Start () {
	

		txtVersion = GetComponent<Text>();

		if ( Defines.Build.APP_INFO.isTrial() )
		{
			// Trial builds use a fixed label in place of the course, with two leading line breaks.
			txtVersion.text = "\n\n"+ string.Format( format, Defines.APP_VERSION, "体験版" );
			return;
		}

		txtVersion.text = string.Format( format, Defines.APP_VERSION, Defines.Build.APP_INFO.getCourse() );
	}
}
