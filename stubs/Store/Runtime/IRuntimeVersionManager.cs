// Stand-in for the platform: applies a configuration version to the runtime.
using FendaVia.Em2s.Configuration;
using Lordetro.Em2s.Configuration.Common;

namespace FendaVia.Em2s.Runtime.Services;

/// <summary>
/// Applies configuration versions to the runtime.
/// </summary>
public interface IRuntimeVersionManager
{
    /// <summary>
    /// Validates a version and, when it has no failures, makes the runtime run it.
    /// </summary>
    /// <param name="versionId">The version, or null for the current version (or the last one when none is open).</param>
    /// <param name="progress">The progress receiver, or null.</param>
    /// <param name="user">The user applying the version.</param>
    Task<ConfigurationVersionValidationResults> ApplyAsync(int? versionId, IProgress<decimal>? progress, ConfigurationUser? user);
}
