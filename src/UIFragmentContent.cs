/*
 * Base for content that a UIFragment swaps in; it records its host when started.
 */
using UnityEngine;
using raldano;

public class UIFragmentContent : MonoBehaviour {
	public UIFragment fragment;
	
	protected UIFragment getFragment()
	{
		return this.fragment;
	}
	
	public virtual void onFragmentStart(UIFragment parent) {
		this.fragment = parent;
	}

	public virtual void onFragmentDestroy() {
	}
}
