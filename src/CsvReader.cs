/*
 * Splits text from a reader into rows of fields, one row per physical line. The delimiter is the
 * one given or, when that is null, empty or whitespace, the current culture's list separator.
 * ReadToEnd yields rows lazily as lines are read, and ParseLine handles quoted fields character by
 * character.
 */
using System.Globalization;
using System.Text;

namespace Lordetro.Em2s.Configuration.Services;

public class CsvReader
{
    private readonly string delimiter;
    private readonly TextReader textReader;

    public CsvReader(TextReader reader, string delimiter = "")
    {
        textReader = reader;

        this.delimiter = !string.IsNullOrWhiteSpace(delimiter)
            ? delimiter
            : CultureInfo.CurrentCulture.TextInfo.ListSeparator;
    }

    public IEnumerable<string[]> ReadToEnd()
    {
        while (true)
        {
            var line = textReader.ReadLine();
            if (line == null)
                break;

            yield return ParseLine(line);
        }
    }

    private string[] ParseLine(string line)
    {
        var columns = new List<string>();
        var insideQuote = false;
        // Only the first character of the delimiter is used, so a multi-character delimiter splits
        // on its first character alone.
        var currentDelimiter = delimiter[0];
        var columnValue = new StringBuilder();

        for (var i = 0; i < line.Length; i++)
        {
            var c = line[i];
            if (c == '"')
            {
                // Inside quotes, a doubled quote adds one quote and a quote followed by the
                // delimiter closes the field. A quote that is the line's last character is
                // dropped, and any other quote is kept as text. Example with ',': "a""b",c gives
                // a"b and c.
                if (insideQuote)
                {
                    // handles double quotes
                    if (i < line.Length - 1 && line[i + 1] == '"')
                    {
                        columnValue.Append(c);
                        i++;
                    }
                    else if (i < line.Length - 1 && line[i + 1] == currentDelimiter)
                    {
                        insideQuote = false;
                    }
                    else if (i != line.Length - 1)
                    {
                        columnValue.Append(c);
                    }
                }
                else
                {
                    insideQuote = true;
                }
            }
            else if (c == currentDelimiter && !insideQuote)
            {
                columns.Add(columnValue.ToString());
                columnValue.Clear();
            }
            else
            {
                columnValue.Append(c);
            }
        }

        // An empty last field is not added, so a,b, gives two columns and an empty line gives an
        // empty array.
        if (columnValue.Length > 0)
        {
            columns.Add(columnValue.ToString());
            columnValue.Clear();
        }

        return columns.ToArray();
    }
}
