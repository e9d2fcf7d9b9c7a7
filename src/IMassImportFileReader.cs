/*
 * Reads mass-import file content as column descriptions and as a read-only list of rows, each a
 * string array.
 */
using System.Collections.Generic;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services
{
  public interface IMassImportFileReader
  {
    MassImportColumn[] GetColumns(MassImportFileContent file);

    IReadOnlyList<string[]> GetRows(MassImportFileContent file);
  }
}
