/*
 * Checks that CSVParser keeps a quoted field's newline and comma in one value, and that the header
 * line adds no row.
 */
using System.Collections.Generic;
using Xunit;

public class CSVParserTests
{
	[Fact]
	public void QuotedFieldGoesOnInTheNextLine()
	{
		var rows = new List<List<string>>();
		new CSVParser((i, line) => rows.Add(new List<string>()), null, (i, c, v) => { rows[rows.Count - 1].Add(v); return true; })
			.Parse("id,text,n\n1,\"two\nlines, one field\",3\n4,b,5\n");
		Assert.Equal(new[] { "1", "two\nlines, one field", "3" }, rows[0]);
		Assert.Equal(new[] { "4", "b", "5" }, rows[1]);
	}
}
