// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem: the selected object) and the
// UnityEngine.SceneManagement namespace, which the scripts only import.
using System.Linq;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void Start() { }
	}

	public class EventSystem : UIBehaviour
	{
		GameObject m_FirstSelected, m_CurrentSelected;

		public static EventSystem current => Object.FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.enabled);

		// As the input module does on start, the first selected object becomes the selection when none is set.
		public GameObject firstSelectedGameObject {
			get => m_FirstSelected;
			set {
				m_FirstSelected = value;
				if (!m_CurrentSelected)
					m_CurrentSelected = value;
			}
		}

		public GameObject currentSelectedGameObject => m_CurrentSelected;
		public void SetSelectedGameObject(GameObject selected) => m_CurrentSelected = selected;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
