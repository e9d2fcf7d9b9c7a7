/*
 * Describes one column by member name and required or read-only flags, optionally nesting child
 * columns through Members.
 */
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

public record BulkEditionColumnMetadata(
    string MemberName,
    bool Required,
    bool ReadOnly,
    LocalizableString? DisplayName = null,
    string? ObjectType = null,
    IReadOnlyCollection<BulkEditionColumnMetadata>? Members = null);
