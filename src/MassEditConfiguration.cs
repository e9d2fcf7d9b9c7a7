namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// The whole mass-edit configuration: views by kind, column converters, and filters by kind.
/// </summary>
public class MassEditConfiguration
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MassEditConfiguration" /> class.
    /// </summary>
    /// <param name="views">The views.</param>
    /// <param name="columnConverters">The column converters.</param>
    /// <param name="filters">The filter entries.</param>
    public MassEditConfiguration(IEnumerable<MassEditViewMetadata> views, IEnumerable<MassEditColumnConverterMetadata> columnConverters,
        IEnumerable<MassEditViewColumnFilter> filters)
    {
        var viewList = (views ?? []).ToList();
        this.Views = Enum.GetValues<MassEditViewType>().ToDictionary(
            viewType => viewType.ToString().ToLowerInvariant(),
            viewType => (IReadOnlyList<MassEditViewMetadata>)viewList.Where(v => v.ViewType == viewType).ToList());
        this.ColumnConverters = (columnConverters ?? []).ToList();
        this.Filters = (filters ?? [])
            .GroupBy(f => f.FilterTypeName)
            .ToDictionary(g => g.Key, g => (IReadOnlyList<MassEditViewColumnFilter>)g.ToList());
    }

    /// <summary>
    /// Gets the views keyed by the lower-case view kind; every kind has an entry, possibly empty.
    /// </summary>
    public IReadOnlyDictionary<string, IReadOnlyList<MassEditViewMetadata>> Views { get; }

    /// <summary>
    /// Gets the column converters.
    /// </summary>
    public IReadOnlyList<MassEditColumnConverterMetadata> ColumnConverters { get; }

    /// <summary>
    /// Gets the filter entries keyed by the lower-case filter kind; only kinds with entries are present.
    /// </summary>
    public IReadOnlyDictionary<string, IReadOnlyList<MassEditViewColumnFilter>> Filters { get; }
}
