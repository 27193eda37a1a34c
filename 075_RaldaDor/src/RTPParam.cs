using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Text;

namespace RaldaDor
{
    /// <summary>
    /// Expands the parameter lines of a web session rule (one parameter row a line) before the session runs.
    /// A line holding a source tag stands for as many rows as its source gives; the text before the tag is kept
    /// in front of each row (e.g. "user=&lt;CSV&gt;users.csv" gives "user=alice,secret", "user=bob,pw2"):
    /// <list type="bullet">
    /// <item>&lt;FILE&gt;path: one row per non-empty line of the text file;</item>
    /// <item>&lt;CSV&gt;path: one row per record of the CSV file, its fields unquoted and joined by commas;</item>
    /// <item>&lt;ODBC&gt;connection string|query: one row per row that the query returns, its columns joined by commas.</item>
    /// </list>
    /// Other lines are kept as they are.
    /// </summary>
    public static class RTPParam
    {
        public const string FILE = "<FILE>";
        public const string CSV = "<CSV>";
        public const string ODBC = "<ODBC>";

        public static List<string> Parse(List<string> parameters)
        {
            var result = new List<string>();
            foreach (var line in parameters)
            {
                string tag = new[] { FILE, CSV, ODBC }.FirstOrDefault(t => line.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0);
                if (tag == null)
                {
                    result.Add(line);
                    continue;
                }
                int at = line.IndexOf(tag, StringComparison.OrdinalIgnoreCase);
                string prefix = line.Substring(0, at);
                string source = line.Substring(at + tag.Length).Trim();
                IEnumerable<string> rows;
                if (tag == FILE)
                    rows = File.ReadAllLines(source).Select(l => l.Trim()).Where(l => l.Length > 0);
                else if (tag == CSV)
                    rows = ReadCsv(File.ReadAllText(source)).Where(r => r.Any(f => f.Length > 0)).Select(r => string.Join(",", r));
                else
                    rows = ReadOdbc(source);
                result.AddRange(rows.Select(r => prefix + r));
            }
            return result;
        }

        // Records of a CSV text: fields split at commas, double-quoted fields may hold commas, quotes ("") and line breaks.
        private static List<List<string>> ReadCsv(string text)
        {
            var records = new List<List<string>>();
            var record = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else field.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { record.Add(field.ToString().Trim()); field.Clear(); }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    record.Add(field.ToString().Trim()); field.Clear();
                    records.Add(record);
                    record = new List<string>();
                }
                else field.Append(c);
            }
            if (field.Length > 0 || record.Count > 0)
            {
                record.Add(field.ToString().Trim());
                records.Add(record);
            }
            return records;
        }

        private static List<string> ReadOdbc(string source)
        {
            int bar = source.LastIndexOf('|');
            if (bar < 0)
                throw new ArgumentException(string.Format("ODBC parameter '{0}' needs a connection string and a query separated by '|'", source));
            var rows = new List<string>();
            using (var connection = new OdbcConnection(source.Substring(0, bar)))
            using (var command = new OdbcCommand(source.Substring(bar + 1), connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var values = new string[reader.FieldCount];
                        for (int i = 0; i < reader.FieldCount; i++)
                            values[i] = Convert.ToString(reader.GetValue(i)).Trim();
                        rows.Add(string.Join(",", values));
                    }
                }
            }
            return rows;
        }
    }
}
