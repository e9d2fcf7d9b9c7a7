using FendaVia.Em2s;
using FendaVia.Em2s.Configuration.Services.AssetProvider;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// An entity of a synchronization preview as shown to the user.
    /// </summary>
    public class AssetSynchronizedEntity
    {
        /// <summary>
        /// Creates a preview entry.
        /// </summary>
        /// <param name="id">The entity id.</param>
        /// <param name="typeDisplayName">The display name of the entity type.</param>
        /// <param name="name">The entity name.</param>
        /// <param name="additionalFieldValues">Values of the additional entity fields.</param>
        public AssetSynchronizedEntity(Guid id, LocalizableString typeDisplayName, string name, IEnumerable<AssetAdditionalFieldValue>? additionalFieldValues)
        {
            this.Id = id;
            this.TypeDisplayName = typeDisplayName?.ToString();
            this.Name = name;
            this.AdditionalFieldValues = additionalFieldValues?.ToArray() ?? [];
        }

        /// <summary>
        /// The entity id.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// The display name of the entity type.
        /// </summary>
        public string? TypeDisplayName { get; }

        /// <summary>
        /// The entity name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Values of the additional entity fields.
        /// </summary>
        public IReadOnlyCollection<AssetAdditionalFieldValue> AdditionalFieldValues { get; }
    }
}
