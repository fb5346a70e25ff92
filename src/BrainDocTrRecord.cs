using System.Collections.Generic;

/// <summary>
/// Brain check-up record: the listening memory drill and the three English tests (lv1..lv3) of one
/// check-up form a row.
/// </summary>
public class BrainDocTrRecord : TrRecord
{
	/// <summary>
	/// Typed view of a check-up's values.
	/// </summary>
	public class Item
	{
		readonly Dictionary<string, string> values;

		public Item(Dictionary<string, string> values)
		{
			this.values = values;
		}

		public TrainingRank lv1 { get { return rankOf(cell(values, "lv1")); } }
		public TrainingRank lv2 { get { return rankOf(cell(values, "lv2")); } }
		public TrainingRank lv3 { get { return rankOf(cell(values, "lv3")); } }
		public TrainingRank eng_remember { get { return rankOf(cell(values, "eng_remember")); } }
		public TrainingRank speed_jp { get { return rankOf(cell(values, "speed_jp")); } }
		public TrainingRank speed_en { get { return rankOf(cell(values, "speed_en")); } }
		public int read_per_min_en { get { return intOf(cell(values, "read_per_min_en")); } }

		// The three English tests are listening tests; their mean is the listening rank.
		public TrainingRank getListenRank()
		{
			return average(lv1, lv2, lv3);
		}

		public void reset()
		{
			values.Clear();
		}
	}

	public BrainDocTrRecord() : base("braindoc", "listening", "eng_remember", "lv1", "lv2", "lv3")
	{
	}

	public Item getTempRecord()
	{
		return new Item(temp);
	}

	// The reading speed of the oldest check-up, 0 before the first one.
	public int getFirstReadSpeed()
	{
		return rows.Count > 0 ? new Item(rows[rows.Count - 1]).read_per_min_en : 0;
	}

	protected override string valueOf(Dictionary<string, string> row, string key)
	{
		return key == "listening" ? new Item(row).getListenRank().ToString() : base.valueOf(row, key);
	}
}
