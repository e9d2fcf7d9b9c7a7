using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// One type offered by a mass-edit filter.
/// </summary>
public class MassEditViewColumnFilter
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MassEditViewColumnFilter" /> class.
    /// </summary>
    /// <param name="filterType">The filter the type belongs to.</param>
    /// <param name="displayName">The displayed name of the type.</param>
    /// <param name="typeName">The data contract full name of the type.</param>
    public MassEditViewColumnFilter(MassEditViewFilterType filterType, LocalizableString? displayName, string typeName)
    {
        this.FilterType = filterType;
        this.TypeName = typeName;
        this.DisplayName = displayName?.ToString() ?? typeName;
    }

    /// <summary>
    /// Gets the filter the type belongs to.
    /// </summary>
    public MassEditViewFilterType FilterType { get; }

    /// <summary>
    /// Gets the lower-case name of the filter, the key it is listed under.
    /// </summary>
    public string FilterTypeName => this.FilterType.ToString().ToLowerInvariant();

    /// <summary>
    /// Gets the displayed name of the type (its data contract name when it has none).
    /// </summary>
    public string DisplayName { get; }

    /// <summary>
    /// Gets the data contract full name of the type.
    /// </summary>
    public string TypeName { get; }
}
