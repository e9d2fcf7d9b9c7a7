// Stand-in for the platform: reads the delimited text files that asset data providers receive.
using System.Text;

namespace Lordetro.Em2s.Asset.Abstractions.Services;

/// <summary>
/// Reads a ';'-delimited text file (first line = column names) into rows keyed by column name.
/// </summary>
public static class DelimitedAssetFile
{
    private const char Separator = ';';

    /// <summary>
    /// Reads UTF-8 content (a BOM is skipped) into rows.
    /// </summary>
    public static IReadOnlyList<DelimitedAssetFileRow> Read(byte[] content)
    {
        ArgumentNullException.ThrowIfNull(content);
        return Read(new UTF8Encoding(false).GetString(content).TrimStart('\uFEFF'));
    }

    /// <summary>
    /// Reads text into rows. Blank lines are skipped; cells are trimmed;
    /// column names are matched case-insensitively; missing trailing cells read as empty.
    /// </summary>
    public static IReadOnlyList<DelimitedAssetFileRow> Read(string text)
    {
        ArgumentNullException.ThrowIfNull(text);

        var lines = text.Split('\n')
            .Select((line, index) => (Text: line.TrimEnd('\r'), LineNumber: index + 1))
            .Where(l => !string.IsNullOrWhiteSpace(l.Text))
            .ToList();
        if (lines.Count == 0)
        {
            return Array.Empty<DelimitedAssetFileRow>();
        }

        var header = lines[0].Text.Split(Separator).Select(c => c.Trim()).ToArray();
        var rows = new List<DelimitedAssetFileRow>();
        foreach (var (line, lineNumber) in lines.Skip(1))
        {
            var cells = line.Split(Separator);
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < header.Length; i++)
            {
                values[header[i]] = i < cells.Length ? cells[i].Trim() : string.Empty;
            }

            rows.Add(new DelimitedAssetFileRow(lineNumber, values));
        }

        return rows;
    }
}
