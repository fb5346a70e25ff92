// Stand-in for Unity's uGUI components (UnityEngine.UI): they hold their values; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
	}

	public class Selectable : UIBehaviour
	{
		Graphic m_TargetGraphic;
		public bool interactable { get; set; } = true;
		// Unset, it is the object's own Graphic (what the editor assigns when the component is added).
		public Graphic targetGraphic { get => m_TargetGraphic ? m_TargetGraphic : GetComponent<Graphic>(); set => m_TargetGraphic = value; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group {
			get => m_Group;
			set { m_Group?.toggles.Remove(this); m_Group = value; m_Group?.toggles.Add(this); }
		}

		// Setting a new value raises onValueChanged. In a group turning one on turns the others off, and
		// without allowSwitchOff the one on stays on.
		public bool isOn {
			get => m_IsOn;
			set {
				if (m_IsOn == value || !value && m_Group && !m_Group.allowSwitchOff)
					return;
				m_IsOn = value;
				if (value && m_Group)
					foreach (var t in m_Group.toggles.ToArray())
						if (t != this && t.m_IsOn) {
							t.m_IsOn = false;
							t.onValueChanged.Invoke(false);
						}
				onValueChanged.Invoke(value);
			}
		}
	}

	// Stand-in for uGUI's ToggleGroup: the toggles whose group it is.
	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff { get; set; }
		internal System.Collections.Generic.List<Toggle> toggles = new System.Collections.Generic.List<Toggle>();
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public string text { get; set; } = "";
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
	}

	public class ScrollRect : UIBehaviour
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		public RectTransform content { get; set; }
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public Vector2 normalizedPosition { get; set; } = new Vector2(0f, 1f);
	}
}
