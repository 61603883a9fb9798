// Stand-in for DevExpress reporting (XtraReport, JsonDataSource), which no registry serves here: a plain report
// writer. The layout (.repx) names a title, the fields and the tables to print; the JSON data source holds one
// record per report section. PDF is written with PdfSharpCore, .xlsx with MiniExcel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using DevExpress.DataAccess.Json;
using MiniExcelLibs;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace DevExpress.DataAccess.Json
{
    public class CustomJsonSource(string json)
    {
        public string Json { get; } = json;
    }

    public class JsonDataSource
    {
        public CustomJsonSource? JsonSource { get; set; }

        /// <summary>The records of the source: the items of its array, or the one object it holds.</summary>
        public IReadOnlyList<JsonElement> Records { get; private set; } = [];

        public void Fill()
        {
            var root = JsonDocument.Parse(JsonSource?.Json ?? "[]").RootElement;
            Records = root.ValueKind == JsonValueKind.Array ? root.EnumerateArray().ToList() : [root];
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        private XElement layout = new("Report");

        public object? DataSource { get; set; }

        /// <summary>
        /// This stub ignores throwOnError, so XDocument.Load throws on malformed XML whatever its
        /// value. DevExpress uses the flag to choose whether a layout error throws.
        /// </summary>
        public void LoadLayoutFromXml(Stream stream, bool throwOnError) => layout = XDocument.Load(stream).Root!;

        public Task ExportToPdfAsync(Stream stream)
        {
            var document = new PdfDocument();
            var pages = new PdfPages(document);
            foreach (var section in Sections())
            {
                pages.NewPage();
                foreach (var (text, isCaption) in section)
                {
                    pages.Row(text, isCaption);
                }
            }
            if (document.PageCount == 0)
            {
                // A report with no records is a document too: one empty page.
                pages.NewPage();
            }
            document.Save(stream, false);
            return Task.CompletedTask;
        }

        public Task ExportToXlsxAsync(Stream stream)
        {
            var lines = Sections().SelectMany(section => section.Append((Cells: new List<string>(), IsCaption: false))).Select(line => line.Cells).ToList();
            var width = lines.Select(line => line.Count).DefaultIfEmpty(0).Max();
            var rows = lines.Select(line => Enumerable.Range(0, width)
                .ToDictionary(column => $"C{column}", column => column < line.Count ? Cell(line[column]) : (object?)null)).ToList();
            return stream.SaveAsAsync(rows, printHeader: false, sheetName: layout.Attribute("Sheet")?.Value ?? "Report");
        }

        private static object? Cell(string text) => double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number) ? number : text;

        /// <summary>Each record laid out by the layout: lines of cells, captions marked.</summary>
        private IEnumerable<List<(List<string> Cells, bool IsCaption)>> Sections() =>
            ((DataSource as JsonDataSource)?.Records ?? []).Select(record =>
            {
                var lines = new List<(List<string>, bool)> { ([layout.Attribute("Title")?.Value ?? string.Empty], true) };
                foreach (var part in layout.Elements())
                {
                    if (part.Name == "Field")
                    {
                        lines.Add(([Caption(part), Text(record, part.Attribute("Name")!.Value)], false));
                        continue;
                    }
                    var columns = part.Elements("Column").ToList();
                    if (part.Attribute("Caption") is { } caption)
                    {
                        lines.Add(([caption.Value], true));
                    }
                    lines.Add((columns.Select(Caption).ToList(), true));
                    if (record.TryGetProperty(part.Attribute("Source")!.Value, out var items))
                    {
                        lines.AddRange(items.EnumerateArray().Select(item => (columns.Select(column => Text(item, column.Attribute("Field")!.Value)).ToList(), false)));
                    }
                }
                return lines;
            });

        private static string Caption(XElement part) => part.Attribute("Caption")?.Value ?? string.Empty;

        private static string Text(JsonElement item, string field) =>
            !item.TryGetProperty(field, out var value) ? string.Empty
            : value.ValueKind == JsonValueKind.String ? value.GetString()!
            : value.ValueKind == JsonValueKind.Number ? value.GetDouble().ToString(System.Globalization.CultureInfo.InvariantCulture)
            : value.GetRawText();

        /// <summary>Writes rows of cells down landscape A4 pages, starting a page where one is full.</summary>
        private sealed class PdfPages(PdfDocument document)
        {
            private const double Margin = 30;
            private readonly XFont font = new("DejaVu Sans", 7, XFontStyle.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
            private readonly XFont bold = new("DejaVu Sans", 7, XFontStyle.Bold, new XPdfFontOptions(PdfFontEncoding.Unicode));
            private XGraphics? graphics;
            private PdfPage? page;
            private double top;

            public void NewPage()
            {
                graphics?.Dispose();
                page = document.AddPage();
                page.Orientation = PdfSharpCore.PageOrientation.Landscape;
                graphics = XGraphics.FromPdfPage(page);
                top = Margin;
            }

            public void Row(List<string> cells, bool isCaption)
            {
                var face = isCaption ? bold : font;
                var width = (page!.Width - 2 * Margin) / Math.Max(cells.Count, 1);
                var wrapped = cells.Select(cell => Wrap(cell, face, cells.Count == 1 ? page.Width - 2 * Margin : width - 4)).ToList();
                var height = face.GetHeight() * (wrapped.Select(lines => lines.Count).DefaultIfEmpty(1).Max() + 0.4);
                if (top + height > page.Height - Margin)
                {
                    NewPage();
                }
                for (var i = 0; i < wrapped.Count; i++)
                {
                    for (var line = 0; line < wrapped[i].Count; line++)
                    {
                        graphics!.DrawString(wrapped[i][line], face, XBrushes.Black, Margin + i * width, top + line * face.GetHeight(), XStringFormats.TopLeft);
                    }
                }
                top += height;
            }

            private List<string> Wrap(string text, XFont face, double width)
            {
                var lines = new List<string> { string.Empty };
                foreach (var word in text.Split(' '))
                {
                    var joined = lines[^1].Length == 0 ? word : $"{lines[^1]} {word}";
                    if (lines[^1].Length > 0 && graphics!.MeasureString(joined, face).Width > width)
                    {
                        lines.Add(word);
                    }
                    else
                    {
                        lines[^1] = joined;
                    }
                    // A word wider than the column breaks inside it.
                    while (lines[^1].Length > 1 && graphics!.MeasureString(lines[^1], face).Width > width)
                    {
                        var cut = lines[^1].Length - 1;
                        while (cut > 1 && graphics.MeasureString(lines[^1][..cut], face).Width > width)
                        {
                            cut--;
                        }
                        lines.Add(lines[^1][cut..]);
                        lines[^2] = lines[^2][..cut];
                    }
                }
                return lines;
            }
        }
    }
}
