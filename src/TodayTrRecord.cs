using System;
using System.Collections.Generic;

/// <summary>
/// Today's training record: a row per daily run, found again by date for the study-again offers.
/// </summary>
public class TodayTrRecord : TrRecord
{
	public class Item
	{
		readonly Dictionary<string, string> values;

		public Item(Dictionary<string, string> values)
		{
			this.values = values;
		}

		public DateTime date { get { return DateTimeUtils.DateTimeFromString(cell(values, "date")); } }
		public int level { get { return intOf(cell(values, "level")); } }

		public void reset()
		{
			values.Clear();
		}
	}

	public TodayTrRecord() : base("today", "level", "rank", "correct_cnt", "total_cnt")
	{
	}

	public Item getTempRecord()
	{
		return new Item(temp);
	}

	/// <summary>
	/// The newest row dated from the day of from to the day of to, or null.
	/// </summary>
	public Item find(DateTime from, DateTime to)
	{
		foreach (var row in rows)
		{
			var item = new Item(row);
			if (item.date.Date >= from.Date && item.date.Date <= to.Date) return item;
		}
		return null;
	}
}
