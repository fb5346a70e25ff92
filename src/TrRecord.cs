using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

/// <summary>
/// A training record kept in the persistent data folder: "record_[name].txt" holds the rows, newest
/// first, and "record_[name]_temp.txt" the pending temp record; each line is one row of tab
/// separated key=value pairs, "date" (yyyyMMddHHmmss) included.
/// </summary>
public class TrRecord : ITrRecord
{
	readonly string name;
	readonly string[] cols;
	List<Dictionary<string, string>> loaded_rows;
	protected readonly Dictionary<string, string> temp = new Dictionary<string, string>();

	public TrRecord(string name, params string[] cols)
	{
		this.name = name;
		this.cols = cols;
	}

	string path { get { return Defines.Path.APP_DATA + "record_" + name + ".txt"; } }
	string tempPath { get { return Defines.Path.APP_DATA + "record_" + name + "_temp.txt"; } }

	// Rows are read from the file on first use.
	protected List<Dictionary<string, string>> rows
	{
		get
		{
			if (loaded_rows == null) load();
			return loaded_rows;
		}
		set { loaded_rows = value; }
	}

	/// <summary>
	/// Rereads the rows; the temp record in memory is kept, and only an empty one is read back from
	/// the file saveTempRecord wrote.
	/// </summary>
	public virtual void load()
	{
		rows = read(path);
		if (temp.Count == 0)
		{
			foreach (var row in read(tempPath))
			{
				foreach (var kv in row) temp[kv.Key] = kv.Value;
			}
		}
	}

	public void save()
	{
		write(path, rows);
		saveTempRecord();
	}

	public virtual void pushTempRecord(DateTime date, string key, string value)
	{
		temp["date"] = DateTimeUtils.DateTimeToStr(date);
		temp[key] = value;
	}

	/// <summary>
	/// Several ranks for one key are kept as their mean.
	/// </summary>
	public void pushTempRecord(DateTime date, string key, params TrainingRank[] ranks)
	{
		pushTempRecord(date, key, average(ranks).ToString());
	}

	public void saveTempRecord()
	{
		var list = new List<Dictionary<string, string>>();
		if (temp.Count > 0) list.Add(temp);
		write(tempPath, list);
	}

	public void resetTempRecord()
	{
		temp.Clear();
	}

	public void applyTempRecord()
	{
		if (temp.Count == 0) return;
		rows.Insert(0, new Dictionary<string, string>(temp));
		temp.Clear();
	}

	public int getRecordItemCount()
	{
		return rows.Count;
	}

	/// <summary>
	/// A rank cell's value is its star fill (S 1 .. E 1/6), any other cell's value its number.
	/// </summary>
	public TrainingResultRow getRecordRow(int index)
	{
		var row = rows[index];
		var result = new TrainingResultRow();
		result.date = DateTimeUtils.DateTimeFromString(cell(row, "date"));
		foreach (var col in cols)
		{
			string v = valueOf(row, col);
			float f;
			float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
			result.cols.Add(v);
			result.values.Add(Enum.IsDefined(typeof(TrainingRank), v) ? (float)(TrainingRank.E - rankOf(v) + 1) / (int)(TrainingRank.E + 1) : f);
		}
		return result;
	}

	// "rank" is the test rank of the row's level ("lv" + level).
	protected virtual string valueOf(Dictionary<string, string> row, string key)
	{
		return key == "rank" ? valueOf(row, "lv" + cell(row, "level")) : cell(row, key);
	}

	protected static string cell(Dictionary<string, string> row, string key)
	{
		string v;
		return row.TryGetValue(key, out v) ? v : string.Empty;
	}

	// A rank not recorded counts as the lowest.
	protected static TrainingRank rankOf(string v)
	{
		return Enum.IsDefined(typeof(TrainingRank), v) ? (TrainingRank)Enum.Parse(typeof(TrainingRank), v) : TrainingRank.E;
	}

	protected static int intOf(string v)
	{
		int n;
		int.TryParse(v, out n);
		return n;
	}

	protected static TrainingRank average(params TrainingRank[] ranks)
	{
		return (TrainingRank)(int)Math.Round(ranks.Average(r => (int)r));
	}

	static List<Dictionary<string, string>> read(string file)
	{
		var list = new List<Dictionary<string, string>>();
		if (!File.Exists(file)) return list;
		foreach (var line in File.ReadAllLines(file))
		{
			var row = new Dictionary<string, string>();
			foreach (var pair in line.Split('\t'))
			{
				int i = pair.IndexOf('=');
				if (i > 0) row[pair.Substring(0, i)] = pair.Substring(i + 1);
			}
			if (row.Count > 0) list.Add(row);
		}
		return list;
	}

	static void write(string file, List<Dictionary<string, string>> list)
	{
		File.WriteAllLines(file, list.Select(row => string.Join("\t", row.Select(kv => kv.Key + "=" + kv.Value))));
	}
}
