// Stand-in for the platform: the type list of an entity search, by data contract full name.
using FendaVia.Em2s.Metadata;

namespace FendaVia.Em2s;

/// <summary>
/// Data contract full names of the types an entity search covers. A CLR type can be added
/// directly; it is stored under its data contract full name.
/// </summary>
public sealed class EntityCriteriaTypeCollection : List<string>
{
    /// <summary>
    /// Adds a CLR type under its data contract full name.
    /// </summary>
    public void Add(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);
        var dataContractFullName = MetadataHelper.GetDataContractFullName(type)
            ?? throw new ArgumentException($"{type.FullName} is not a data contract.", nameof(type));
        this.Add(dataContractFullName);
    }
}
