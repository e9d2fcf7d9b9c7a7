// Stand-in for the platform: one row of a delimited asset file.
namespace Lordetro.Em2s.Asset.Abstractions.Services;

/// <summary>
/// A row of a delimited asset file: its line number and its cells by column name.
/// </summary>
public sealed class DelimitedAssetFileRow
{
    private readonly IReadOnlyDictionary<string, string> values;

    /// <summary>
    /// Creates a row.
    /// </summary>
    public DelimitedAssetFileRow(int lineNumber, IReadOnlyDictionary<string, string> values)
    {
        this.LineNumber = lineNumber;
        this.values = values;
    }

    /// <summary>
    /// The line number in the file (1 = header line).
    /// </summary>
    public int LineNumber { get; }

    /// <summary>
    /// The cell of a column, or null when the column is absent or the cell is empty.
    /// </summary>
    public string? this[string column] =>
        this.values.TryGetValue(column, out var value) && !string.IsNullOrEmpty(value) ? value : null;
}
