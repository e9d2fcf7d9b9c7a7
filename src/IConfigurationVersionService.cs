/*
 * Contract for managing configuration versions: creating, opening, updating, deleting and listing
 * them, plus closing or validating the current one as long-running jobs.
 */
using System;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Configuration.MultiUser;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services
{
  public interface IConfigurationVersionService
  {
    LongRunningJob CloseCurrent();
    ConfigurationVersion CreateNewVersion(string versionName = "", string versionDescription = "");
    void DeleteCurrentVersion();
    ConfigurationVersion GetCurrentVersion();
    ConfigurationVersion[] GetVersions();
    ConfigurationVersion OpenLastVersion();
    void UpdateVersion(string versionName = "", string versionDescription = "", Int32 versionId = 0);
    LongRunningJob ValidateCurrentVersion();
    /// <summary>
    /// Takes a LongRunningJob, such as the one ValidateCurrentVersion returns, and yields its
    /// validation results.
    /// </summary>
    LongRunningJobResults<ConfigurationVersionValidationResultsDto> WaitEnd(LongRunningJob operation);
    UserModificationStats GetUserModificationStats();
  }
}
