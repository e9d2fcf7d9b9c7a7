/*
 * Mass import contract taking JSON request bodies and returning strings; ImportEntities also takes
 * a persists flag.
 */
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services
{
  public interface IMassImportControllerService
  {
    string ImportEntities(bool persists, string jsonBody);

    string GetImportConfiguration(string jsonBody);
  }
}
