// Stand-in for the ReportViewer local report engine (no renderer for RDL is served for net48): it renders no layout.
// Render("PDF") writes the report definition's plain text boxes (header, body, footer; expressions left out) and then
// each data source's rows as text lines on Letter pages of a PDF; other formats are refused.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Microsoft.Reporting.WinForms
{
    public class ReportDataSource
    {
        public ReportDataSource(string name, object value) { Name = name; Value = value; }
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class LocalReport
    {
        XmlDocument definition;

        public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();

        public void LoadReportDefinition(TextReader reader)
        {
            definition = new XmlDocument();
            definition.Load(reader);
        }

        public byte[] Render(string format)
        {
            if (definition == null)
                throw new InvalidOperationException("The report definition has not been loaded");
            if (String.Compare(format, "PDF", true) != 0)
                throw new NotSupportedException("This report renderer writes PDF only, not " + format);

            var lines = new List<string>();
            foreach (XmlNode box in definition.SelectNodes("//*[local-name()='Textbox']"))
            {
                string text = String.Concat(box.SelectNodes(".//*[local-name()='TextRun']/*[local-name()='Value']").Cast<XmlNode>().Select(v => v.InnerText));
                if (!text.StartsWith("=") && text.Trim().Length > 0)
                    lines.Add(text);
            }
            foreach (ReportDataSource ds in DataSources)
            {
                // Only DataTable values are written, so lists of objects, which the real engine
                // also binds, are skipped without an error, and each table is written whether or
                // not the report definition refers to its name.
                DataTable table = ds.Value as DataTable;
                if (table == null)
                    continue;
                lines.Add(String.Empty);
                lines.Add(ds.Name);
                lines.Add(String.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow row in table.Rows)
                    lines.Add(String.Join(" | ", row.ItemArray.Select(v => Convert.ToString(v))));
            }
            return Pdf(lines);
        }

        // A PDF of text lines, 60 to a page, in Helvetica.
        static byte[] Pdf(List<string> lines)
        {
            var pages = new List<List<string>>();
            for (int i = 0; i < Math.Max(lines.Count, 1); i += 60)
                pages.Add(lines.Skip(i).Take(60).ToList());

            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + String.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            };
            foreach (var page in pages)
            {
                var content = new StringBuilder("BT /F1 10 Tf 12 TL 40 760 Td\n");
                foreach (string line in page)
                    content.Append("(").Append(Escape(line)).Append(") Tj T*\n");
                content.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        static string Escape(string text)
        {
            var sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '(' || c == ')' || c == '\\') sb.Append('\\').Append(c);
                else if (c >= 160 && c <= 255) sb.Append('\\').Append(Convert.ToString(c, 8));
                else if (c < 32 || c > 126) sb.Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
