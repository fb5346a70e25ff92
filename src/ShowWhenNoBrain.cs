/*
 * Removes its own GameObject when the brain value is above zero, in trial builds, or when the
 * first brain doc is disabled; otherwise the object stays.
 */
using UnityEngine;

public class ShowWhenNoBrain : MonoBehaviour
{
	// Use this for initialization
	void Awake () 
	{
		this.refresh();
	}

	public void refresh()
	{
		if (UserData.instance.brain > 0)
			GameObject.Destroy(gameObject);
		else if (Defines.Build.APP_INFO.isTrial())
			GameObject.Destroy(gameObject);
		else if (!Defines.Build.APP_INFO.isFirstBrainDocEnabled())
			GameObject.Destroy(gameObject);
	}
}
