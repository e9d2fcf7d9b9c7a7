namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// The kinds of mass-edit views.
/// </summary>
public enum MassEditViewType
{
    /// <summary>
    /// A table of entities.
    /// </summary>
    Entity,

    /// <summary>
    /// A table of the time series referenced by entities.
    /// </summary>
    TimeSeries
}
