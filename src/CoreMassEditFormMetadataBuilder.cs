using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
///     Service that generates the metadata for mass edit of logical model
/// </summary>
internal class CoreMassEditFormMetadataBuilder : IMassEditTableMetadataBuilder
{
    /// <summary>
    ///     Configures service.
    /// </summary>
    /// <param name="service">
    ///     Instance of <see cref="IMassEditionBuilderContext" />.
    /// </param>
    public void Configure(IMassEditionBuilderContext service)
    {
        // The column converter and the source filter are registered for the same source type.
        service.AddObjectColumnConverter<NoneDataConnectorSource>();
        service.Addfilter<NoneDataConnectorSource>(MassEditViewFilterType.Source);
    }
}
