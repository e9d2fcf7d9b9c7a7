namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// A configuration entity that can run an asset synchronization (the asset connector).
    /// </summary>
    public interface IAssetSynchronizationEntity
    {
        /// <summary>
        /// Whether the synchronization needs an uploaded file (the tree then offers the "with input" command).
        /// </summary>
        bool RequiresInput { get; }

        /// <summary>
        /// Runs the synchronization and returns the changes its data provider proposes.
        /// </summary>
        /// <param name="context">The connector id and the uploaded file, if any.</param>
        /// <returns>The proposed changes and logs.</returns>
        Task<AssetProviderSynchronizationResult> SynchronizeAsync(AssetConnectorContext context);
    }
}
