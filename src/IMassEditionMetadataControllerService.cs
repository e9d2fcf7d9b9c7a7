/*
 * Contract that supplies the metadata for the mass edition table.
 */
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services
{
  public interface IMassEditionMetadataControllerService
  {
    MassEditConfiguration GetMassEditionTableMetadata();
  }
}
