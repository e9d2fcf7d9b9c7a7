// Stand-in for the platform: what an asset connector hands to its data provider.
namespace Lordetro.Em2s.Application.AssetConnector;

/// <summary>
/// The services and the input of one synchronization run of a data provider.
/// </summary>
public class AssetConnectorProviderContext
{
    /// <summary>
    /// The services of the running scope (null when the connector runs detached from the platform).
    /// </summary>
    public IServiceProvider? ServiceProvider { get; init; }

    /// <summary>
    /// The content of the uploaded file, or null when the synchronization was started without a file.
    /// </summary>
    public byte[]? AssetConnectorFileContent { get; init; }
}
