using System.Diagnostics;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Metadata for a type.
/// </summary>
[DebuggerDisplay("{TypeName}")]
public class ClientTypeMetadataBase : ClientObjectType
{
    /// <summary>
    /// PassThroughNonNull checks the argument before the base constructor reads its ClrType,
    /// because base runs before this body.
    /// </summary>
    protected ClientTypeMetadataBase(TypeMetadataBase typeMetadata, IModelMetadata modelMetadata)
        : base(ArgumentValidation.PassThroughNonNull(typeMetadata).ClrType)
    {
        FendaVia.Em2s.ValidationHelper.IsNotNull(typeMetadata);
        FendaVia.Em2s.ValidationHelper.IsNotNull(modelMetadata);

        this.TypeName = typeMetadata.DataContractFullName;
        this.SerializerTypeName = typeMetadata.FullName;
        // Members without a data member name are skipped, since the client addresses members by
        // that name.
        this.Members = typeMetadata.Members.Where(p => p != null && !string.IsNullOrWhiteSpace(p.DataMemberName)).Select(p => ClientMemberMetadata.CreateMember(p, modelMetadata)).ToArray();
        this.DerivedTypes = typeMetadata.GetAllDerivedTypes().Where(t => !string.IsNullOrWhiteSpace(t.DataContractFullName)).Select(t => t.DataContractFullName).ToArray();
        if (typeMetadata.ClrType.BaseType != null)
        {
            // A base type outside the model, such as object, has no metadata and leaves BaseType
            // null.
            var baseTypeMetadata = modelMetadata.GetTypeMetadata(typeMetadata.ClrType.BaseType);
            if (baseTypeMetadata != null)
            {
                this.BaseType = baseTypeMetadata.DataContractFullName;
            }
        }

        // Only leaf AttachedProperty types whose single generic argument accepts this type are
        // listed; a property over a base class applies to all its subclasses.
        var attachedPropertyMetadataRoot = modelMetadata.GetTypeMetadata(typeof(AttachedProperty));
        this.AttachedProperties =
            attachedPropertyMetadataRoot
                .GetAllDerivedTypes()
                .Where(t => !t.DerivedTypes.Any())
                .Where(t => t.ClrType.BaseType.GenericTypeArguments.Length == 1 && t.ClrType.BaseType.GenericTypeArguments[0].IsAssignableFrom(typeMetadata.ClrType))
                .Select(t => t.DataContractFullName)
                .ToArray();
        this.Tags = typeMetadata.Tags.ToArray();
    }

    /// <summary>
    /// Returns the full name of the base type.
    /// </summary>
    public string BaseType { get; }

    /// <summary>
    /// Gets a list of the available types that derive for this type.
    /// </summary>
    public string[] DerivedTypes { get; }

    /// <summary>
    /// Gets the client type name, which is the one published by the business API.
    /// </summary>
    public string TypeName { get; }

    /// <summary>
    /// Gets the type's name used for serializing and deserializing objects of this type.
    /// </summary>
    public string SerializerTypeName { get; }

    /// <summary>
    /// Gets an array of the members added on this type.
    /// </summary>
    public ClientMemberMetadata[] Members { get; }

    /// <summary>
    /// Returns the type names of the attached properties that are supported by this type
    /// </summary>
    public string[] AttachedProperties { get; }

    /// <summary>
    /// Gets the tags that describe this type
    /// </summary>
    public string[] Tags { get; }

    /// <summary>
    /// creates the right subclasss of ClientObjectType according to the type of typeMetadata
    /// </summary>
    internal static ClientObjectType Create(TypeMetadataBase typeMetadata, IModelMetadata modelMetadata)
    {
        ArgumentValidation.IsNotNull(typeMetadata, nameof(typeMetadata));

        if (typeMetadata is InterfaceMetadata interfaceMetadata)
        {
            return new ClientInterfaceMetadata(interfaceMetadata, modelMetadata);
        }
        else if (typeMetadata is EnumMetadata enumMetadata)
        {
            return new ClientEnumMetadata(enumMetadata);
        }

        return new ClientTypeMetadata((TypeMetadata)typeMetadata, modelMetadata);
    }
}
