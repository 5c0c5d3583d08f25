/*
 * Loads a CSV text asset from Resources and returns one dictionary per data row, keyed by the
 * header row's column names. Read and ReadAsset follow the same steps: split lines on any CR/LF
 * pairing, split cells with SPLIT_RE, trim double quotes, turn a literal backslash-n into a
 * newline, and store each cell as an int, else a float, else the string.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class CSVReader : MonoBehaviour
{
	public static string SPLIT_RE = ",";
	/// <summary>
	/// CRLF and LFCR are tried before the single characters, so each pair counts as one break
	/// rather than leaving an empty line between.
	/// </summary>
	private static string LINE_SPLIT_RE = @"\r\n|\n\r|\n|\r";
	private static char[] TRIM_CHARS = { '\"' };

	private class Inst
	{
		internal static readonly CSVReader value = new CSVReader();
	}

	public static CSVReader Instance
	{
		get { return Inst.value; }
	}

	public static List<Dictionary<string, object>> ReadAsset(string file)
	{
		List<Dictionary<string, object>> csvData = new List<Dictionary<string, object>>();

		TextAsset data = Resources.Load(file) as TextAsset;

		var lines = Regex.Split(data.text, LINE_SPLIT_RE);

		if (lines.Length <= 1)
		{
			return csvData;
		}

		var header = Regex.Split(lines[0], SPLIT_RE);
		for (var i = 1; i < lines.Length; i++)
		{
			var values = Regex.Split(lines[i], SPLIT_RE);
			// Skips rows whose first cell is empty, including the empty piece after a trailing
			// newline.
			if (values.Length == 0 || values[0] == string.Empty)
			{
				continue;
			}

			var entry = new Dictionary<string, object>();
			// Cells past the header are dropped and a short row lacks the missing keys; a quoted
			// comma still splits, since quotes are trimmed only after splitting.
			for (var j = 0; j < header.Length && j < values.Length; j++)
			{
				string value = values[j];
				value = value.TrimStart(TRIM_CHARS).TrimEnd(TRIM_CHARS).Replace("\\n", "\n");
				object finalvalue = value;
				int n;
				// "7" becomes int 7, "7.5" becomes float 7.5, and "abc" stays a string.
				if (int.TryParse(value, out n))
				{
					finalvalue = n;
				}
				else
				{
					float f;
					if (float.TryParse(value, out f))
					{
						finalvalue = f;
					}
				}
				entry[header[j]] = finalvalue;
			}
			csvData.Add(entry);
		}
		return csvData;
	}

	public static List<Dictionary<string, object>> Read(string file)
	{
		TextAsset data = Resources.Load(file) as TextAsset;

		string text = data.text;
		List<Dictionary<string, object>> csvData = new List<Dictionary<string, object>>();

		var lines = Regex.Split(text, LINE_SPLIT_RE);

		if (lines.Length <= 1)
		{
			return csvData;
		}

		var header = Regex.Split(lines[0], SPLIT_RE);
		for (var i = 1; i < lines.Length; i++)
		{
			var values = Regex.Split(lines[i], SPLIT_RE);
			if (values.Length == 0 || values[0] == string.Empty)
			{
				continue;
			}

			var entry = new Dictionary<string, object>();
			for (var j = 0; j < header.Length && j < values.Length; j++)
			{
				string value = values[j];
				value = value.TrimStart(TRIM_CHARS).TrimEnd(TRIM_CHARS).Replace("\\n", "\n");
				object finalvalue = value;
				int n;
				if (int.TryParse(value, out n))
				{
					finalvalue = n;
				}
				else
				{
					float f;
					if (float.TryParse(value, out f))
					{
						finalvalue = f;
					}
				}
				entry[header[j]] = finalvalue;
			}
			csvData.Add(entry);
		}
		return csvData;
	}
}
