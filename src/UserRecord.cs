/*
 * Fills the record's one row from UserData.instance's current level, rank name, brain and counts,
 * dated now, on every load, instead of reading the record file.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The TOTAL tab's record: one row, the user's current totals.
/// </summary>
public class UserRecord : TrRecord
{
	public UserRecord() : base("user", "level", "rank_name", "brain", "correct_count", "remember_count")
	{
	}

	public override void load()
	{
		var u = UserData.instance;
		var row = new Dictionary<string, string>();
		row["date"] = DateTimeUtils.DateTimeToStr(DateTime.Now);
		row["level"] = u.level.ToString();
		row["rank_name"] = u.getUserRankName();
		row["brain"] = u.brain.ToString();
		row["correct_count"] = u.correct_count.ToString();
		row["remember_count"] = u.remember_count.ToString();
		// Any rows held before are dropped, and the temp file is not read here.
		rows = new List<Dictionary<string, string>> { row };
	}
}
