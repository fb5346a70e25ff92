using System;
using System.Collections.Generic;

/// <summary>
/// One record row for display: a cell text per column and its amount (star fill or number).
/// </summary>
public class TrainingResultRow
{
	public DateTime date;
	public List<string> cols = new List<string>();
	public List<float> values = new List<float>();
}
