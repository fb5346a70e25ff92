using System;
using System.Linq;

/// <summary>
/// Pattern study record: every push is at once a dated row ("pattern" = group id), so a save
/// without apply keeps it.
/// </summary>
public class PatternRecord : TrRecord
{
	public PatternRecord(string name) : base(name, "pattern")
	{
	}

	public override void pushTempRecord(DateTime date, string key, string value)
	{
		base.pushTempRecord(date, key, value);
		applyTempRecord();
	}

	public int getCount(int group_id)
	{
		string id = group_id.ToString();
		return rows.Count(row => cell(row, "pattern") == id);
	}
}
