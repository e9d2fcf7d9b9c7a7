// Stand-in for the platform: writes audit entries on behalf of the current user.
namespace Lordetro.Em2s.Application.Audit;

/// <summary>
/// Audit log.
/// </summary>
public interface IAuditLogService
{
    /// <summary>
    /// Writes an audit entry for the current user.
    /// </summary>
    /// <param name="definition">The entry definition.</param>
    /// <param name="args">The arguments of the definition's message template.</param>
    Task LogForCurrentUserAsync(AuditLogDefinition definition, params object[] args);
}
