// Stand-in for the Kingdee Order100 client SDK: Kingdee.Order100.SDK.Parser (CSV report files to objects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Kingdee.Order100.SDK.Parser
{
    // Lines starting with '#' and empty lines are skipped; the first other line names the columns; a column fills the
    // property of the same name (case and '_' ignored). Fields may be quoted ("a,b", "" for a quote).
    public class KisCsvParser
    {
        public List<T> ParseListByFile<T>(string filePath) where T : new()
        {
            var result = new List<T>();
            string[] header = null;
            foreach (string line in File.ReadLines(filePath, Encoding.UTF8))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                var fields = Split(line);
                if (header == null) { header = fields.Select(Key).ToArray(); continue; }
                var item = new T();
                foreach (var p in typeof(T).GetProperties().Where(p => p.CanWrite && p.PropertyType == typeof(string)))
                {
                    int i = Array.IndexOf(header, Key(p.Name));
                    if (i >= 0 && i < fields.Count) p.SetValue(item, fields[i], null);
                }
                result.Add(item);
            }
            return result;
        }

        private static string Key(string name)
        {
            return name.Replace("_", "").Trim().ToLowerInvariant();
        }

        private static List<string> Split(string line)
        {
            var fields = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
                else if (c == '"') quoted = !quoted;
                else if (c == ',' && !quoted) { fields.Add(sb.ToString().Trim()); sb.Clear(); }
                else sb.Append(c);
            }
            fields.Add(sb.ToString().Trim());
            return fields;
        }
    }
}
