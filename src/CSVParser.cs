/*
 * Streams CSV text to caller-supplied callbacks instead of building a table: each record goes
 * whole to the line callback, then field by field to the column callback, then to the line-end
 * callback. A record with an odd quote count is joined with the following physical lines, and
 * commas inside quoted fields are rejoined after splitting.
 */
using UnityEngine;
using System.IO;
using System;

public class CSVParser
{
	public delegate void Event_OnReadLine (int row_idx, string line);

	public delegate bool Event_OnReadColumn (int row_idx, int col_idx, string col);

	public delegate void Event_OnLineEnd (int row_idx);

	/// <summary>
	/// When above zero, caps how many fields per record reach the column callback; zero or less
	/// means no cap.
	/// </summary>
	public int max_cols;
	/// <summary>
	/// Skipped records still advance the row index, so with the default of 1 the first reported row
	/// is 1.
	/// </summary>
	public int skip_lines = 1;

	private Event_OnReadLine onLine;
	private Event_OnLineEnd onLineEnd;
	private Event_OnReadColumn onColumn;
	
	public CSVParser(Event_OnReadLine onReadLine, Event_OnLineEnd onLineEnd , Event_OnReadColumn onReadCol)
	{
		this.onLine = onReadLine;
		this.onLineEnd = onLineEnd;
		this.onColumn = onReadCol;
	}

	public void ParseFromTextAsset(string file_path, bool unload_res = true)
	{
		TextAsset textAsset = Resources.Load(file_path, typeof(TextAsset)) as TextAsset;
		ParseFromTextAsset(textAsset, unload_res);
	}

	// TextAsset의 csv 파일을 읽어서 Parse한다.
	public void ParseFromTextAsset(TextAsset csv_file, bool unload_res = true)
	{
		this.Parse (csv_file.text);
		if (unload_res)
			Resources.UnloadAsset (csv_file);

	} 

	public void Parse(string csv_text)
	{
		TextReader r = new StringReader(csv_text);
		Parse(r, true);
	} 
	
	/// <summary>
	/// Parses the specified TextReader.
	/// </summary>
	/// <param name="r"> A programmatically readable textReader. </param>
	/// <param name="auto_close"> autoClose. </param>
	public void Parse(TextReader r, bool auto_close = true)
	{
		int	line_idx = 0;
		string line = string.Empty;
		bool is_read_quotation = false;

		while(true)
		{
			line = r.ReadLine();
			if (line == null)
				break;
			if(line_idx < skip_lines)
			{
				++line_idx;
				continue;
			}
			// An odd number of quotes leaves a quoted field open: it goes on in the next line.
			while (line.Split('"').Length % 2 == 0) {
				string next = r.ReadLine();
				if (next == null)
					break;
				line = line + "\n" + next;
			}

			// NOTE : Event : OnReadLine
			if (onLine != null)
				this.onLine(line_idx, line); 

			string [] cols = line.Split(new char[]{','});
			int col_idx = 0;
			bool is_break = false;

			string last_col = string.Empty;
			foreach(var l in cols) 
			{
				if (max_cols > 0 && col_idx >= max_cols)
					break;
				// NOTE : "" 에 대한 파싱
				if (is_read_quotation) {
					if (l.EndsWith("\"")) {
						is_read_quotation = false;
						last_col = last_col + "," + l.Substring (0, l.Length - 1);
					} else {
						last_col = last_col + "," + l;
						continue;
					}
				} else {
					if (l.StartsWith ("\"")) {
						if (l.Length > 1 && l.EndsWith ("\"")) {
						// NOTE : CASE : "123"
							last_col = l.Substring (1, l.Length - 2);
						
						} else {
						// NOTE : CASE : "12
							is_read_quotation = true;
							last_col = l.Substring (1, l.Length - 1);
							continue;

						}
					} else {
						last_col = l;
					}
				}
				// A doubled quote inside a field stands for one literal quote.
				if (last_col.Contains("\"\"")) {
					last_col = convertDoubleQuote(last_col);
				}
				// Returning false ends the whole parse, though the line-end callback still runs
				// for this record first.
				if (onColumn != null && this.onColumn (line_idx, col_idx, last_col) == false)
				{
					is_break = true;
					break;
				}

				++col_idx;
			}

			if (onLineEnd != null)
				this.onLineEnd (line_idx);

			++line_idx;
			if (is_break)
				break;
		}

		if (auto_close)
			r.Close();
	}

	/// <summary>
	/// Drops a quote that directly follows a kept one and resets the tracker, so a""b becomes a"b
	/// and four quotes in a row become two.
	/// </summary>
	private string convertDoubleQuote(string source) {
		string retText = string.Empty;

		char pre_Ch = '\0';
		char ch;
		for (int i = 0; i < source.Length; i++) {
			ch = source [i];
			if ((pre_Ch == '"') && (ch == '"')) {
				pre_Ch = '\0';
				continue;
			} else {
				pre_Ch = ch;
			}
			retText += ch;
		}

		return retText;
	}
}
