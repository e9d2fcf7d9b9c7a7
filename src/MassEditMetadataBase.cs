using System.Reflection;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Common part of mass-edit views and column converters: the type they describe and its editable members.
/// </summary>
public abstract class MassEditMetadataBase
{
    private readonly List<MassEditMetadataMember> members;

    /// <summary>
    /// Initializes a new instance of the <see cref="MassEditMetadataBase" /> class.
    /// </summary>
    /// <param name="typeMetadata">The model metadata of the described type.</param>
    /// <param name="members">The editable members.</param>
    protected MassEditMetadataBase(TypeMetadataBase typeMetadata, IEnumerable<MassEditMetadataMember> members)
    {
        ValidationHelper.IsNotNull(typeMetadata, nameof(typeMetadata));
        this.TypeName = typeMetadata.DataContractFullName;
        this.Name = string.IsNullOrEmpty(typeMetadata.DataContractName) ? typeMetadata.ClrType.Name : typeMetadata.DataContractName;
        this.members = (members ?? []).ToList();
    }

    /// <summary>
    /// Gets the data contract name of the described type.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the data contract full name of the described type.
    /// </summary>
    public string TypeName { get; }

    /// <summary>
    /// Gets the editable members.
    /// </summary>
    public IReadOnlyCollection<MassEditMetadataMember> Members => this.members;

    /// <summary>
    /// Returns the editable members.
    /// </summary>
    /// <returns>The members, in declaration order.</returns>
    public IReadOnlyCollection<MassEditMetadataMember> GetMembers()
    {
        return this.members;
    }

    /// <summary>
    /// Builds the member descriptions of the given properties. The member name is the camel-case data
    /// member name; a member is required when it carries <see cref="System.ComponentModel.DataAnnotations.RequiredAttribute" />,
    /// read-only when it has no public setter or is marked read-only; its display name comes from the model metadata.
    /// </summary>
    /// <param name="typeMetadata">The model metadata of the type.</param>
    /// <param name="properties">The properties.</param>
    /// <returns>The members.</returns>
    protected static IEnumerable<MassEditMetadataMember> CreateMembers(TypeMetadataBase typeMetadata, IEnumerable<PropertyInfo> properties)
    {
        foreach (var property in properties)
        {
            var name = MetadataHelper.GetDataMemberName(property) ?? property.Name;
            var readOnly = property.SetMethod is not { IsPublic: true }
                           || property.GetCustomAttribute<System.ComponentModel.ReadOnlyAttribute>(true)?.IsReadOnly == true
                           || property.GetCustomAttribute<System.ComponentModel.DataAnnotations.EditableAttribute>(true)?.AllowEdit == false;
            var required = property.GetCustomAttribute<System.ComponentModel.DataAnnotations.RequiredAttribute>(true) != null;
            var displayName = typeMetadata.Properties.FirstOrDefault(p => p.Name == property.Name)?.DisplayName;

            yield return new MassEditMetadataMember(property, name.ToCamelCase(), required, readOnly, displayName);
        }
    }

    /// <summary>
    /// One editable member: the property it reads and writes, and how the client shows it.
    /// </summary>
    public class MassEditMetadataMember
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MassEditMetadataMember" /> class.
        /// </summary>
        /// <param name="propertyInfo">The property.</param>
        /// <param name="memberName">The camel-case member name, the column key.</param>
        /// <param name="required">Whether a value is required.</param>
        /// <param name="readOnly">Whether the value cannot be edited.</param>
        /// <param name="displayName">The displayed name.</param>
        public MassEditMetadataMember(PropertyInfo propertyInfo, string memberName, bool required, bool readOnly, LocalizableString? displayName)
        {
            this.PropertyInfo = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));
            this.MemberName = memberName;
            this.Required = required;
            this.ReadOnly = readOnly;
            this.DisplayName = displayName;
        }

        /// <summary>
        /// Gets the property the member reads and writes.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public PropertyInfo PropertyInfo { get; }

        /// <summary>
        /// Gets the camel-case member name, the column key.
        /// </summary>
        public string MemberName { get; }

        /// <summary>
        /// Gets a value indicating whether a value is required.
        /// </summary>
        public bool Required { get; }

        /// <summary>
        /// Gets a value indicating whether the value cannot be edited.
        /// </summary>
        public bool ReadOnly { get; }

        /// <summary>
        /// Gets the displayed name.
        /// </summary>
        public LocalizableString? DisplayName { get; }
    }
}
