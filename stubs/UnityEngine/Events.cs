// Stand-in for Unity's UnityEngine.Events: UnityEvent with runtime listeners and persistent listeners
// (bound in prefab data: a public method of a component, with a literal argument or the event's value).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	internal sealed class PersistentCall
	{
		internal Object target;
		internal MethodInfo method;
		internal object argument;
		internal bool hasArgument;

		internal void Invoke(object[] eventArgs)
		{
			if (!target)
				return;
			var args = hasArgument ? new[] { argument } : method.GetParameters().Length == 0 ? new object[0] : eventArgs;
			try {
				method.Invoke(target, args);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}

	public abstract class UnityEventBase
	{
		internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
		internal List<Delegate> listeners = new List<Delegate>();

		// The number of values the event passes to its listeners.
		internal abstract int argumentCount { get; }

		// Removes the listeners added at runtime; persistent ones stay, as in Unity.
		public void RemoveAllListeners() => listeners.Clear();

		protected void InvokeAll(object[] args, Action<Delegate> call)
		{
			foreach (var p in persistentCalls.ToArray())
				p.Invoke(args);
			foreach (var d in listeners.ToArray())
				call(d);
		}

		// A copy for a clone: persistent calls remapped into the clone; runtime listeners are not copied.
		internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			copy.persistentCalls = persistentCalls.Select(p => new PersistentCall {
				target = map.TryGetValue(p.target, out var t) ? t : p.target,
				method = p.method,
				argument = p.argument is Object o && map.TryGetValue(o, out var a) ? a : p.argument,
				hasArgument = p.hasArgument
			}).ToList();
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		internal override int argumentCount => 0;
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);
		public void Invoke() => InvokeAll(new object[0], d => ((UnityAction)d)());
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		internal override int argumentCount => 1;
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
		public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
	}

	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		internal override int argumentCount => 2;
		public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
		public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
		public void Invoke(T0 arg0, T1 arg1) => InvokeAll(new object[] { arg0, arg1 }, d => ((UnityAction<T0, T1>)d)(arg0, arg1));
	}
}
