namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Declares edition forms; every registered builder configures the form service when it is created.
/// </summary>
public interface IFormMetadataBuilder
{
    /// <summary>
    /// Adds or changes forms on the given service.
    /// </summary>
    /// <param name="service">The form metadata service being built.</param>
    void Configure(IFormMetadataService service);
}
