// Stand-in for the app's REST server: PDFs of documents and reports (a small PDF 1.4 writer: Courier text on
// A4 landscape pages) and the CSV the report Excel routes answer, both from the stored data.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace LorroTix.Server;

public static class Pdf
{
    const int LinesPerPage = 62;

    public static byte[] Write(IList<string> lines)
    {
        var pages = lines.Chunk(LinesPerPage).DefaultIfEmpty(new[] { "" }).ToList();
        var objs = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((_, i) => $"{4 + 2 * i} 0 R"))}] /Count {pages.Count} >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>",
        };
        foreach (var (page, i) in pages.Select((p, i) => (p, i)))
        {
            var text = new StringBuilder("BT /F1 7 Tf 8.5 TL 28 570 Td\n");
            foreach (var l in page) text.Append('(').Append(Escape(l)).Append(") Tj T*\n");
            text.Append("ET");
            objs.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 842 595] /Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
            objs.Add($"<< /Length {text.Length} >>\nstream\n{text}\nendstream");
        }
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objs.Count; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objs.Count + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objs.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }

    // One byte per character (Latin-1), so lengths and offsets count characters.
    static string Escape(string s) => string.Concat((s ?? "").Select(ch => ch switch
    {
        '\\' or '(' or ')' => "\\" + ch,
        < ' ' => " ",
        > 'ÿ' => "?",
        _ => ch.ToString()
    }));

    public static string Words(string name) => Regex.Replace(name ?? "", "(?<=[a-z])(?=[A-Z])", " ");

    public static string Cell(JsonNode n) => n switch
    {
        JsonValue v when v.GetValueKind() == JsonValueKind.Number => Json.Dec(v).ToString("#,##0.00", CultureInfo.InvariantCulture),
        JsonValue v when Json.Text(v) is { } s && Regex.IsMatch(s, @"^\d{4}-\d\d-\d\dT") => s[..10],
        _ => Json.Text(n) ?? ""
    };

    // Columns padded to their widest cell (at most 36), numbers to the right, under a header.
    public static List<string> Table(List<JsonObject> rows, string[] cols)
    {
        var cells = rows.Select(r => cols.Select(k => Cell(Json.Get(r, k))).ToArray()).ToList();
        var numeric = cols.Select(k => rows.Any(r => Json.Get(r, k) is JsonValue v && v.GetValueKind() == JsonValueKind.Number)).ToArray();
        var widths = cols.Select((k, i) => Math.Min(36, cells.Select(x => x[i].Length).Append(Words(k).Length).Max())).ToArray();
        string Line(IEnumerable<string> x) => string.Join("  ", x.Select((v, i) => v.Length > widths[i] ? v[..widths[i]]
            : numeric[i] ? v.PadLeft(widths[i]) : v.PadRight(widths[i]))).TrimEnd();
        var lines = new List<string> { Line(cols.Select(Words)), new string('-', widths.Sum() + 2 * (cols.Length - 1)) };
        lines.AddRange(cells.Select(Line));
        if (rows.Count == 0) lines.Add("No records");
        return lines;
    }

    public static string Csv(List<JsonObject> rows, string[] cols)
    {
        static string Quote(string s) => s.IndexOfAny(new[] { ',', '"', '\n' }) >= 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
        return string.Join("\r\n", new[] { string.Join(",", cols.Select(Words)) }
            .Concat(rows.Select(r => string.Join(",", cols.Select(k => Quote(Json.Get(r, k) is JsonValue v && v.GetValueKind() == JsonValueKind.Number
                ? Json.Text(v) : Cell(Json.Get(r, k))))))) ) + "\r\n";
    }
}
