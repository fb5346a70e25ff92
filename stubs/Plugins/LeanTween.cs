// Stand-in for the LeanTween plug-in: linear tweens of values, positions, rotations, scales and UI alpha,
// run each frame by a runner object made on demand (destroying it drops every tween).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, once, clamp, pingPong }

public class LeanTween : MonoBehaviour
{
	static LeanTween runner;
	/// <summary>
	/// Unbounded here, whereas LeanTween keeps a fixed pool of tween slots, sized by its init call,
	/// and logs an error once every slot is in use.
	/// </summary>
	readonly List<LTDescr> tweens = new List<LTDescr>();

	void Update()
	{
		foreach (var t in tweens.ToArray())
		{
			if (!tweens.Contains(t))
				continue;
			if (t.target == null)
				tweens.Remove(t);
			else if (t.step(t.useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime))
			{
				tweens.Remove(t);
				t.complete();
			}
		}
	}

	static LTDescr add(GameObject target, float time, Func<Vector3> getFrom, Vector3 to, Action<Vector3> apply)
	{
		if (runner == null)
			runner = new GameObject("LeanTween").AddComponent<LeanTween>();
		var d = new LTDescr(target, time, getFrom, to, apply);
		runner.tweens.Add(d);
		return d;
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		return add(gameObject, time, () => new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), null);
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return add(gameObject, time, () => t.position, to, v => t.position = v);
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return add(gameObject, time, () => t.localPosition, to, v => t.localPosition = v);
	}

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return add(gameObject, time, () => t.localEulerAngles, to, v => t.localEulerAngles = v);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return add(gameObject, time, () => t.localScale, to, v => t.localScale = v);
	}

	// Fades the Graphic (Image, Text) on the object itself.
	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		Graphic g = rectTrans.GetComponent<Graphic>();
		return add(rectTrans.gameObject, time, () => new Vector3(g ? g.color.a : 1f, 0f, 0f), new Vector3(to, 0f, 0f), v => {
			if (!g) return;
			Color c = g.color;
			c.a = v.x;
			g.color = c;
		});
	}

	public static void cancel(GameObject gameObject)
	{
		if (runner != null)
			runner.tweens.RemoveAll(t => t.target == gameObject);
	}
}

public class LTDescr
{
	internal readonly GameObject target;
	internal bool useEstimatedTime;
	readonly float time;
	readonly Func<Vector3> getFrom;
	readonly Action<Vector3> apply;
	Vector3 from, to;
	float passed;
	bool started, paused;
	LeanTweenType loopType = LeanTweenType.once;
	// With a looping type: passes left, 0 or less = endless.
	int loopCount;
	Action<float> onUpdate;
	Action onComplete;

	internal LTDescr(GameObject target, float time, Func<Vector3> getFrom, Vector3 to, Action<Vector3> apply)
	{
		this.target = target;
		this.time = time;
		this.getFrom = getFrom;
		this.to = to;
		this.apply = apply;
	}

	// Advances by dt; true when the last pass has ended.
	internal bool step(float dt)
	{
		if (paused)
			return false;
		if (!started)
		{
			from = getFrom();
			started = true;
		}
		passed += dt;
		float r = time > 0f ? Math.Min(passed / time, 1f) : 1f;
		var v = new Vector3(from.x + (to.x - from.x) * r, from.y + (to.y - from.y) * r, from.z + (to.z - from.z) * r);
		if (apply != null)
			apply(v);
		if (onUpdate != null)
			onUpdate(v.x);
		if (r < 1f)
			return false;
		if (loopType == LeanTweenType.once || loopCount == 1)
			return true;
		if (loopCount > 1)
			loopCount--;
		passed = 0f;
		if (loopType == LeanTweenType.pingPong)
		{
			var f = from;
			from = to;
			to = f;
		}
		return false;
	}

	internal void complete()
	{
		if (onComplete != null)
			onComplete();
	}

	public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setLoopType(LeanTweenType loopType) { this.loopType = loopType; return this; }
	public LTDescr setLoopClamp() { loopType = LeanTweenType.clamp; return this; }
	public LTDescr setLoopPingPong() { loopType = LeanTweenType.pingPong; return this; }
	public LTDescr setLoopCount(int loopCount) { this.loopCount = loopCount; return this; }
	// Runs on unscaled time, so it goes on while Time.timeScale is zero.
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { this.useEstimatedTime = useEstimatedTime; return this; }
	public LTDescr pause() { paused = true; return this; }
	public LTDescr resume() { paused = false; return this; }
}
