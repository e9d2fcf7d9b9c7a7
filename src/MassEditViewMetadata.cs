using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// A mass-edit view: a table of one entity type, with its filter, row converter and column options.
/// </summary>
public abstract class MassEditViewMetadata : MassEditMetadataBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MassEditViewMetadata" /> class.
    /// </summary>
    /// <param name="viewType">The kind of view.</param>
    /// <param name="members">The members shown as columns.</param>
    /// <param name="typeMetadata">The model metadata of the entity type.</param>
    /// <param name="filterType">The filter the view offers, if any.</param>
    /// <param name="enableEntityCreation">Whether entities can be created from the view.</param>
    /// <param name="rowConverterName">The name of the row converter, if any.</param>
    protected MassEditViewMetadata(MassEditViewType viewType, IEnumerable<MassEditMetadataMember> members, TypeMetadataBase typeMetadata,
        MassEditViewFilterType? filterType, bool enableEntityCreation, string? rowConverterName)
        : base(typeMetadata, members)
    {
        this.ViewType = viewType;
        this.FilterType = filterType;
        this.EnableEntityCreation = enableEntityCreation;
        this.RowConverterName = rowConverterName;
        this.DataMemberCustomDisplayName = new Dictionary<string, LocalizableString>(StringComparer.OrdinalIgnoreCase);
        this.ReferenceEntityAdditionalProperties = new List<string>();
    }

    /// <summary>
    /// Gets the kind of view.
    /// </summary>
    public MassEditViewType ViewType { get; }

    /// <summary>
    /// Gets the filter the view offers, if any.
    /// </summary>
    public MassEditViewFilterType? FilterType { get; }

    /// <summary>
    /// Gets the lower-case name of the filter, or null.
    /// </summary>
    public string? FilterTypeName => this.FilterType?.ToString().ToLowerInvariant();

    /// <summary>
    /// Gets a value indicating whether entities can be created from the view.
    /// </summary>
    public bool EnableEntityCreation { get; }

    /// <summary>
    /// Gets the name of the row converter, if any.
    /// </summary>
    public string? RowConverterName { get; }

    /// <summary>
    /// Gets the display names that replace the member display names, keyed by property path (case ignored).
    /// </summary>
    public IDictionary<string, LocalizableString> DataMemberCustomDisplayName { get; }

    /// <summary>
    /// Gets the paths of the entity properties shown next to each referenced row.
    /// </summary>
    public IList<string> ReferenceEntityAdditionalProperties { get; }
}

/// <summary>
/// A mass-edit view of entities of type <typeparamref name="T" />.
/// </summary>
/// <typeparam name="T">The entity type.</typeparam>
public class MassEditViewMetadata<T> : MassEditViewMetadata
    where T : IEntityBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MassEditViewMetadata{T}" /> class.
    /// </summary>
    /// <param name="viewType">The kind of view.</param>
    /// <param name="members">The members shown as columns.</param>
    /// <param name="typeMetadata">The model metadata of <typeparamref name="T" />.</param>
    /// <param name="filterType">The filter the view offers, if any.</param>
    /// <param name="enableEntityCreation">Whether entities can be created from the view.</param>
    /// <param name="rowConverterName">The name of the row converter, if any.</param>
    public MassEditViewMetadata(MassEditViewType viewType, IEnumerable<MassEditMetadataMember> members, TypeMetadataBase typeMetadata,
        MassEditViewFilterType? filterType, bool enableEntityCreation = false, string? rowConverterName = null)
        : base(viewType, members, typeMetadata, filterType, enableEntityCreation, rowConverterName)
    {
    }

    /// <summary>
    /// Replaces the display name of the member at the given path.
    /// </summary>
    /// <param name="propertyPath">The property path.</param>
    /// <param name="displayName">The display name.</param>
    /// <returns>This view.</returns>
    public MassEditViewMetadata<T> WithDataMemberCustomDisplayName(string propertyPath, LocalizableString displayName)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(propertyPath, nameof(propertyPath));
        this.DataMemberCustomDisplayName[propertyPath] = displayName;
        return this;
    }

    /// <summary>
    /// Shows the given entity properties next to each referenced row.
    /// </summary>
    /// <param name="propertyPaths">The property names.</param>
    /// <returns>This view.</returns>
    public MassEditViewMetadata<T> WithReferenceEntityAdditionalProperties(params string[] propertyPaths)
    {
        foreach (var propertyPath in propertyPaths ?? [])
        {
            if (!this.ReferenceEntityAdditionalProperties.Contains(propertyPath, StringComparer.OrdinalIgnoreCase))
            {
                this.ReferenceEntityAdditionalProperties.Add(propertyPath);
            }
        }

        return this;
    }
}
