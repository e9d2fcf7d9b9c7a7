// Stand-in for the platform: the base of the data providers an asset connector synchronizes through.
using System.Runtime.Serialization;
using FendaVia.Em2s;
using Lordetro.Em2s.Configuration.Services;

namespace Lordetro.Em2s.Application.AssetConnector;

/// <summary>
/// A data provider of an asset connector: reads an external asset source (an uploaded file or its own
/// settings) and tells which configuration entities to add, update and delete.
/// </summary>
[DataContract(Name = "AssetConnectorProviderBase", Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
public abstract class AssetConnectorProviderBase : EntityBase
{
    /// <summary>
    /// Reads the asset source and returns the changes to propose; nothing is written to the configuration here.
    /// </summary>
    /// <param name="context">The services and the uploaded file, if any.</param>
    /// <returns>The proposed additions, updates, deletions and logs.</returns>
    public abstract Task<AssetProviderSynchronizationResult> SynchronizeAsync(AssetConnectorProviderContext context);
}
