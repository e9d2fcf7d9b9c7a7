/*
 * Builds the client-facing description of one member of a model type: a camel-cased name, a
 * display name, a member kind string (Value, Object, Enum or EntityReference), a data type name
 * and a list of tags. CreateMember is the public entry point. It runs the private constructor,
 * then picks one branch by the member's CLR type: entity reference, array, generic enumerable,
 * nullable, type with a data contract name, or anything else. The wrapping branches unwrap the
 * element or argument type and resolve it through AssignTypesFromClrType against the model
 * metadata. FillTags then adds capability tags based on that unwrapped type.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Configuration.Common;
using System.Collections;
using System.Diagnostics;
using System.Collections.ObjectModel;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Metadata for a member of a business type.
/// </summary>
[DebuggerDisplay("{DataMemberName}, Type={MemberType}")]
public sealed class ClientMemberMetadata
{
    /// <summary>
    /// Value type name.
    /// </summary>
    private const string ValueTypeName = "Value";

    /// <summary>
    /// Object type name.
    /// </summary>
    private const string ObjectTypeName = "Object";

    /// <summary>
    /// Enum type name.
    /// </summary>
    private const string EnumTypeName = "Enum";

    /// <summary>
    /// Entity reference type name.
    /// </summary>
    private const string EntityReferenceTypeName = "EntityReference";
    /// <summary>
    /// Mutable list behind the read-only Tags view; CreateMember and FillTags append to it after
    /// construction, and the additions show through Tags because the view wraps this same list.
    /// </summary>
    private readonly List<string> tags;
    /// <summary>
    /// Kept so AssignTypesFromClrType can look up the metadata of an unwrapped element or argument
    /// type after construction.
    /// </summary>
    private readonly IModelMetadata modelMetadata;

    private ClientMemberMetadata(
        MemberMetadata memberMetadata,
        IModelMetadata modelMetadata)
    {
        ArgumentValidation.IsNotNull(memberMetadata, nameof(memberMetadata));
        // Copies the source tags into a new list, so tags added here do not change
        // memberMetadata.Tags.
        tags = new List<string>(memberMetadata.Tags);
        this.Tags = new ReadOnlyCollection<string>(tags);
        this.modelMetadata = modelMetadata;
        this.Name = memberMetadata.DataMemberName.ToCamelCase();
        this.DisplayName = memberMetadata.DisplayName.Value;
        // Default kind; the IEnumerable and Nullable branches keep it, with DataType still null,
        // when AssignTypesFromClrType finds neither metadata nor a primitive type.
        this.MemberType = ObjectTypeName;
    }

    /// <summary>
    /// Gets the member data member name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets the member display name.
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// Gets the member type.
    /// </summary>
    public string MemberType { get; private set; }

    /// <summary>
    /// Gets the member data type.
    /// </summary>
    public string DataType { get; private set; }

    /// <summary>
    /// Gets the complementary tags of the member.
    /// </summary>
    public ReadOnlyCollection<string> Tags { get; }

    /// <summary>
    /// Creates a new instance of <see cref="ClientMemberMetadata"/> from a <see cref="MemberMetadata"/> and <see cref="IModelMetadata"/>.
    /// </summary>
    /// <param name="memberMetadata">The member metadata.</param>
    /// <param name="modelMetadata">The model metadata.</param>
    /// <returns>A new instance of <see cref="ClientMemberMetadata"/>.</returns>
    public static ClientMemberMetadata CreateMember(
        MemberMetadata memberMetadata,
        IModelMetadata modelMetadata)
    {
        ValidationHelper.IsNotNull(memberMetadata);
        ValidationHelper.IsNotNull(modelMetadata);

        var result = new ClientMemberMetadata(memberMetadata, modelMetadata);
        var type = memberMetadata.Type.ClrType;
        // Starts as the member's own type and is replaced by the unwrapped element or argument
        // type in the wrapping branches, so FillTags tags a member by what it holds: an int[]
        // member is tagged by int.
        var taggedType = type;

        // EntityReference
        if (memberMetadata.IsEntityReference)
        {
            // Entity references are tested before arrays and collections. For EntityReference<T>,
            // DataType becomes T's data contract full name and T is used for tagging; if no
            // EntityReference<> is found in the hierarchy, DataType stays null and the member's
            // own type is tagged.
            result.tags.Add(ClientMemberMetadataTypeTag.IsEntityReference);
            result.MemberType = EntityReferenceTypeName;
            var genericArg = GetFirstGenericArgumentMatching(type, typeof(EntityReference<>));
            if (genericArg != null)
            {
                var genericArgMetadata = modelMetadata.GetTypeMetadata(genericArg);
                result.DataType = genericArgMetadata.DataContractFullName;
                taggedType = genericArg;
            }
        }
        // Array
        else if (type.IsArray)
        {
            result.tags.Add(ClientMemberMetadataTypeTag.IsArray);
            result.MemberType = ObjectTypeName;
            // DataType is first set to the element's CLR full name, and AssignTypesFromClrType may
            // then replace it; for int[] it ends as Value with "System.Int32".
            var elem = type.GetElementType();
            result.DataType = elem?.FullName;
            result.AssignTypesFromClrType(elem);
            taggedType = elem;
        }
        // IEnumerable<T> ...
        else if (typeof(IEnumerable).IsAssignableFrom(type) && type.IsGenericType)
        {
            // Generic collections such as List<T> are tagged as arrays too; the element type comes
            // from the IEnumerable<T> interface, so a List<T> yields T.
            result.tags.Add(ClientMemberMetadataTypeTag.IsArray);
            var genericArg = GetFirstGenericArgumentMatching(
                type,
                typeof(IEnumerable<>));
            result.AssignTypesFromClrType(genericArg);
            taggedType = genericArg;
        }
        // Nullable<T>
        else if (type.IsNullable())
        {
            // For int? the argument found is int, which AssignTypesFromClrType then resolves.
            result.tags.Add(ClientMemberMetadataTypeTag.IsNullable);
            var genericArg = GetFirstGenericArgumentMatching(
                type,
                typeof(Nullable<>));
            result.AssignTypesFromClrType(genericArg);
            taggedType = genericArg;
        }
        // Regular type
        else if (!String.IsNullOrWhiteSpace(memberMetadata.Type.DataContractFullName))
        {
            // Only reached when the member type has a non-blank data contract name; enums become
            // Enum, everything else Object.
            result.MemberType = type.IsEnum ? EnumTypeName : ObjectTypeName;
            result.DataType = memberMetadata.Type.DataContractFullName;
        }
        // Assign value
        else
        {
            // Fallback for types without a data contract name: the member is a plain value
            // described by its CLR full name.
            result.MemberType = ValueTypeName;
            result.DataType = type.FullName;
        }

        // Fill tags
        FillTags(taggedType, result);
        return result;
    }

    /// <summary>
    /// Each test is independent, so one type can receive several tags, and tags are appended
    /// without checking for entries already present.
    /// </summary>
    private static void FillTags(Type type, ClientMemberMetadata member)
    {
        if (typeof(IDataConnectorTimeSeriesSource).IsAssignableFrom(type))
        {
            member.tags.Add(ClientMemberMetadataTypeTag.IsDataConnectorSource);
        }

        if (typeof(DataConnector).IsAssignableFrom(type))
        {
            member.tags.Add(ClientMemberMetadataTypeTag.IsDataConnector);
        }

        if (typeof(ComputeMethodBase).IsAssignableFrom(type))
        {
            member.tags.Add(ClientMemberMetadataTypeTag.IsComputeMethod);
        }

        if (typeof(ITimeSeriesSource).IsAssignableFrom(type))
        {
            member.tags.Add(ClientMemberMetadataTypeTag.IsTimeSeriesSource);
        }
    }

    /// <summary>
    /// Gets the first generic argument in type hierarchy having the specified type.
    /// </summary>
    /// <param name="instanceType">The instance type.</param>
    /// <param name="typeToMatch">The type to match.</param>
    /// <returns>The generic argument type; Null otherwise.</returns>
    private static Type GetFirstGenericArgumentMatching(Type instanceType, Type typeToMatch)
    {
        // Searches in one of three places: the type itself, its interfaces when the target is an
        // interface, otherwise its base-class chain. The result is the first generic argument of
        // the match, or null when nothing matches.
        Type genericType = null;
        if (instanceType.IsGenericType && instanceType.GetGenericTypeDefinition() == typeToMatch)
        {
            genericType = instanceType;
        }
        else if (typeToMatch.IsInterface)
        {
            // Takes the first matching interface in GetInterfaces order, so a type implementing
            // the target interface more than once yields whichever is listed first.
            genericType = Array.Find<Type>(
                instanceType.GetInterfaces(),
                inter => inter.IsGenericType && inter.GetGenericTypeDefinition() == typeToMatch);
        }
        else
        {
            var currentBaseType = instanceType.BaseType;
            // Walks up the base classes and stops at object or at the top of the chain.
            while (currentBaseType != null && currentBaseType != typeof(object))
            {
                if (currentBaseType.IsGenericType && currentBaseType.GetGenericTypeDefinition() == typeToMatch)
                {
                    genericType = currentBaseType;
                    break;
                }

                currentBaseType = currentBaseType.BaseType;
            }
        }

        return genericType?.GetGenericArguments().FirstOrDefault();
    }

    /// <summary>
    /// Resolves a type in order: model metadata first (enum, entity reference, data contract name,
    /// else value), then primitive. When neither applies, MemberType and DataType keep whatever the
    /// caller set, such as the array branch's CLR full name.
    /// </summary>
    private void AssignTypesFromClrType(Type clrType)
    {
        var metaData = modelMetadata.GetTypeMetadata(clrType);
        if (metaData != null)
        {
            if (clrType.IsEnum)
            {
                this.MemberType = EnumTypeName;
                this.DataType = metaData.DataContractFullName;
            }
            else if (typeof(IEntityReference).IsAssignableFrom(clrType))
            {
                this.MemberType = EntityReferenceTypeName;
                // An entity reference inside a collection or nullable is described by its
                // referenced type's data contract name, the same way the top-level entity
                // reference branch does.
                var genericArg = GetFirstGenericArgumentMatching(clrType, typeof(EntityReference<>));
                var genericArgMetadata = modelMetadata.GetTypeMetadata(genericArg);
                this.DataType = genericArgMetadata.DataContractFullName;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(metaData.DataContractFullName))
                {
                    this.MemberType = ObjectTypeName;
                    this.DataType = metaData.DataContractFullName;
                }
                else
                {
                    this.MemberType = ValueTypeName;
                    this.DataType = clrType.FullName;
                }
            }
        }
        else if (clrType.IsPrimitive)
        {
            this.MemberType = ValueTypeName;
            this.DataType = clrType.FullName;
        }
    }
}
