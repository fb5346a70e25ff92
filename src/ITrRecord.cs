using System;

/// <summary>
/// A per-device training record: pushes collect into a temp record, applying turns it into a new
/// dated row.
/// </summary>
public interface ITrRecord
{
	void load();
	void save();
	void pushTempRecord(DateTime date, string key, string value);
	void pushTempRecord(DateTime date, string key, params TrainingRank[] ranks);
	void saveTempRecord();
	void applyTempRecord();
	int getRecordItemCount();
	TrainingResultRow getRecordRow(int index);
}
