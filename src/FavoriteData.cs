using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The user's favourite phrases, keyed by phrase number.
/// </summary>
public class FavoriteData
{
	public class Item
	{
		public int plays_num;
	}

	public Dictionary<int, Item> items = new Dictionary<int, Item>();

	/// <summary>
	/// Reads the RCV of getfav: {"items":[{"plays_num":12}, ...]}.
	/// </summary>
	public void loadFromJSON(JSONNode node)
	{
		items.Clear();
		foreach (JSONNode n in node["items"].AsArray)
		{
			var item = new Item();
			item.plays_num = n["plays_num"].AsInt;
			add(item);
		}
	}

	public bool contains(int pkidx)
	{
		return items.ContainsKey(pkidx);
	}

	public void add(Item item)
	{
		items[item.plays_num] = item;
	}

	public void remove(int pkidx)
	{
		items.Remove(pkidx);
	}
}
