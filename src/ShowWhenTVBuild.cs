/*
 * Destroys its object at Awake unless IS_SMART_ENG_APP is set.
 */
using UnityEngine;

public class ShowWhenTVBuild : MonoBehaviour {
	void Awake(){
		if(!Defines.Build.IS_SMART_ENG_APP){
			Destroy(this.gameObject);
		}
	}
}
