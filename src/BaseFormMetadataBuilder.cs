using System.ComponentModel.DataAnnotations;
using System.Reflection;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Declares the edition form of one type: its fields and display options.
/// </summary>
public class BaseFormMetadataBuilder
{
    private readonly IModelMetadata modelMetadata;

    /// <summary>
    /// Initializes a new instance of the <see cref="BaseFormMetadataBuilder" /> class.
    /// </summary>
    /// <param name="formMetadata">The form being built.</param>
    /// <param name="modelMetadata">The model metadata, used for display names.</param>
    public BaseFormMetadataBuilder(FormMetadata formMetadata, IModelMetadata modelMetadata)
    {
        this.FormMetadata = formMetadata ?? throw new ArgumentNullException(nameof(formMetadata));
        this.modelMetadata = modelMetadata ?? throw new ArgumentNullException(nameof(modelMetadata));
    }

    /// <summary>
    /// Gets the form being built.
    /// </summary>
    public FormMetadata FormMetadata { get; }

    /// <summary>
    /// Returns the top-level field of the given property, adding it at the end of the form if absent.
    /// A new field takes its display name from the model metadata and its required flag from
    /// <see cref="RequiredAttribute" />.
    /// </summary>
    /// <param name="property">The property of the form type.</param>
    /// <returns>The field.</returns>
    protected FormMetadataField Field(PropertyInfo property)
    {
        ArgumentNullException.ThrowIfNull(property);
        var name = GetMemberName(property);
        var existing = this.FormMetadata.Items.OfType<FormMetadataField>()
            .FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        if (existing != null)
        {
            return existing;
        }

        var displayName = this.modelMetadata.GetTypeMetadata(this.FormMetadata.Type)?.Properties
            .FirstOrDefault(p => p.Name == property.Name)?.DisplayName;
        var created = new FormMetadataField(name, property.PropertyType.FullName, displayName)
        {
            IsRequired = property.GetCustomAttribute<RequiredAttribute>(true) != null,
            Order = this.FormMetadata.Items.Count
        };
        this.FormMetadata.Items.Add(created);
        return created;
    }

    /// <summary>
    /// Gets the data member name of a property, or its name when it sets none.
    /// </summary>
    /// <param name="property">The property.</param>
    /// <returns>The member name.</returns>
    protected static string GetMemberName(PropertyInfo property) => MetadataHelper.GetDataMemberName(property) ?? property.Name;
}
