using UnityEngine;

public class HideWhenTrial : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// Destroying in Awake removes the object before its Start runs.
		if(UserData.instance.is_trial){
            Destroy(this.gameObject);
        }
	}
}
