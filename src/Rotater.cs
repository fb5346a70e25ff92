/*
 * Rotates by rot_delta each time accumulated frame time exceeds delay, then resets the sum to 0
 * and drops any leftover time.
 */
using UnityEngine;
using UnityEngine.Events;

public class Rotater : MonoBehaviour {

    public float delay = 0.025f;

    public Vector3 rot_delta;

    float t_sum = 0;

	// Update is called once per frame
	void Update () {
        t_sum += Time.deltaTime;
        if(t_sum > delay){
            transform.Rotate(rot_delta);
            t_sum = 0;
        }
	}
}
