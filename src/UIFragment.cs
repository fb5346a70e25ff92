/*
 * Hosts one swappable piece of UI. changeTo either loads a prefab or adopts an existing
 * UIFragmentContent as a child. The previous content then gets onFragmentDestroy and is destroyed,
 * and the new content gets onFragmentStart before it becomes current.
 */
using UnityEngine;
using raldano;

public class UIFragment : MonoBehaviour {
	private UIFragmentContent currentContent;
	public string startWithPrefab;
	void Awake() {
		if (string.IsNullOrEmpty (startWithPrefab) == false) {
			changeTo(startWithPrefab);
		}
	}

	public GameObject changeTo(string prefab) {
		return this.changeTo (prefab, Vector2.zero);
	}

	public GameObject changeTo(string prefab, Vector2 localPosition) {
		var obj = Util.loadPrefab(prefab, transform, localPosition);
		obj.SetActive (true);
		var content = obj.GetComponent<UIFragmentContent> ();
		if (content) {
			this.changeContent(content);
		} else {
			this.releaseCurrentContent();
			this.currentContent = null;
		}
		return obj;
	}

	public void changeTo(UIFragmentContent content) {
		content.gameObject.SetActive (true);
		this.changeTo (content, Vector2.zero);
	}

	public void changeTo(UIFragmentContent content, Vector2 localPostion) {
		content.transform.SetParent (this.transform);
		content.transform.localPosition = localPostion;
		content.transform.localScale = Vector3.one;
		this.changeContent (content);
	}

	void changeContent(UIFragmentContent content) {
		this.releaseCurrentContent ();
		content.onFragmentStart (this);
		this.currentContent = content;
		App.clearUnused ();
	}
	
	void releaseCurrentContent() {
		if (this.currentContent) {
			this.currentContent.onFragmentDestroy ();
			Destroy (this.currentContent.gameObject);
		}
	}
}
