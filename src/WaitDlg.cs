using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Modal "please wait" dialog over a dimmed screen; the prefab's child "Message" holds the text.
/// </summary>
public class WaitDlg : MonoBehaviour
{
	bool closed;

	/// <summary>
	/// A null message keeps the prefab's text; a time above 0 closes the dialog after that many
	/// seconds.
	/// </summary>
	public static WaitDlg popup(string message = null, float time = 0f)
	{
		raldano.Util.fadeout(100);
		var dlg = raldano.Util.loadPrefabToUIRoot("WaitDlg", Vector2.zero, true).GetComponent<WaitDlg>();
		if (message != null)
			dlg.transform.Find("Message").GetComponent<Text>().text = message;
		if (time > 0)
			dlg.StartCoroutine(dlg.closeAfter(time));
		return dlg;
	}

	IEnumerator closeAfter(float time)
	{
		yield return new WaitForSeconds(time);
		hide();
	}

	public void hide()
	{
		if (closed || !this)
			return;
		closed = true;
		raldano.Util.fadein();
		Destroy(gameObject);
	}
}
