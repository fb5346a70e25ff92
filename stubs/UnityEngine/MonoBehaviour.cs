// Stand-in for Unity's MonoBehaviour and coroutines: StartCoroutine runs to the first yield at once;
// yields of null, WaitForSeconds (scaled time), a nested IEnumerator, a Coroutine or a WWW resume later.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			Coroutine.running.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (var c in Coroutine.running)
				if (c.owner == this)
					c.done = true;
		}

		public static void print(object message) => Debug.Log(message);
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		public bool isDone => true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();
		internal readonly MonoBehaviour owner;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitFor;
		int waitFrame;
		float waitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		bool ready => Time.frameCount > waitFrame && (waitFor is Coroutine c ? c.done : Time.time >= waitUntil);

		// Runs the routine until its next yield; a nested IEnumerator runs in place.
		internal void Step()
		{
			while (!done) {
				var top = stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					more = false;
					stack.Clear();
				}
				if (done)
					return;
				if (!more) {
					if (stack.Count > 0)
						stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				if (top.Current is IEnumerator nested) {
					stack.Push(nested);
					continue;
				}
				waitFor = top.Current;
				waitFrame = Time.frameCount;
				waitUntil = waitFor is WaitForSeconds w ? Time.time + w.seconds : 0f;
				return;
			}
		}

		// Resumes every coroutine whose wait is over; those of destroyed or inactive objects end.
		internal static void Tick()
		{
			foreach (var c in running.ToArray()) {
				if (!c.owner || !c.owner.gameObject.activeInHierarchy)
					c.done = true;
				else if (c.ready)
					c.Step();
			}
			running.RemoveAll(c => c.done);
		}
	}
}
