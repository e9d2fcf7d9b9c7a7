// Stand-in for the platform: the definition of one kind of audit log entry.
namespace Lordetro.Em2s.Application.Audit;

/// <summary>
/// Definition of an audit log entry: a stable code and a message template whose placeholders take the entry's arguments.
/// </summary>
/// <param name="Code">The entry code.</param>
/// <param name="MessageTemplate">The message template (logging template syntax).</param>
public sealed record AuditLogDefinition(string Code, string MessageTemplate);
