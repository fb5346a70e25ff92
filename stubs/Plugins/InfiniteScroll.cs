// Stand-in for the uGUI InfiniteScroll plug-in: keeps instantiateItemCount copies of itemBase under its
// object and hands them the item indices shown at the enclosing ScrollRect's normalizedPosition
// (item count = this object's size along the direction / itemScale). Nothing is drawn.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public interface IInfiniteScrollSetup
{
	void OnPostSetupItems();
	void OnUpdateItem(int itemCount, GameObject obj);
}

public class InfiniteScroll : UIBehaviour
{
	public enum Direction { Vertical, Horizontal }

	[System.Serializable]
	public class OnItemPositionChange : UnityEvent<int, GameObject> { }

	public RectTransform itemBase;
	public int instantiateItemCount = 9;
	public Direction direction;
	public float itemScale = -1f;
	public OnItemPositionChange onUpdateItem = new OnItemPositionChange();

	GameObject[] items;
	int firstIndex = -1;

	protected override void Start()
	{
		if (itemScale <= 0f)
			itemScale = direction == Direction.Vertical ? itemBase.sizeDelta.y : itemBase.sizeDelta.x;
		itemBase.gameObject.SetActive(false);
		items = new GameObject[instantiateItemCount];
		for (int i = 0; i < items.Length; i++)
		{
			items[i] = Instantiate(itemBase.gameObject, transform);
			items[i].name = itemBase.name + i;
			items[i].SetActive(true);
		}
		foreach (var c in GetComponents<MonoBehaviour>())
		{
			var setup = c as IInfiniteScrollSetup;
			if (setup != null)
				setup.OnPostSetupItems();
		}
		ResetItems();
	}

	void Update()
	{
		if (items != null && currentFirstIndex() != firstIndex)
			ResetItems();
	}

	// Hands every item its index again.
	public void ResetItems()
	{
		if (items == null)
			return;
		firstIndex = currentFirstIndex();
		for (int i = firstIndex; i < firstIndex + items.Length; i++)
		{
			GameObject item = items[i % items.Length];
			Vector2 pos = direction == Direction.Vertical ? new Vector2(0f, -itemScale * i) : new Vector2(itemScale * i, 0f);
			item.GetComponent<RectTransform>().anchoredPosition = pos;
			onUpdateItem.Invoke(i, item);
		}
	}

	int currentFirstIndex()
	{
		ScrollRect scroll = GetComponentInParent<ScrollRect>();
		if (!scroll || itemScale <= 0f)
			return 0;
		Vector2 size = GetComponent<RectTransform>().sizeDelta;
		int hidden = (int)System.Math.Round((direction == Direction.Vertical ? size.y : size.x) / itemScale) - items.Length;
		if (hidden <= 0)
			return 0;
		float pos = direction == Direction.Vertical ? 1f - scroll.normalizedPosition.y : scroll.normalizedPosition.x;
		return System.Math.Clamp((int)System.Math.Round(pos * hidden), 0, hidden);
	}
}
