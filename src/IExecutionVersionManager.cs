using FendaVia.Em2s.Configuration;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Applies configuration versions to the runtime and tells which one is running.
/// </summary>
public interface IExecutionVersionManager
{
    /// <summary>
    /// Gets the version the runtime is running.
    /// </summary>
    /// <returns>The running version, or null if none is running.</returns>
    Task<ConfigurationVersion?> GetRunningVersionAsync();

    /// <summary>
    /// Applies a version to the runtime and records the application metrics.
    /// </summary>
    /// <param name="context">The version, progress and user of the application.</param>
    /// <returns>The validation results of the applied version.</returns>
    Task<ConfigurationVersionValidationResultsDto> ApplyAsync(ConfigurationVersionApplicationContext context);
}
