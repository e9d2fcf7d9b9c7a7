using System.Reflection;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Says which members of a type are edited as mass-edit columns.
/// </summary>
public abstract class MassEditColumnConverterMetadata : MassEditMetadataBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MassEditColumnConverterMetadata" /> class.
    /// </summary>
    /// <param name="typeMetadata">The model metadata of the type.</param>
    /// <param name="members">The editable members.</param>
    protected MassEditColumnConverterMetadata(TypeMetadataBase typeMetadata, IEnumerable<MassEditMetadataMember> members)
        : base(typeMetadata, members)
    {
    }
}

/// <summary>
/// Column converter of <typeparamref name="T" />: its data members become columns, except the entity identity and
/// hierarchy members declared by <see cref="EntityBase" />, which the table handles itself.
/// </summary>
/// <typeparam name="T">The converted type.</typeparam>
public class MassEditColumnConverterMetadata<T> : MassEditColumnConverterMetadata
    where T : class
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MassEditColumnConverterMetadata{T}" /> class.
    /// </summary>
    /// <param name="typeMetadata">The model metadata of <typeparamref name="T" />.</param>
    public MassEditColumnConverterMetadata(TypeMetadataBase typeMetadata)
        : base(typeMetadata, CreateMembers(typeMetadata, GetColumnProperties()))
    {
    }

    private static IEnumerable<PropertyInfo> GetColumnProperties()
    {
        var isDataContract = typeof(T).GetCustomAttribute<DataContractAttribute>(true) != null;
        return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetMethod is { IsPublic: true } && p.GetIndexParameters().Length == 0)
            .Where(p => !isDataContract || p.GetCustomAttribute<DataMemberAttribute>(true) != null)
            .Where(p => p.DeclaringType == null || !p.DeclaringType.IsAssignableFrom(typeof(EntityBase)));
    }
}
