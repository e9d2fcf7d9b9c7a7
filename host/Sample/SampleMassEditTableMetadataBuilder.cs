// Stand-in for the platform's other modules: the sample model's mass-edit configuration (time-series bulk edition of the sites).
using Lordetro.Em2s.Configuration.Services;

namespace FendaVia.Em2s.Sample;

/// <summary>
/// Offers the sites' time series to the bulk edition: a time-series view of <see cref="SampleSite"/> (its flow
/// shown as "Site flow", its code next to each row) and the site in the parent type filter.
/// </summary>
public sealed class SampleMassEditTableMetadataBuilder : IMassEditTableMetadataBuilder
{
    /// <summary>
    /// The display name the view gives to the site's flow.
    /// </summary>
    public const string FlowDisplayName = "Site flow";

    /// <inheritdoc />
    public void Configure(IMassEditionBuilderContext service)
    {
        ArgumentNullException.ThrowIfNull(service);

        service.AddView<SampleSite>(MassEditViewType.TimeSeries, MassEditViewFilterType.ParentType)
            .WithDataMemberCustomDisplayName("Flow", LocalizableString.FromString(FlowDisplayName))
            .WithReferenceEntityAdditionalProperties(nameof(SampleSite.Code));
        service.Addfilter<SampleSite>(MassEditViewFilterType.ParentType);
    }
}
