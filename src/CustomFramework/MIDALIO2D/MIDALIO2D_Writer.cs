/*
 * Writes a collection of key/value entries to a text file, one formatted block per entry in the
 * collection's enumeration order. The block layout is chosen by _dataStyle.
 */
namespace CustomFramework.MIDALIO2D
{
    using System.Collections.Generic;
    using UnityEngine;
    using System.IO;

    public class MIDALIO2D_Writer
    {
        private EDataStyle _dataStyle;

        public MIDALIO2D_Writer()
        {

        }

        public void WriteToFile(string fullFilePath, ICollection<MIDALIO2D_Data> data)
        {
            List<string> lines = new List<string>();
            foreach (MIDALIO2D_Data item in data)
            {
                lines.Add(GetFormattedLine(item));
            }
            File.WriteAllLines(fullFilePath, lines);
        }

        private string GetFormattedLine(MIDALIO2D_Data data)
        {
            switch (_dataStyle)
            {
                // For key "jump" and value "KeyCode.Space" this gives "jump { KeyCode.Space }"
                // plus a newline, and WriteAllLines adds its own line terminator after it.
                case EDataStyle.SameLine: return data.Key + " { " + data.Value + " }\n";
                case EDataStyle.CSharp: return data.Key + "\n{\n\t" + data.Value + "\n}\n";
            }
            // Reached only by enum values without a case; the entry is then written as an empty
            // string.
            Debug.LogError(string.Format("Unknown enum: {0}", _dataStyle));
            return "";
        }

        public enum EDataStyle
        {
            SameLine,
            CSharp
        }
    }
}
