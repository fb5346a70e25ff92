// Stand-in for Unity's UnityEngine.Object: destroyed objects equal null, deferred Destroy, Find*, and
// Instantiate as a deep clone of a hierarchy with references inside it remapped to the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		internal bool destroyed;

		public virtual string name { get => m_Name; set => m_Name = value; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

		// Destruction happens at the end of the current frame.
		public static void Destroy(Object obj)
		{
			if (obj)
				Engine.destroyQueue.Add(obj);
		}

		// There is one scene and it is never unloaded, so nothing needs keeping.
		public static void DontDestroyOnLoad(Object target) { }

		/// <summary>
		/// Only components are searched, so FindObjectOfType&lt;GameObject&gt;() gives null here,
		/// whereas Unity also finds scene GameObjects.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object => Engine.SceneComponents().OfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.SceneComponents().OfType<T>().ToArray();

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			var src = original as GameObject ?? (original as Component)?.gameObject;
			// Unity can clone any Object, such as a ScriptableObject; here only GameObjects and
			// Components are accepted, and anything else throws.
			if (!src)
				throw new ArgumentException("Instantiate: the object to clone is null or not a GameObject/Component");
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(src, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c)
					CopyComponent(c, (Component)pair.Value, map);
			clone.name = src.name + "(Clone)";
			clone.PlaceInScene(parent ? parent.gameObject : null);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true) { tag = src.tag };
			go.activeSelfRaw = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (var c in src.components.Skip(1))
				map[c] = go.AddRaw(c.GetType());
			foreach (var child in src.children)
				CloneTree(child, map).Attach(go);
			return go;
		}

		// Engine components copy all their state; the game's components copy their public fields of
		// types Unity serialises (what a prefab holds).
		static void CopyComponent(Component s, Component d, Dictionary<Object, Object> map)
		{
			if (s is Behaviour sb)
				((Behaviour)d).enabledRaw = sb.enabledRaw;
			for (var t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				// Only public fields of the game's components are copied; Unity's Instantiate also
				// copies private fields marked [SerializeField], which here keep the values the
				// clone's constructor gave them.
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (engine || f.IsPublic) && TryClone(f.GetValue(s), engine, map, 0, out var v))
						f.SetValue(d, v);
			}
		}

		static bool TryClone(object v, bool engine, Dictionary<Object, Object> map, int depth, out object r)
		{
			r = v;
			if (v == null || v is string || v.GetType().IsValueType)
				return true;
			if (v is Object o) {
				r = map.TryGetValue(o, out var m) ? m : o;
				return true;
			}
			if (v is UnityEventBase e) {
				r = e.CloneFor(map);
				return true;
			}
			var t = v.GetType();
			if (depth > 8)
				return false;
			if (v is Array a) {
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) {
					if (!TryClone(a.GetValue(i), engine, map, depth + 1, out var x))
						return false;
					n.SetValue(x, i);
				}
				r = n;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var n = (IList)Activator.CreateInstance(t);
				foreach (var item in (IList)v) {
					if (!TryClone(item, engine, map, depth + 1, out var x))
						return false;
					n.Add(x);
				}
				r = n;
				return true;
			}
			if (!engine && t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && t.Assembly != typeof(object).Assembly) {
				var n = Activator.CreateInstance(t, true);
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (!f.IsInitOnly && TryClone(f.GetValue(v), false, map, depth + 1, out var x))
						f.SetValue(n, x);
				r = n;
				return true;
			}
			return engine;
		}
	}
}
