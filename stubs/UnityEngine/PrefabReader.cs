// Stand-in for Unity's prefab serialisation: builds a prefab asset (outside the scene) from the plain
// JSON data in Resources/<name>.prefab.json (format in the project's spec.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
	internal sealed class PrefabReader
	{
		static Dictionary<string, Type> componentTypes;
		readonly string prefab;
		GameObject root;
		readonly List<(Component, JsonElement)> entries = new List<(Component, JsonElement)>();

		PrefabReader(string prefab) { this.prefab = prefab; }

		// Objects and components first (created is told the root, for caching), then fields and listeners.
		internal static GameObject Read(string name, string json, Action<GameObject> created)
		{
			var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			using (var doc = JsonDocument.Parse(json, options)) {
				var reader = new PrefabReader(name);
				reader.root = reader.Build(doc.RootElement, null);
				reader.root.name = name;
				created(reader.root);
				foreach (var (component, entry) in reader.entries)
					reader.Apply(component, entry);
				return reader.root;
			}
		}

		GameObject Build(JsonElement node, GameObject parent)
		{
			var go = new GameObject(node.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", true);
			go.Attach(parent);
			if (node.TryGetProperty("active", out var active))
				go.activeSelfRaw = active.GetBoolean();
			if (node.TryGetProperty("tag", out var tag))
				go.tag = tag.GetString();
			var claimed = new HashSet<Component>();
			if (node.TryGetProperty("components", out var comps))
				foreach (var entry in comps.EnumerateArray()) {
					var type = ComponentType(entry.GetProperty("type").GetString());
					var c = type == typeof(Transform) || type == typeof(RectTransform) ? go.transform
						: go.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
					claimed.Add(c);
					entries.Add((c, entry));
					FillSerialized(c, 0);
				}
			if (node.TryGetProperty("children", out var children))
				foreach (var child in children.EnumerateArray())
					Build(child, go);
			return go;
		}

		// By simple name: the game's scripts first, then the engine, then the plug-ins.
		Type ComponentType(string name)
		{
			if (componentTypes == null) {
				componentTypes = new Dictionary<string, Type>();
				foreach (var asm in new[] { "Assembly-CSharp", "UnityEngine", "Plugins" }) {
					Assembly a;
					try { a = Assembly.Load(asm); } catch (FileNotFoundException) { continue; }
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (var t in types.Where(t => typeof(Component).IsAssignableFrom(t)))
						componentTypes.TryAdd(t.Name, t);
				}
			}
			return componentTypes.TryGetValue(name, out var type) ? type : throw Error("unknown component type " + name);
		}

		// As Unity's deserialisation does, null public strings, arrays, lists, events and [Serializable]
		// objects become empty ones.
		static void FillSerialized(object o, int depth)
		{
			// Only public fields are filled; Unity's deserialisation also fills private fields
			// marked [SerializeField], which stay null here.
			foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly && f.GetValue(o) == null)) {
				var t = f.FieldType;
				if (t == typeof(string))
					f.SetValue(o, "");
				else if (t.IsArray)
					f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract)
					f.SetValue(o, Activator.CreateInstance(t, true));
				else if (depth < 8 && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t)) {
					var n = Activator.CreateInstance(t, true);
					FillSerialized(n, depth + 1);
					f.SetValue(o, n);
				}
			}
		}

		void Apply(Component c, JsonElement entry)
		{
			foreach (var p in entry.EnumerateObject()) {
				if (p.Name == "fields")
					foreach (var f in p.Value.EnumerateObject())
						SetMember(c, f.Name, f.Value);
				else if (p.Name != "type")
					AddListeners(GetMember(c, p.Name) as UnityEventBase ?? throw Error(c.GetType().Name + "." + p.Name + " is not an event"), p.Value);
			}
		}

		MemberInfo Member(object target, string name) =>
			(MemberInfo)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public) ?? target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public)
			?? throw Error("no public field or property " + target.GetType().Name + "." + name);

		object GetMember(object target, string name) =>
			Member(target, name) is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)Member(target, name)).GetValue(target);

		void SetMember(object target, string name, JsonElement value)
		{
			if (Member(target, name) is FieldInfo f)
				f.SetValue(target, Convert(value, f.FieldType));
			else {
				var p = (PropertyInfo)Member(target, name);
				p.SetValue(target, Convert(value, p.PropertyType));
			}
		}

		object Convert(JsonElement v, Type t)
		{
			if (v.ValueKind == JsonValueKind.Null)
				return null;
			if (v.ValueKind == JsonValueKind.Object) {
				if (v.TryGetProperty("ref", out var r))
					return Ref(r.GetString(), t);
				if (v.TryGetProperty("prefab", out var pr)) {
					var asset = Resources.Load<GameObject>(pr.GetString()) ?? throw Error("no prefab " + pr.GetString());
					return t.IsAssignableFrom(typeof(GameObject)) ? asset : asset.GetComponent(t);
				}
				if (v.TryGetProperty("asset", out var a))
					return Resources.Load(a.GetString(), t) ?? throw Error("no asset " + a.GetString());
				var o = Activator.CreateInstance(t, true);
				FillSerialized(o, 1);
				foreach (var f in v.EnumerateObject())
					SetMember(o, f.Name, f.Value);
				return o;
			}
			if (t == typeof(string))
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t == typeof(bool))
				return v.GetBoolean();
			if (v.ValueKind == JsonValueKind.Array) {
				var n = v.EnumerateArray().Select(x => x.ValueKind == JsonValueKind.Number ? x.GetSingle() : 0f).ToArray();
				float at(int i) => i < n.Length ? n[i] : 0f;
				if (t == typeof(Vector2))
					return new Vector2(at(0), at(1));
				if (t == typeof(Vector3))
					return new Vector3(at(0), at(1), at(2));
				if (t == typeof(Color))
					return new Color(at(0), at(1), at(2), n.Length > 3 ? n[3] : 1f);
				if (t == typeof(Color32))
					return new Color32((byte)at(0), (byte)at(1), (byte)at(2), n.Length > 3 ? (byte)n[3] : (byte)255);
				var elem = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = v.EnumerateArray().Select(x => Convert(x, elem)).ToList();
				if (t.IsArray) {
					var arr = Array.CreateInstance(elem, items.Count);
					for (int i = 0; i < items.Count; i++)
						arr.SetValue(items[i], i);
					return arr;
				}
				var list = (IList)Activator.CreateInstance(t);
				items.ForEach(x => list.Add(x));
				return list;
			}
			if (t.IsPrimitive)
				return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			throw Error("cannot read " + v.GetRawText() + " as " + t.Name);
		}

		GameObject Find(string path)
		{
			var t = string.IsNullOrEmpty(path) ? root.transform : root.transform.Find(path);
			return t ? t.gameObject : throw Error("no object at path '" + path + "'");
		}

		object Ref(string path, Type t)
		{
			var go = Find(path);
			if (t.IsAssignableFrom(typeof(GameObject)))
				return go;
			return go.GetComponent(t) ?? throw Error("no " + t.Name + " on '" + path + "'");
		}

		// Each entry calls a public method of a component; with "arg" that value, else the event's value
		// for a one-parameter method.
		void AddListeners(UnityEventBase ev, JsonElement calls)
		{
			foreach (var call in calls.EnumerateArray()) {
				string path = call.TryGetProperty("target", out var tg) ? tg.GetString() : "";
				var go = Find(path);
				string comp = call.GetProperty("component").GetString(), method = call.GetProperty("method").GetString();
				// The first component whose type or any base type has the given simple name is the
				// target; Unity's prefab data refers to one specific component instead.
				var target = go.components.FirstOrDefault(c => IsNamed(c.GetType(), comp)) ?? throw Error("no " + comp + " on '" + path + "'");
				bool hasArg = call.TryGetProperty("arg", out var arg);
				int wanted = hasArg ? 1 : ev.argumentCount;
				var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.Where(x => x.Name == method && (x.GetParameters().Length == wanted || !hasArg && x.GetParameters().Length == 0))
					.OrderBy(x => x.GetParameters().Length == wanted ? 0 : 1).FirstOrDefault() ?? throw Error("no method " + comp + "." + method);
				// The literal argument is converted to whatever type the method's parameter has;
				// Unity's persistent calls only hold an int, float, string, bool or Object
				// argument.
				ev.persistentCalls.Add(new PersistentCall {
					target = target, method = m, hasArgument = hasArg,
					argument = hasArg ? Convert(arg, m.GetParameters()[0].ParameterType) : null
				});
			}
		}

		static bool IsNamed(Type t, string name) => t != null && (t.Name == name || IsNamed(t.BaseType, name));

		Exception Error(string message) => new InvalidDataException("Prefab " + prefab + ": " + message);
	}
}
