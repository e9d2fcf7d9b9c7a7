/*
 * Groups three string name forms with a localizable display name, each settable only during object
 * initialization.
 */
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services.PublicConfiguration;
public record TypeNames
{
    public string Name { get; init; }

    public string FullName { get; init; }

    public string AssemblyQualifiedName { get; init; }

    public LocalizableString DisplayName { get; init; }
}
