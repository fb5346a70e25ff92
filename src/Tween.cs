/*
 * LeanTween wrappers set up in the inspector. TweenPos and TweenPosFrom slide an object between
 * two positions in world or local space, TweenRot rotates it with optional ping-pong, and
 * TweenScale grows it from one scale to another. Each class starts its tween from Start, and the
 * position classes can send the object back with returnTween and take an optional callback for
 * when a move ends.
 */
using UnityEngine;
using System.Collections;

public class TweenPos : MonoBehaviour {
	public Vector2 moveTo;
	public float startDelay;
	public float time;
	public LeanTweenType loopType = LeanTweenType.once;
	public bool global_move;
	
	/// <summary>
	/// Each startTween sets this to where the object was, so returnTween goes back to the point the
	/// latest tween began from; before any startTween it is the zero vector.
	/// </summary>
	private Vector2 startPos;
	void Start () {
		if (enabled)
		{
			if(startDelay > 0)
			{
				// The delay runs as a coroutine, so deactivating or destroying the GameObject
				// before it ends keeps the tween from starting.
				StartCoroutine(startTweenAfter(startDelay));
			}
			else
			{
				startTween();
			}
		}
	}

	public IEnumerator startTweenAfter(float start_delay){
		yield return new WaitForSeconds (start_delay);
		startTween ();
	}
	
	public void startTween() {
		startTween (null);
	}
	
	public void startTween(System.Action onTweeenComplete) {
		LTDescr desc;
		
		if (global_move) {
			startPos = transform.position;
			// moveTo is a Vector2, so the target's z is 0.
			desc = LeanTween.move(gameObject, moveTo, time);
		} else {
			startPos = transform.localPosition;
			desc = LeanTween.moveLocal(gameObject, moveTo, time);
		}
		
		desc.setOnComplete (() => {
			if (onTweeenComplete != null) 
			{
				onTweeenComplete();
			}
		});
		desc.setLoopType (loopType);
	}
	
	public void returnTween() {
		returnTween (null);
	}
	
	public void returnTween(System.Action onTweeenComplete) {
		if (global_move) {
			LeanTween.move (gameObject, startPos, time).setOnComplete (() => {
				if (onTweeenComplete != null) 
				{
					onTweeenComplete ();
				}
			});
		} else {
			LeanTween.moveLocal (gameObject, startPos, time).setOnComplete (() => {
				if (onTweeenComplete != null) 
				{
					onTweeenComplete ();
				}
			});
		}
	}
}

public class TweenPosFrom : MonoBehaviour {
	public Vector2 moveFrom;
	public float time;
	public bool global_move;
	
	private Vector2 toPos;
	/// <summary>
	/// Awake runs before Start, so the object already sits at moveFrom when Start tweens it back to
	/// the position it had in the scene.
	/// </summary>
	void Awake () {
		if (global_move) {
			toPos = transform.position;
			transform.position = moveFrom;
		} else {
			toPos = transform.localPosition;
			transform.localPosition = moveFrom;
		}
	}

	void Start () {
		startTween (null);
	}

	public void startTween(System.Action onTweeenComplete = null) {
		
		if (global_move) {
			LeanTween.move(gameObject, toPos, time).setOnComplete (() => {
				if (onTweeenComplete != null) 
				{
					onTweeenComplete();
				}
			});
		} else {
			LeanTween.moveLocal(gameObject, toPos, time).setOnComplete (() => {
				if (onTweeenComplete != null) 
				{
					onTweeenComplete();
				}
			});
		}
	}
	
	/// <summary>
	/// Slides the object back out to moveFrom.
	/// </summary>
	public void returnTween(System.Action onTweeenComplete = null) {
		if (global_move) {
			LeanTween.move(gameObject, moveFrom, time).setOnComplete (() => {
				if (onTweeenComplete != null) 
				{
					onTweeenComplete ();
				}
			});
		} else {
			LeanTween.moveLocal(gameObject, moveFrom, time).setOnComplete (() => {
				if (onTweeenComplete != null) 
				{
					onTweeenComplete ();
				}
			});
		}
	}
}

public class TweenRot : MonoBehaviour {
	public Vector3 ratateTo;
	public float time;
	public bool pingpong = true;

	void Start () {
		if (enabled) {
			startTween();
		}
	}
	
	public void startTween() {
		enabled = true;
		LTDescr desc = LeanTween.rotateLocal (gameObject, ratateTo, time);
		if (pingpong == true) {
			desc.setLoopPingPong();
		}
	}

	public void stopTween(Vector3 returnRot) {
		// Cancels every LeanTween on this GameObject, including tweens started by other
		// components, before rotating to returnRot.
		LeanTween.cancel (gameObject);
		LeanTween.rotateLocal (gameObject, returnRot, time);
	}
}

public class TweenScale : MonoBehaviour {
	public Vector3 scaleFrom;
	public Vector3 scaleTo;
	public float time;
	public LeanTweenType loopType = LeanTweenType.once;
	public UnityEngine.Events.UnityEvent onTweenComplete;
	public int loopCnt = 1;
	void Start () {
		if (enabled) {
			startTween();
		}
	}
	
	public void startTween() {
		transform.localScale = scaleFrom;
		// Estimated time makes the scale tween run on real time, so it still plays while the
		// game's time scale is zero.
		LTDescr desc = LeanTween.scale(gameObject, scaleTo, time).setUseEstimatedTime(true).setLoopType (loopType).setOnComplete(
			() => {
				if (onTweenComplete != null){
					onTweenComplete.Invoke();
				}
			}
		);
		// A count above one switches to clamped looping for that many runs, replacing loopType.
		if (loopCnt > 1){
			desc.setLoopClamp().setLoopCount(loopCnt);
		}
	}
}
