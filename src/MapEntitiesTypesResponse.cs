/*
 * Carries the two lists of placeable map-entity types; the constructor starts both as empty arrays
 * so they are not null unless assigned.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    public class MapEntitiesTypesResponse
    {
        public MapEntitiesTypesResponse()
        {
            this.LocalizableMapEntityTypes = Array.Empty<LocalizableMapEntityType>();
            this.EdgeMapEntityTypes = Array.Empty<EdgeMapEntityType>();
        }

        public IReadOnlyCollection<LocalizableMapEntityType> LocalizableMapEntityTypes { get; set; }

        public IReadOnlyCollection<EdgeMapEntityType> EdgeMapEntityTypes { get; set; }
    }
}
