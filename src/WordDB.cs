using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SimpleJSON;

/// <summary>
/// A list of phrases read from the server's items (keys = WordData field names) or from a grade csv
/// (a header line naming the same fields).
/// </summary>
public class WordDB
{
	public List<WordData> items = new List<WordData>();

	public void clear()
	{
		items.Clear();
	}

	/// <summary>
	/// Adds the items; an item without a level takes it from its pkidx (10 phrases a level), else
	/// the given one.
	/// </summary>
	public void loadFromJson(JSONArray list, int level)
	{
		foreach (JSONNode item in list)
		{
			items.Add(create(key => item[key].Value, level));
		}
	}

	/// <summary>
	/// Adds the csv's phrases of the given level.
	/// </summary>
	public void loadFromDownloadCSV(StreamReader reader, int level)
	{
		var rows = new List<List<string>>();
		var parser = new CSVParser((i, line) => rows.Add(new List<string>()), null, (i, c, v) => { rows[rows.Count - 1].Add(v); return true; });
		parser.skip_lines = 0;
		parser.Parse(reader);
		if (rows.Count == 0) return;
		var header = rows[0];
		foreach (var row in rows.Skip(1))
		{
			var word = create(key => { int i = header.IndexOf(key); return i >= 0 && i < row.Count ? row[i] : string.Empty; }, level);
			if (word.level == level) items.Add(word);
		}
	}

	static WordData create(Func<string, string> valueOf, int level)
	{
		var word = new WordData();
		foreach (FieldInfo f in typeof(WordData).GetFields())
		{
			string v = valueOf(f.Name);
			int n;
			f.SetValue(word, f.FieldType == typeof(int) ? (object)(int.TryParse(v, out n) ? n : 0) : v);
		}
		if (word.level < 1) word.level = word.pkidx > 0 ? (word.pkidx - 1) / 10 + 1 : level;
		return word;
	}

	public IEnumerable<WordData> getWords()
	{
		return items;
	}

	public IEnumerable<WordData> getWords(int level)
	{
		return items.Where(w => w.level == level);
	}
}
