// Stand-in for the platform: the audit log, written to the application log (category "Audit") with the current user.
using Lordetro.Em2s.Configuration.Common;
using Microsoft.Extensions.Logging;

namespace Lordetro.Em2s.Application.Audit;

/// <summary>
/// Audit log written through <see cref="ILogger"/>: one information entry per call, carrying the code and the user.
/// </summary>
internal sealed class AuditLogService : IAuditLogService
{
    private readonly ILogger logger;
    private readonly IConfigurationUserIdentityProvider identityProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="AuditLogService"/> class.
    /// </summary>
    public AuditLogService(ILoggerFactory loggerFactory, IConfigurationUserIdentityProvider identityProvider)
    {
        this.logger = loggerFactory.CreateLogger("Audit");
        this.identityProvider = identityProvider;
    }

    /// <inheritdoc />
    public Task LogForCurrentUserAsync(AuditLogDefinition definition, params object[] args)
    {
        ArgumentNullException.ThrowIfNull(definition);
        var user = this.identityProvider.GetUser();
        using (this.logger.BeginScope(new Dictionary<string, object> { ["AuditCode"] = definition.Code, ["AuditUser"] = user.Identity }))
        {
            this.logger.LogInformation("[{AuditCode}] {AuditUser}: " + definition.MessageTemplate, [definition.Code, user.Identity, .. args ?? Array.Empty<object>()]);
        }

        return Task.CompletedTask;
    }
}
