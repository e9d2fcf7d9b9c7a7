// Stand-in for the platform's other modules: the form of the sample site.
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Configuration.Services;

namespace FendaVia.Em2s.Sample;

/// <summary>
/// The site form: every data member, the code marked required, and the flow read-only
/// (it is created with the site).
/// </summary>
public sealed class SampleFormMetadataBuilder : IFormMetadataBuilder
{
    /// <inheritdoc />
    public void Configure(IFormMetadataService service)
    {
        ArgumentNullException.ThrowIfNull(service);

        var site = service.ForType<SampleSite>(AllFieldsBehavior.Include);
        var code = site.Field(s => s.Code);
        code.IsRequired = true;
        code.IsVisible = true;
        var flow = site.Field(s => s.Flow);
        flow.IsVisible = true;
        flow.IsReadonly = true;
    }
}
