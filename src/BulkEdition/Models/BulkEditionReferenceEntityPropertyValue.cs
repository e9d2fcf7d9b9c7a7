/*
 * Immutable record holding one property's path, localizable display name and string value, set
 * only during initialization.
 */
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services.BulkEdition.Models;

public record BulkEditionReferenceEntityPropertyValue
{
    public string PropertyPath { get; init; }

    public LocalizableString PropertyDisplayName { get; init; }

    public string PropertyValue { get; init; }
}
