/*
 * Reads CSV bytes through CsvReader with the configured delimiter. GetColumns turns the first
 * record into indexed columns, and GetRows returns every later record. Each call parses the whole
 * content.
 */
#nullable enable
namespace Lordetro.Em2s.Configuration.Services
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Lordetro;

    public sealed class MassImportCsvFileReader : IMassImportFileReader
    {
        public MassImportColumn[] GetColumns(MassImportFileContent file)
        {
            ArgumentValidation.IsNotNull(file, nameof(file));

            var result = new List<MassImportColumn>();

            using var memory = new MemoryStream(file.Content);
            using var reader = new StreamReader(memory, Encoding.UTF8);

            var csv = new CsvReader(reader, this.Delimiter!);
            // The first record is taken as the header; if ReadToEnd yields no records, First
            // throws.
            var columns = csv.ReadToEnd().First();

            for (int i = 0; i < columns.Length; i++)
            {
                // The column index is the cell position that MassImport later reads from each data
                // row.
                result.Add(new MassImportColumn(i, columns[i]));
            }

            return result.ToArray();
        }

        public IReadOnlyList<string[]> GetRows(MassImportFileContent file)
        {
            ArgumentValidation.IsNotNull(file, nameof(file));

            using var memory = new MemoryStream(file.Content);
            // Without an explicit encoding, StreamReader defaults to UTF-8, matching GetColumns.
            using var reader = new StreamReader(memory);

            var csv = new CsvReader(reader, this.Delimiter!);
            // Skipping one record drops the header, so row positions line up with the column
            // indexes from GetColumns.
            return csv.ReadToEnd().ToList().Skip(1).ToArray();
        }

        /// <summary>
        /// The null-forgiving operator only silences the warning, so an unset delimiter reaches
        /// CsvReader as null.
        /// </summary>
        public string? Delimiter { get; set; }
    }
}
