/*
 * Parses CSV text into a key to field to value table: ReadLines splits the text into rows of
 * fields, honouring quotes, and Parse takes row 0 as field names and each later row's first cell
 * as its key. GetValue looks a key and field up, logging a warning and returning a marked
 * placeholder string when either is missing. Each parse replaces the whole table.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

// One localisation CSV: the first row names the fields (the first column is the key), each other row is a key's values.
// Values may be quoted ("a, b"), with "" for a quote inside and line breaks kept.
public class CSVTranslator
{
    private Dictionary<string, Dictionary<string, string>> mRows = new Dictionary<string, Dictionary<string, string>>();

    public bool IsNullOrEmpty { get { return mRows.Count == 0; } }

    public void ParseTextAsset(TextAsset asset)
    {
        // A null asset parses as empty text, leaving the table empty.
        Parse(asset != null ? asset.text : null);
    }

    public void ParseCSV(string path)
    {
        Parse(File.ReadAllText(path));
    }

    public string GetValue(string key, string field)
    {
        Dictionary<string, string> row;
        string value;
        if (key == null || !mRows.TryGetValue(key, out row))
        {
            Debug.LogWarning("[CSVTranslator]: Missing key " + key);
            return "#Missing Key " + key + "#";
        }
        if (field == null || !row.TryGetValue(field, out value))
        {
            Debug.LogWarning("[CSVTranslator]: Missing field " + field + " for key " + key);
            return "#Missing Field " + field + "#";
        }
        return value;
    }

    private void Parse(string text)
    {
        mRows.Clear();
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        // A leading byte order mark is dropped so it doesn't end up in the first header name.
        List<List<string>> lines = ReadLines(text.TrimStart('\uFEFF'));
        // A header alone, or no text, leaves the table empty.
        if (lines.Count < 2)
        {
            return;
        }
        List<string> header = lines[0];
        for (int i = 1; i < lines.Count; i++)
        {
            List<string> line = lines[i];
            // Rows with an empty first cell, such as blank lines, are skipped.
            if (line.Count == 0 || string.IsNullOrEmpty(line[0]))
            {
                continue;
            }
            Dictionary<string, string> row = new Dictionary<string, string>();
            // Values beyond the header are dropped and fields a short row lacks are simply absent;
            // names and keys are trimmed, values are not, and a repeated key keeps its last row.
            for (int f = 1; f < header.Count && f < line.Count; f++)
            {
                row[header[f].Trim()] = line[f];
            }
            mRows[line[0].Trim()] = row;
        }
    }

    private static List<List<string>> ReadLines(string text)
    {
        List<List<string>> lines = new List<List<string>>();
        List<string> line = new List<string>();
        StringBuilder value = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                // Inside quotes a doubled quote stands for one: a ""b"" inside quotes reads as a
                // "b".
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                {
                    value.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    value.Append(c);
                }
            }
            else if (c == '"')
            {
                // A quote anywhere in an unquoted field switches to quoted mode; characters before
                // it stay in the value.
                quoted = true;
            }
            else if (c == ',')
            {
                line.Add(value.ToString());
                value.Length = 0;
            }
            else if (c == '\n' || c == '\r')
            {
                // A \r\n pair counts as one break, so Windows line endings don't add empty rows.
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                {
                    i++;
                }
                line.Add(value.ToString());
                value.Length = 0;
                lines.Add(line);
                line = new List<string>();
            }
            else
            {
                value.Append(c);
            }
        }
        // Keeps a last row that has no trailing newline; after a trailing newline both are empty,
        // so no extra row is added.
        if (value.Length > 0 || line.Count > 0)
        {
            line.Add(value.ToString());
            lines.Add(line);
        }
        return lines;
    }
}
