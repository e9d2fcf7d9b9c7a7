namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// The kinds of filters a mass-edit view offers.
/// </summary>
public enum MassEditViewFilterType
{
    /// <summary>
    /// Filters on the type of the parent entity.
    /// </summary>
    ParentType,

    /// <summary>
    /// Filters on the type of the time series source.
    /// </summary>
    Source
}
