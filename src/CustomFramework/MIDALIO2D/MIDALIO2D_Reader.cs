/*
 * Turns text lines into a map from each key to every value read for it. ParseFromCollection walks
 * the lines as a small state machine. blockKey holds a key line that is still waiting for its "{",
 * and blockValue collects the lines of an open block until "}". A line that fits no form is
 * reported through Debug.LogError with the source from ContextInfo, and parsing goes on with the
 * next line.
 */
namespace CustomFramework.MIDALIO2D
{
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    /// <summary>
    /// Reads what MIDALIO2D_Writer writes: "Key { Value }" on one line, or the key on its own line
    /// followed by "{", the value line(s) and "}". A key that comes again adds another entry to its
    /// list, in file order.
    /// </summary>
    public class MIDALIO2D_Reader
    {
        private bool _isEncrypted;

        /// <param name="isEncrypted">Each line goes through Ecryptor_J2D.Decrypt before it is parsed.</param>
        public MIDALIO2D_Reader(bool isEncrypted)
        {
            _isEncrypted = isEncrypted;
        }

        public Dictionary<string, List<MIDALIO2D_Data>> ParseFromFile(string fullFilePath)
        {
            return ParseFromCollection(File.ReadAllLines(fullFilePath), new ContextInfo(fullFilePath));
        }

        public Dictionary<string, List<MIDALIO2D_Data>> ParseFromCollection(IEnumerable<string> lines, ContextInfo context)
        {
            Dictionary<string, List<MIDALIO2D_Data>> result = new Dictionary<string, List<MIDALIO2D_Data>>();
            string blockKey = null;
            List<string> blockValue = null;
            int lineNumber = 0;
            foreach (string rawLine in lines)
            {
                lineNumber++;
                // Decryption comes before Trim and the blank check, so a line is judged by its
                // decrypted text; lineNumber still counts the blank lines that are skipped.
                string line = (_isEncrypted ? Ecryptor_J2D.Decrypt(rawLine) : rawLine).Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                if (blockValue != null)
                {
                    if (line == "}")
                    {
                        // Value lines are joined with newlines after each was trimmed, so
                        // indentation is lost; a line that reads just "}" always ends the block,
                        // even if earlier value lines held a "{".
                        AddEntry(result, blockKey, string.Join("\n", blockValue));
                        blockKey = null;
                        blockValue = null;
                    }
                    else
                    {
                        blockValue.Add(line);
                    }
                    continue;
                }

                if (blockKey != null)
                {
                    if (line == "{")
                    {
                        blockValue = new List<string>();
                        continue;
                    }
                    // A key that is not followed by "{" is reported and dropped, and the current
                    // line is then parsed on its own.
                    LogInvalidLine(context, lineNumber - 1);
                    blockKey = null;
                }

                int open = line.IndexOf('{');
                if (open > 0 && line.EndsWith("}"))
                {
                    // Example: "Speed { 4.5 }" has open 6 and length 13, so Substring(7, 5) gives
                    // " 4.5 ", which is trimmed to "4.5" under the key "Speed".
                    AddEntry(result, line.Substring(0, open).Trim(), line.Substring(open + 1, line.Length - open - 2).Trim());
                }
                else if (open < 0 && !line.Contains("}"))
                {
                    blockKey = line;
                }
                else
                {
                    // This branch catches a line that starts with "{", a line such as "Key {"
                    // whose "{" is not closed on the same line, and a "}" with no "{".
                    LogInvalidLine(context, lineNumber);
                }
            }

            // A key or an unclosed block left at the end is reported against the last line, and
            // the value lines of an unclosed block are dropped.
            if (blockKey != null)
            {
                LogInvalidLine(context, lineNumber);
            }
            return result;
        }

        private static void AddEntry(Dictionary<string, List<MIDALIO2D_Data>> result, string key, string value)
        {
            if (!result.TryGetValue(key, out List<MIDALIO2D_Data> entries))
            {
                entries = new List<MIDALIO2D_Data>();
                result.Add(key, entries);
            }
            entries.Add(new MIDALIO2D_Data(key, value));
        }

        private static void LogInvalidLine(ContextInfo context, int lineNumber)
        {
            Debug.LogError("Could not parse line " + lineNumber + " of " + context.FilePath);
        }

        /// <summary>
        /// Names the source of the lines in error messages.
        /// </summary>
        public class ContextInfo
        {
            public string FilePath;

            public ContextInfo(string filePath)
            {
                FilePath = filePath;
            }
        }
    }
}
