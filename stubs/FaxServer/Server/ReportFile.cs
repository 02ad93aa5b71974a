// Stand-in fax server: writes a report's rows as a file of the asked format (CSV, a zip archive
// holding the CSV, a spreadsheet in the Excel 2003 XML format, or a one-font PDF).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using LANDETRO.FaxMaker.Settings;

namespace FaxServer
{
    public static class ReportFile
    {
        public static byte[] Write(ReportExportFormat format, string name, string title, IList<string[]> rows)
        {
            switch (format)
            {
                case ReportExportFormat.CSV: return Encoding.UTF8.GetBytes(Csv(rows));
                case ReportExportFormat.CSVGZip: return Zip(Helper.GetAttachmentName(ReportExportFormat.CSV, name), Encoding.UTF8.GetBytes(Csv(rows)));
                case ReportExportFormat.Excel: return Encoding.UTF8.GetBytes(Spreadsheet(title, rows));
                default: return Pdf(title, rows);
            }
        }

        private static string Csv(IList<string[]> rows)
        {
            return string.Concat(rows.Select(row => string.Join(",", row.Select(CsvField)) + "\r\n"));
        }

        private static string CsvField(string value)
        {
            value = value ?? string.Empty;
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private static byte[] Zip(string entryName, byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var zip = new ZipArchive(output, ZipArchiveMode.Create))
                using (Stream entry = zip.CreateEntry(entryName).Open())
                {
                    entry.Write(data, 0, data.Length);
                }

                return output.ToArray();
            }
        }

        private static string Spreadsheet(string title, IList<string[]> rows)
        {
            var xml = new StringBuilder("<?xml version=\"1.0\"?>\n<?mso-application progid=\"Excel.Sheet\"?>\n");
            xml.Append("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">\n");
            xml.Append("<Worksheet ss:Name=\"Report\"><Table>\n");
            foreach (string[] row in new[] { new[] { title } }.Concat(rows))
            {
                xml.Append("<Row>");
                foreach (string cell in row)
                {
                    xml.Append("<Cell><Data ss:Type=\"String\">").Append(SecurityElement.Escape(cell ?? string.Empty)).Append("</Data></Cell>");
                }

                xml.Append("</Row>\n");
            }

            return xml.Append("</Table></Worksheet>\n</Workbook>\n").ToString();
        }

        /// <summary>
        /// An A4 PDF in Courier, the title and then one line a row in aligned columns, 80 lines a page.
        /// </summary>
        private static byte[] Pdf(string title, IList<string[]> rows)
        {
            const int linesPerPage = 80;
            int[] widths = Enumerable.Range(0, rows.Max(r => r.Length)).Select(i => rows.Max(r => i < r.Length ? (r[i] ?? string.Empty).Length : 0)).ToArray();
            List<string> lines = new[] { title, string.Empty }.Concat(rows.Select(r => string.Join("  ", r.Select((cell, i) => (cell ?? string.Empty).PadRight(widths[i]))).TrimEnd())).ToList();
            int pages = (lines.Count + linesPerPage - 1) / linesPerPage;

            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(0, pages).Select(p => (4 + 2 * p) + " 0 R")) + "] /Count " + pages + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>"
            };
            for (int p = 0; p < pages; p++)
            {
                string text = "BT /F1 7 Tf 9 TL 36 815 Td\n" + string.Concat(lines.Skip(p * linesPerPage).Take(linesPerPage).Select(l => "(" + PdfText(l) + ") '\n")) + "ET";
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream");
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
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }

            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.GetEncoding(28591).GetBytes(pdf.ToString());
        }

        /// <summary>
        /// The text as a PDF string of Latin-1 characters: others become '?', and \ ( ) are escaped.
        /// </summary>
        private static string PdfText(string text)
        {
            return new string(text.Select(c => c > 255 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        }
    }
}
