/*
 * Destroys its object at Awake unless UserData reports is_trial.
 */
using UnityEngine;

public class ShowWhenTrial : MonoBehaviour {
	void Awake(){
		if(!UserData.instance.is_trial){
			Destroy(this.gameObject);
		}
	}
}
