namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// What a synchronization request names: the connector to run and the uploaded file, if any.
    /// </summary>
    public class AssetConnectorContext
    {
        /// <summary>
        /// The id of the asset connector entity.
        /// </summary>
        public Guid AssetConnectorId { get; init; }

        /// <summary>
        /// The uploaded file content, or null when synchronizing without a file.
        /// </summary>
        public byte[]? AssetConnectorFileContent { get; init; }
    }
}
