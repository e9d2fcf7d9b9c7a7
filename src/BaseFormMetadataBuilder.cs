using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Declares the edition form of one type: its fields, tabs, sections, groups and display options.
/// </summary>
public class BaseFormMetadataBuilder
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BaseFormMetadataBuilder" /> class.
    /// </summary>
    /// <param name="formMetadata">The form being built.</param>
    /// <param name="modelMetadata">The model metadata, used for display names.</param>
    public BaseFormMetadataBuilder(FormMetadata formMetadata, IModelMetadata modelMetadata)
    {
        this.FormMetadata = formMetadata ?? throw new ArgumentNullException(nameof(formMetadata));
        this.ModelMetadata = modelMetadata ?? throw new ArgumentNullException(nameof(modelMetadata));
    }

    /// <summary>
    /// Gets the form being built.
    /// </summary>
    public FormMetadata FormMetadata { get; }

    /// <summary>
    /// Gets the model metadata.
    /// </summary>
    protected IModelMetadata ModelMetadata { get; }

    /// <summary>
    /// Marks the type as picked from a drop-down list.
    /// </summary>
    /// <returns>This builder.</returns>
    public BaseFormMetadataBuilder AsDropDownList()
    {
        this.FormMetadata.IsDropDownList = true;
        return this;
    }

    /// <summary>
    /// Sets the table options of the form.
    /// </summary>
    /// <param name="useTableModeInArray">Whether arrays are edited as tables.</param>
    /// <param name="fixFirstColumn">Whether the first column stays fixed.</param>
    /// <param name="canMoveRow">Whether rows can be moved.</param>
    /// <returns>This builder.</returns>
    public BaseFormMetadataBuilder WithTableMode(bool useTableModeInArray, bool fixFirstColumn = false, bool canMoveRow = false)
    {
        this.FormMetadata.UseTableModeInArray = useTableModeInArray;
        this.FormMetadata.FixFirstColumn = fixFirstColumn;
        this.FormMetadata.CanMoveRow = canMoveRow;
        return this;
    }

    /// <summary>
    /// Returns the top-level field of the given member, adding it at the end of the form if absent.
    /// </summary>
    /// <param name="memberName">The property or data member name.</param>
    /// <returns>The field.</returns>
    public FormMetadataField Field(string memberName)
    {
        var created = this.CreateField(memberName);
        var existing = this.FormMetadata.Items.OfType<FormMetadataField>()
            .FirstOrDefault(f => string.Equals(f.Name, created.Name, StringComparison.OrdinalIgnoreCase));
        if (existing != null)
        {
            return existing;
        }

        created.Order = this.FormMetadata.Items.Count;
        this.FormMetadata.Items.Add(created);
        return created;
    }

    /// <summary>
    /// Shows the given member at the top level of the form.
    /// </summary>
    /// <param name="memberName">The property or data member name.</param>
    /// <returns>This builder.</returns>
    public BaseFormMetadataBuilder Show(string memberName)
    {
        this.Field(memberName).IsVisible = true;
        return this;
    }

    /// <summary>
    /// Hides the given member.
    /// </summary>
    /// <param name="memberName">The property or data member name.</param>
    /// <returns>This builder.</returns>
    public BaseFormMetadataBuilder Hide(string memberName)
    {
        this.Field(memberName).IsVisible = false;
        return this;
    }

    /// <summary>
    /// Builds a field for the given member of the form type, without adding it anywhere.
    /// The display name comes from the model metadata and the required flag from <see cref="RequiredAttribute" />.
    /// </summary>
    /// <param name="memberName">The property or data member name.</param>
    /// <returns>The new field.</returns>
    /// <exception cref="ArgumentException">The type has no such member.</exception>
    public FormMetadataField CreateField(string memberName)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(memberName, nameof(memberName));
        var property = FindProperty(this.FormMetadata.Type, memberName)
                       ?? throw new ArgumentException(
                           $"Type '{this.FormMetadata.Type.FullName}' has no member '{memberName}'.", nameof(memberName));

        return this.CreateField(property);
    }

    /// <summary>
    /// Adds a tab at the end of the form.
    /// </summary>
    /// <param name="name">The tab name.</param>
    /// <param name="displayName">The displayed name.</param>
    /// <returns>The tab.</returns>
    public FormMetadataTab AddTab(string name, LocalizableString? displayName = null)
    {
        return this.AddItem(new FormMetadataTab(name, displayName));
    }

    /// <summary>
    /// Adds a section at the end of the form.
    /// </summary>
    /// <param name="name">The section name.</param>
    /// <param name="displayName">The displayed name.</param>
    /// <returns>The section.</returns>
    public FormMetadataSection AddSection(string name, LocalizableString? displayName = null)
    {
        return this.AddItem(new FormMetadataSection(name, displayName));
    }

    /// <summary>
    /// Adds a group at the end of the form.
    /// </summary>
    /// <param name="name">The group name.</param>
    /// <param name="displayName">The displayed name.</param>
    /// <returns>The group.</returns>
    public FormMetadataGroup AddGroup(string name, LocalizableString? displayName = null)
    {
        return this.AddItem(new FormMetadataGroup(name, displayName));
    }

    /// <summary>
    /// Builds a field for the given property of the form type.
    /// </summary>
    /// <param name="property">The property.</param>
    /// <returns>The new field.</returns>
    protected FormMetadataField CreateField(PropertyInfo property)
    {
        ArgumentNullException.ThrowIfNull(property);
        var displayName = this.ModelMetadata.GetTypeMetadata(this.FormMetadata.Type)?.Properties
            .FirstOrDefault(p => p.Name == property.Name)?.DisplayName;

        return new FormMetadataField(GetMemberName(property), property.PropertyType.FullName, displayName)
        {
            IsRequired = property.GetCustomAttribute<RequiredAttribute>(true) != null
        };
    }

    /// <summary>
    /// Finds a public instance property by property name or data member name, ignoring case.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="memberName">The name.</param>
    /// <returns>The property, or null.</returns>
    protected static PropertyInfo? FindProperty(Type type, string memberName)
    {
        var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        return properties.FirstOrDefault(p => string.Equals(p.Name, memberName, StringComparison.OrdinalIgnoreCase))
               ?? properties.FirstOrDefault(p => string.Equals(GetMemberName(p), memberName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Gets the data member name of a property, or its name when it sets none.
    /// </summary>
    /// <param name="property">The property.</param>
    /// <returns>The member name.</returns>
    protected static string GetMemberName(PropertyInfo property)
    {
        var dataMember = property.GetCustomAttribute<DataMemberAttribute>(true);
        return string.IsNullOrEmpty(dataMember?.Name) ? property.Name : dataMember.Name;
    }

    private TItem AddItem<TItem>(TItem item) where TItem : FormMetadataItem
    {
        item.Order = this.FormMetadata.Items.Count;
        this.FormMetadata.Items.Add(item);
        return item;
    }
}
