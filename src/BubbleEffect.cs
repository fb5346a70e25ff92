/*
 * Moves an object back and forth inside a box around its starting local position, one step per
 * physics tick; Start picks a random initial direction on each axis and fixes the bounds, and
 * FixedUpdate reverses an axis once it passes a bound.
 */
using UnityEngine;

public class BubbleEffect : MonoBehaviour {

	public float len_x = 80;
	public float len_y = 64;

	public float move_x = 1f;
	public float move_y = 1f;
	
	private bool flag_x = false;
	private bool flag_y = false;
	
	private float min_x = -80;
	private float max_x = 80;
	private float min_y = -64;
	private float max_y = 64;

	void Start () {
		
		// Even draws out of 0..99 start the axis moving in the positive direction.
		flag_x = (Random.Range (0, 100)%2 == 0)?true:false;
		flag_y = (Random.Range (0, 100)%2 == 0)?true:false;

		min_x = transform.localPosition.x - len_x;
		max_x = transform.localPosition.x + len_x;
		min_y = transform.localPosition.y - len_y;
		max_y = transform.localPosition.y + len_y;

	}
	
	void FixedUpdate() {

		Vector3 pos = transform.localPosition;
		
		if (flag_x && pos.x > max_x) {
			flag_x = false;
		} else if (false == flag_x && pos.x < min_x) {
			flag_x = true;
		}

		if (flag_y && pos.y >= max_y) {
			flag_y = false;
		} else if (false == flag_y && pos.y <= min_y) {
			flag_y = true;
		}

		pos.x += flag_x? move_x : -move_x;
		pos.y += flag_y? move_y : -move_y;

		transform.localPosition = pos;


	}
}
