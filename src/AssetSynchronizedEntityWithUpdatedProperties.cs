using FendaVia.Em2s;
using FendaVia.Em2s.Configuration.Services.AssetProvider;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// An updated entity of a synchronization preview, with the properties the update changes.
    /// </summary>
    public class AssetSynchronizedEntityWithUpdatedProperties : AssetSynchronizedEntity
    {
        /// <summary>
        /// Creates a preview entry for an update.
        /// </summary>
        /// <param name="id">The entity id.</param>
        /// <param name="typeDisplayName">The display name of the entity type.</param>
        /// <param name="name">The entity name.</param>
        /// <param name="additionalFieldValues">Values of the additional entity fields.</param>
        /// <param name="updatedProperties">The property changes (their paths are what a confirmation selects).</param>
        public AssetSynchronizedEntityWithUpdatedProperties(
            Guid id,
            LocalizableString typeDisplayName,
            string name,
            IEnumerable<AssetAdditionalFieldValue>? additionalFieldValues,
            IEnumerable<EntityPropertyChange>? updatedProperties)
            : base(id, typeDisplayName, name, additionalFieldValues)
        {
            this.UpdatedProperties = updatedProperties?.ToArray() ?? [];
        }

        /// <summary>
        /// The property changes.
        /// </summary>
        public IReadOnlyCollection<EntityPropertyChange> UpdatedProperties { get; }
    }
}
