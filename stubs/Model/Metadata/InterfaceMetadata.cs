// Stand-in for the platform: metadata of a model interface.
namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Metadata of an interface of the model; its derived types are the model types implementing it.
/// </summary>
public class InterfaceMetadata : TypeMetadataBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="InterfaceMetadata"/> class.
    /// </summary>
    public InterfaceMetadata(Type clrType, Func<Type, TypeMetadataBase> typeResolver)
        : base(clrType, typeResolver)
    {
        if (!clrType.IsInterface)
        {
            throw new ArgumentException($"{clrType.FullName} is not an interface.", nameof(clrType));
        }
    }
}
