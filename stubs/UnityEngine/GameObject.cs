// Stand-in for Unity's UnityEngine.GameObject: components, hierarchy, activation and tags. Prefab
// assets (isAsset) are outside the scene: they get no messages and are never found.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly List<GameObject> children = new List<GameObject>();
		internal GameObject parent;
		internal bool isAsset;
		internal bool activeSelfRaw = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			// Every object starts with a RectTransform as its transform, even outside any UI; in
			// Unity a new GameObject gets a plain Transform.
			AddRaw(typeof(RectTransform));
			if (!asset)
				Engine.roots.Add(this);
		}

		/// <summary>
		/// Any string is accepted here, unlike Unity, which throws for a tag not defined in the tag
		/// manager; FindGameObjectWithTag also gives null for such a tag instead of throwing.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public Transform transform => (Transform)components[0];
		public bool activeSelf => activeSelfRaw;
		public bool activeInHierarchy => activeSelfRaw && (parent == null || parent.activeInHierarchy);
		internal bool inScene => !isAsset && !destroyed;

		public void SetActive(bool value)
		{
			if (activeSelfRaw == value)
				return;
			activeSelfRaw = value;
			if (inScene)
				Engine.Sync(this);
		}

		public static GameObject FindGameObjectWithTag(string tag) => Engine.SceneObjects().FirstOrDefault(g => g.tag == tag);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			var c = AddRaw(type);
			if (inScene)
				Engine.SyncComponent(c);
			return c;
		}

		internal Component AddRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			if (includeInactive || activeInHierarchy)
				Collect(list, includeInactive);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool includeInactive)
		{
			list.AddRange(components.OfType<T>());
			foreach (var child in children)
				if (includeInactive || child.activeSelfRaw)
					child.Collect(list, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (var g = this; g != null; g = g.parent)
				if (g.activeInHierarchy && g.GetComponent<T>() is T found)
					return found;
			return default;
		}

		// Moves this object under parent (null = a scene root) without any message.
		internal void Attach(GameObject newParent, int index = -1)
		{
			var list = parent != null ? parent.children : inScene ? Engine.roots : null;
			list?.Remove(this);
			parent = newParent;
			list = parent != null ? parent.children : inScene ? Engine.roots : null;
			list?.Insert(index < 0 ? list.Count : index, this);
		}

		// Turns a freshly cloned hierarchy into scene objects under parent and wakes it if active.
		internal void PlaceInScene(GameObject newParent)
		{
			MarkScene(this);
			if (newParent == null)
				Engine.roots.Add(this);
			else
				Attach(newParent);
			Engine.Sync(this);
		}

		static void MarkScene(GameObject g)
		{
			g.isAsset = false;
			g.children.ForEach(MarkScene);
		}
	}
}
