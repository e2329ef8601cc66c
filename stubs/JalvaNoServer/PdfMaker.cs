// Stand-in for the app's server: writes the small PDF of a judgment that ViewdocMD.aspx returns
// (PDF 1.4, Helvetica, text wrapped to the page, ASCII only), by hand without a package.
using System.Text;

namespace JalvaNoServer;

internal static class PdfMaker
{
    const int LineWidth = 90, LinesPerPage = 54;

    public static byte[] Make(string title, IEnumerable<string> paragraphs)
    {
        List<string> lines = [];
        foreach (string paragraph in paragraphs)
            lines.AddRange(Wrap(Ascii(paragraph)));
        List<List<string>> pages = lines.Chunk(LinesPerPage).Select(c => c.ToList()).ToList();

        // Objects: 1 catalog, 2 page tree, 3 font, then a page and its content stream for each page.
        List<string> objects = [];
        string kids = string.Join(" ", pages.Select((_, i) => (4 + 2 * i) + " 0 R"));
        objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
        objects.Add($"<< /Type /Pages /Kids [{kids}] /Count {pages.Count} >>");
        objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
        for (int i = 0; i < pages.Count; i++)
        {
            StringBuilder text = new("BT /F1 10 Tf 14 TL 50 800 Td\n");
            if (i == 0)
                text.Append("/F1 13 Tf (").Append(Escape(Ascii(title))).Append(") ' /F1 10 Tf T*\n");
            foreach (string line in pages[i])
                text.Append('(').Append(Escape(line)).Append(") '\n");
            text.Append("ET");
            objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
            objects.Add($"<< /Length {text.Length} >>\nstream\n{text}\nendstream");
        }

        StringBuilder pdf = new("%PDF-1.4\n");
        List<int> offsets = [];
        for (int i = 0; i < objects.Count; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
        }
        int xref = pdf.Length;
        pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
        foreach (int offset in offsets)
            pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    static IEnumerable<string> Wrap(string paragraph)
    {
        StringBuilder line = new();
        foreach (string word in paragraph.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            if (line.Length > 0 && line.Length + 1 + word.Length > LineWidth)
            {
                yield return line.ToString();
                line.Clear();
            }
            line.Append(line.Length > 0 ? " " : "").Append(word);
        }
        yield return line.ToString();
    }

    static string Ascii(string text) =>
        new(text.Replace('\u2014', '-').Replace('\u2013', '-').Replace('\u2019', '\'').Select(c => c < 128 ? c : '?').ToArray());

    static string Escape(string text) => text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
}
