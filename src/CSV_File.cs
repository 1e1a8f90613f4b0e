using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// In-memory table of string rows, with an optional header, that is written to and read from
/// delimited text files. Values are joined and split on the separator with no quoting or escaping,
/// so a value containing the separator comes back as extra columns. When set, PreHeaderData is
/// written as a line before the header, and LoadFromFile does not treat it specially.
/// </summary>
public class CSV_File
{
    private string[] _header;
    private List<string[]> _data;
    public string PreHeaderData;

    public CSV_File(params string[] header)
    {
        _header = header;
        _data = new List<string[]>();
    }

    public int GetLineCount()
    {
        return _data.Count;
    }

    public string[] GetLineAt(int i)
    {
        return _data[i];
    }

    public int GetIndexOfColumnByName(string name)
    {
        if(_header != null)
        {
            for (int i = 0; i < _header.Length; i++)
            {
                if (_header[i] == name)
                {
                    return i;
                }
            }
        }
        // Returns -1 when the name is absent or no header was given. Matching is exact and
        // case-sensitive, and the first match wins.
        return -1;
    }

    public void AddLine(params string[] line)
    {
        _data.Add(line);
    }

    public void WriteToFile(string filePath, string separator, bool includeHeader)
    {
        List<string> lines = new List<string>();

        if (!string.IsNullOrEmpty(PreHeaderData))
        {
            lines.Add(PreHeaderData);
        }

        if (includeHeader)
        {
            lines.Add(CreateCsvLine(_header, separator));
        }
        for (int i = 0; i < _data.Count; i++)
        {
            lines.Add(CreateCsvLine(_data[i], separator));
        }

        File.WriteAllLines(filePath, lines);
    }

    private string CreateCsvLine(string[] data, string separator)
    {
        string s = "";
        for (int i = 0; i < data.Length; i++)
        {
            s += data[i];
            // Example: {"a","b","c"} with "," gives "a,b,c"; an empty array gives an empty string.
            if (i != data.Length - 1)
                s += separator;
        }
        return s;
    }

    public static CSV_File LoadFromFile(string filePath, char seperator, bool hasHeader)
    {
        // Returns null when the file does not exist.
        if (File.Exists(filePath))
        {
            char[] separators = new char[1] { seperator };
            string[] allLines = File.ReadAllLines(filePath);
            int lineIndex = 0;
            CSV_File csvFile = null;
            // An empty file read with hasHeader falls to the else branch and yields an empty
            // header and no rows.
            if (hasHeader && allLines.Length > 0)
            {
                csvFile = new CSV_File(allLines[0].Split(separators));
                lineIndex++;
            }
            else
            {
                csvFile = new CSV_File();
            }
            while (lineIndex < allLines.Length)
            {
                string[] line = allLines[lineIndex].Split(separators);
                csvFile.AddLine(line);
                lineIndex++;
            }
            return csvFile;
        }
        return null;
    }
}
