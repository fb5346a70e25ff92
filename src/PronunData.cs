/*
 * Fills items as CSVParser reads rows. Each row start appends a new Item, and each field writes
 * into the last Item by column index.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Pronunciation chapters from prn_csv.csv: a header line, then id,enabled(1/0),title,sound.
/// </summary>
public class PronunData
{
	public class Item
	{
		public int id;
		public bool enabled;
		public string title;
		public string sound;
	}

	public List<Item> items = new List<Item>();

	public void load(StreamReader reader)
	{
		items.Clear();
		new CSVParser((i, line) => items.Add(new Item()), null, (i, c, v) =>
		{
			var item = items[items.Count - 1];
			// An id that fails to parse stays 0, and any enabled value other than exactly "1" is
			// off.
			if (c == 0) int.TryParse(v, out item.id);
			else if (c == 1) item.enabled = v == "1";
			else if (c == 2) item.title = v;
			else if (c == 3) item.sound = v;
			return true;
		}).Parse(reader);
	}
}
