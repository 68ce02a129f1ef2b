using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Common
{
    /// <summary>
    /// INI文件读写: "[section]" lines and "key=value" lines under them.
    /// </summary>
    public static class INIHelper
    {
        public static void Write(string section, string key, string value, string path)
        {
            List<string> lines = File.Exists(path) ? File.ReadAllLines(path, Encoding.UTF8).ToList() : new List<string>();
            // The section name must match exactly, apart from surrounding whitespace.
            int start = lines.FindIndex(l => l.Trim() == "[" + section + "]");
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            else
            {
                // A section ends at the next line starting with "[", or at the end of the file.
                int end = lines.FindIndex(start + 1, l => l.Trim().StartsWith("["));
                if (end < 0) end = lines.Count;
                int at = lines.FindIndex(start + 1, end - start - 1, l => l.Split('=')[0].Trim() == key);
                // Inserting at end keeps the new key inside its section, ahead of the next header.
                if (at < 0) lines.Insert(end, key + "=" + value);
                else lines[at] = key + "=" + value;
            }
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }

        /// <summary>
        /// The value, or "" when the file, section or key is missing.
        /// </summary>
        public static string Read(string section, string key, string path)
        {
            if (!File.Exists(path)) return "";
            string current = null;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string l = line.Trim();
                if (l.StartsWith("[") && l.EndsWith("]")) current = l.Substring(1, l.Length - 2);
                else if (current == section && l.Contains("=") && l.Split('=')[0].Trim() == key) return l.Substring(l.IndexOf('=') + 1).Trim();
            }
            return "";
        }
    }
}
