namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Declares mass-edit views, column converters and filters; every registered builder configures the
/// mass-edition context when it is created.
/// </summary>
public interface IMassEditTableMetadataBuilder
{
    /// <summary>
    /// Adds views, converters and filters to the context.
    /// </summary>
    /// <param name="service">The mass-edition context being built.</param>
    void Configure(IMassEditionBuilderContext service);
}
