using System.Collections.Generic;

/// <summary>
/// UI texts by key, read from the Resources table "strings" (key,value; "\n" in a value is a line
/// break). A missing key gives the key itself.
/// </summary>
public static class StringsRes
{
	static Dictionary<string, string> strings = new Dictionary<string, string>();

	public static void loadStrings()
	{
		strings.Clear();
		string key = null;
		var parser = new CSVParser(null, null, (row, col, text) =>
		{
			if (col == 0) key = text;
			else strings[key] = text.Replace("\\n", "\n");
			return true;
		});
		parser.ParseFromTextAsset("strings");
	}

	public static string get(string key)
	{
		string value;
		return key != null && strings.TryGetValue(key, out value) ? value : key;
	}

	public static string format(string key, params object[] args)
	{
		return string.Format(get(key), args);
	}
}
