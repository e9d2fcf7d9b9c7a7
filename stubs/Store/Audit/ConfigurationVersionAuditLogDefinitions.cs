// Stand-in for the platform: the audit entries the configurator writes about configuration versions.
using Lordetro.Em2s.Application.Audit;

namespace Lordetro.Em2s.Application.Configurator;

/// <summary>
/// Audit entries about configuration versions; each takes the version name.
/// </summary>
public static class ConfigurationVersionAuditLogDefinitions
{
    /// <summary>A version was created.</summary>
    public static readonly AuditLogDefinition ConfigurationVersionCreated = new("ConfigurationVersionCreated", "configuration version '{VersionName}' created.");

    /// <summary>A version was closed.</summary>
    public static readonly AuditLogDefinition ConfigurationVersionClosed = new("ConfigurationVersionClosed", "configuration version '{VersionName}' closed.");

    /// <summary>A version was deleted.</summary>
    public static readonly AuditLogDefinition ConfigurationVersionDeleted = new("ConfigurationVersionDeleted", "configuration version '{VersionName}' deleted.");
}
