using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Collects the mass-edit views, column converters and filters, and hands them out as one configuration.
/// </summary>
public interface IMassEditionBuilderContext
{
    /// <summary>
    /// Returns everything collected so far as one configuration.
    /// </summary>
    MassEditConfiguration GetConfiguration();

    /// <summary>
    /// Adds a view of entities of type <typeparamref name="T" />, or returns the matching one.
    /// </summary>
    MassEditViewMetadata<T> AddView<T>(MassEditViewType viewType, MassEditViewFilterType? filterType, bool enableEntityCreation = false, string? rowConverterName = null) where T : IEntityBase;

    /// <summary>
    /// Adds the column converter of type <typeparamref name="T" />, or returns the one already added.
    /// </summary>
    MassEditColumnConverterMetadata<T> AddObjectColumnConverter<T>() where T : class;

    /// <summary>
    /// Adds type <typeparamref name="T" /> to the filter of the given kind.
    /// </summary>
    void Addfilter<T>(MassEditViewFilterType type);
}
