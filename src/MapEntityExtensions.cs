/*
 * Maps domain entities and type metadata to the DTOs sent to the map client. Coordinates stay in
 * longitude, latitude order, matching the X, Y order of the stored line strings.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Core.Connectors;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services
{
    internal static class MapEntityExtensions
    {
        internal static LocalizableMapEntity ToLocalizableMapEntityDto(this ILocalizableEntity localizableEntity)
        {
            return new LocalizableMapEntity()
            {
                Id = localizableEntity.Id,
                Name = localizableEntity.Name,
                TypeName = localizableEntity.GetType().Name,
                Location = localizableEntity.Location.ToMapEntityLocation()
            };
        }

        internal static EdgeMapEntity ToEdgeMapEntityDto(this IEdgeEntity edgeEntity)
        {
            return new EdgeMapEntity()
            {
                Id = edgeEntity.Id,
                Name = edgeEntity.Name,
                TypeName = edgeEntity.GetType().Name,
                LineStringCoordinates = edgeEntity.LineString.Coordinates.Select(p => new MapCoordinate(p.X, p.Y)).ToArray(),
                PreviousIds = edgeEntity.PreviousEntities.Select(p => p.Id).ToArray(),
                NextIds = edgeEntity.NextEntities.Select(p => p.Id).ToArray()
            };
        }

        internal static LocalizableMapEntityType ToLocalizableMapEntityType(this TypeMetadataBase typeMetadata, IEntitiesIconCssClassContainer entitiesIconCssClassContainer)
        {
            return new LocalizableMapEntityType
            {
                DataContractFullName = typeMetadata.DataContractFullName,
                DisplayName = typeMetadata.Name,
                TypeName = typeMetadata.DataContractName,
                CssIconClass = entitiesIconCssClassContainer.GetIconCssClass(typeMetadata.ClrType)
            };
        }

        internal static EdgeMapEntityType ToEdgeMapEntityType(this TypeMetadataBase typeMetadata, IEntitiesIconCssClassContainer entitiesIconCssClassContainer)
        {
            // Built from the same fields as the localizable mapping; only the resulting DTO type
            // differs.
            return new EdgeMapEntityType
            {
                DataContractFullName = typeMetadata.DataContractFullName,
                DisplayName = typeMetadata.Name,
                TypeName = typeMetadata.DataContractName,
                CssIconClass = entitiesIconCssClassContainer.GetIconCssClass(typeMetadata.ClrType)
            };
        }

        private static MapCoordinate? ToMapEntityLocation(this Location? location)
        {
            // An entity without a location gives a DTO with a null location instead of throwing.
            if (location is null)
            {
                return null;
            }

            return new MapCoordinate(location.Longitude, location.Latitude);
        }
    }
}
