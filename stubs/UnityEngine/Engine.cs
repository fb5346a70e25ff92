// Stand-in for Unity's player loop: the scene's root objects, messages found by name, activation
// (Awake/OnEnable/OnDisable), one simulated frame and end-of-frame destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		// Calls the message method (any accessibility, inherited too); exceptions are logged as Unity does.
		internal static object Send(Component c, string message, params object[] args)
		{
			var key = (c.GetType(), message);
			if (!messages.TryGetValue(key, out var m)) {
				for (var t = c.GetType(); m == null && t != typeof(Component); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
				messages[key] = m;
			}
			if (m == null)
				return null;
			try {
				return m.Invoke(c, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// Brings every component of the hierarchy in line with its activity: Awake on first activation,
		// OnEnable/OnDisable when it changes; an inactive object's coroutines stop.
		internal static void Sync(GameObject g)
		{
			foreach (var c in g.components.ToArray())
				SyncComponent(c);
			foreach (var child in g.children.ToArray())
				Sync(child);
		}

		internal static void SyncComponent(Component c)
		{
			var g = c.gameObject;
			if (c.destroyed || !g.inScene)
				return;
			if (g.activeInHierarchy && !c.awoken) {
				c.awoken = true;
				Send(c, "Awake");
			}
			bool on = c.awoken && g.activeInHierarchy && !(c is Behaviour b && !b.enabledRaw) && !c.destroyed;
			if (on && !c.enabledSent) {
				c.enabledSent = true;
				Send(c, "OnEnable");
				if (c is AudioSource a && a.playOnAwake)
					a.Play();
			} else if (!on && c.enabledSent) {
				c.enabledSent = false;
				Send(c, "OnDisable");
				(c as AudioSource)?.Stop();
			}
			if (!g.activeInHierarchy && c is MonoBehaviour mb)
				mb.StopAllCoroutines();
		}

		// Active scene objects in depth-first order.
		internal static IEnumerable<GameObject> SceneObjects()
		{
			var stack = new Stack<GameObject>(roots.Where(r => r.activeSelfRaw).Reverse());
			while (stack.Count > 0) {
				var g = stack.Pop();
				yield return g;
				for (int i = g.children.Count - 1; i >= 0; i--)
					if (g.children[i].activeSelfRaw)
						stack.Push(g.children[i]);
			}
		}

		internal static List<Component> SceneComponents() => SceneObjects().SelectMany(g => g.components).ToList();

		static bool Running(MonoBehaviour m) => !m.destroyed && m.enabledRaw && m.awoken && m.gameObject.activeInHierarchy;

		internal static void Frame()
		{
			float step = Time.Step * Time.timeScale;
			Time.frameCount++;
			Time.deltaTime = step;
			Time.time += step;
			Time.fixedTime += step;
			Time.unscaledDeltaTime = Time.Step;
			Time.unscaledTime += Time.Step;
			var all = StartPending();
			foreach (var message in new[] { "FixedUpdate", "Update" })
				foreach (var m in all)
					if (m.started && Running(m))
						Send(m, message);
			Coroutine.Tick();
			foreach (var m in all)
				if (m.started && Running(m))
					Send(m, "OnGUI");
			DestroyQueued();
		}

		// Sends Start to the components that have not started yet, as Unity does before their first Update
		// (and before the input of that frame); returns the scene's behaviours.
		internal static List<MonoBehaviour> StartPending()
		{
			var all = SceneComponents().OfType<MonoBehaviour>().ToList();
			foreach (var m in all)
				if (!m.started && Running(m)) {
					m.started = true;
					if (Send(m, "Start") is IEnumerator routine)
						m.StartCoroutine(routine);
				}
			return all;
		}

		static void DestroyQueued()
		{
			while (destroyQueue.Count > 0) {
				var obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (obj.destroyed)
					continue;
				if (obj is GameObject g) {
					g.Attach(null);
					roots.Remove(g);
					Kill(g, true);
				} else if (obj is Component c && !(c is Transform)) {
					c.gameObject.components.Remove(c);
					Kill(c, true);
				} else
					obj.destroyed = true;
			}
		}

		internal static void Kill(GameObject g, bool messages)
		{
			foreach (var c in g.components)
				Kill(c, messages);
			foreach (var child in g.children)
				Kill(child, messages);
			g.destroyed = true;
		}

		static void Kill(Component c, bool messages)
		{
			if (messages && c.enabledSent)
				Send(c, "OnDisable");
			(c as MonoBehaviour)?.StopAllCoroutines();
			if (messages && c.awoken)
				Send(c, "OnDestroy");
			c.destroyed = true;
		}
	}
}
