// Stand-in for Unity's Component, Behaviour, Transform/RectTransform (positions without rotation maths),
// RequireComponent, Camera, Collider2D, Physics2D and LineRenderer (no rendering, no physics).
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal bool awoken, started, enabledSent;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool enabledRaw = true;
		public bool enabled {
			get => enabledRaw;
			set {
				if (enabledRaw == value)
					return;
				enabledRaw = value;
				if (gameObject.inScene)
					Engine.SyncComponent(this);
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 m_LocalPosition, m_LocalEulerAngles, m_LocalScale = Vector3.one;

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		/// <summary>
		/// Returned as stored, so angles past 360 or below 0 remain; Unity reads them back from the
		/// rotation in the range 0 to 360.
		/// </summary>
		public Vector3 localEulerAngles { get => m_LocalEulerAngles; set => m_LocalEulerAngles = value; }
		/// <summary>
		/// Read-only here, while Unity's Transform.parent can also be assigned.
		/// </summary>
		public Transform parent => gameObject.parent?.transform;

		// World position = sum of the local positions up the hierarchy (no rotation or scale).
		public Vector3 position {
			get {
				var p = parent ? parent.position : Vector3.zero;
				return new Vector3(p.x + m_LocalPosition.x, p.y + m_LocalPosition.y, p.z + m_LocalPosition.z);
			}
			set {
				var p = parent ? parent.position : Vector3.zero;
				m_LocalPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
			}
		}

		/// <summary>
		/// Adds the angles axis by axis; Unity composes a rotation in local space, which yields
		/// other Euler angles once several axes are involved.
		/// </summary>
		public void Rotate(Vector3 eulers) => m_LocalEulerAngles = new Vector3(m_LocalEulerAngles.x + eulers.x, m_LocalEulerAngles.y + eulers.y, m_LocalEulerAngles.z + eulers.z);

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			var world = position;
			gameObject.Attach(p ? p.gameObject : null);
			if (worldPositionStays)
				position = world;
			if (gameObject.inScene)
				Engine.Sync(gameObject);
		}

		public Transform Find(string path)
		{
			var g = gameObject;
			foreach (var part in path.Split('/')) {
				g = g.children.FirstOrDefault(c => c.name == part);
				if (g == null)
					return null;
			}
			return g.transform;
		}

		public IEnumerator GetEnumerator() => gameObject.children.Select(c => c.transform).ToList().GetEnumerator();

		public void SetAsFirstSibling() => gameObject.Attach(gameObject.parent, 0);
		public void SetAsLastSibling() => gameObject.Attach(gameObject.parent);
	}

	// Anchored at the parent's centre: anchoredPosition is the x/y of localPosition.
	public sealed class RectTransform : Transform
	{
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Only a one-type constructor exists here; Unity's attribute also takes two or three
		/// types.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public sealed class Camera : Behaviour
	{
		// The first enabled camera tagged MainCamera.
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
		// Screen and world coincide: nothing is drawn.
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
	}

	public class Collider2D : Behaviour { }

	public class Physics2D
	{
		// There is no physics: no collider is ever hit.
		public static Collider2D OverlapPoint(Vector2 point) => null;
	}

	public class Renderer : Component { }

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		Color m_StartColor = Color.white, m_EndColor = Color.white;
		float m_StartWidth = 1f, m_EndWidth = 1f;

		public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
		public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
		public void SetVertexCount(int count) => Array.Resize(ref m_Positions, count);
		public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
	}
}
