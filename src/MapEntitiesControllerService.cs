/*
 * Creates, updates and links map entities through the entity repository, and lists the concrete
 * entity types that can be placed on the map. Edge geometry is handled as NetTopologySuite line
 * strings whose X is longitude and Y is latitude. Inserting a localizable entity into an edge
 * projects its location onto the line, cuts the line into two parts, builds a new edge for the far
 * part through the normal edge creation path and shortens the original edge to end at the entity.
 * Every new entity name gets a current local timestamp appended.
 */
using NetTopologySuite.Geometries;
using NetTopologySuite.LinearReferencing;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services
{
    public class MapEntitiesControllerService : IMapEntitiesControllerService
    {
        /// <summary>
        /// The slash and colons in a custom format string are replaced by the current culture's
        /// date and time separators, and the seven fractional-second digits make names created in
        /// quick succession differ.
        /// </summary>
        private const string EntityNameDateTimeFormat = "dd/MM/yyyy HH:mm:ss.fffffff";

        private readonly IEntitiesIconCssClassContainer entitiesIconCssClassContainer;
        private readonly IModelMetadata modelMetadata;
        private readonly ITimeService timeService;
        private readonly IEntityRepository entityRepository;

        public MapEntitiesControllerService(
            IEntitiesIconCssClassContainer entitiesIconCssClassContainer,
            IModelMetadata modelMetadata,
            ITimeService timeService,
            IEntityRepository entityRepository)
        {
            this.entitiesIconCssClassContainer = entitiesIconCssClassContainer;
            this.modelMetadata = modelMetadata;
            this.entityRepository = entityRepository;
            this.timeService = timeService;
        }

        public IEnumerable<LocalizableMapEntityType> GetAvailableLocalizableMapEntityTypes()
        {
            return GetEntityTypeMetadata<ILocalizableEntity>().Select(typeM => typeM.ToLocalizableMapEntityType(entitiesIconCssClassContainer));
        }

        public IEnumerable<EdgeMapEntityType> GetAvailableEdgeMapEntityTypes()
        {
            return GetEntityTypeMetadata<IEdgeEntity>().Select(typeM => typeM.ToEdgeMapEntityType(entitiesIconCssClassContainer));
        }

        public LocalizableMapEntity CreateLocalizableMapEntity(CreateLocalizableMapEntityObjectInfo createLocalizableMapEntityObjectInfo)
        {
            var createObjectInfo = new CreateObjectInfo()
            {
                DataContractFullName = createLocalizableMapEntityObjectInfo.DataContractFullName,
                EntityName = $"{createLocalizableMapEntityObjectInfo.Name}_{timeService.GetCurrentLocalTime().ToString(EntityNameDateTimeFormat)}",
                SaveEntityAfterCreate = true,
            };

            // The entity is created with save-after-create set, and is saved once more after its
            // location has been assigned.
            var localizableEntity = entityRepository.CreateObject<ILocalizableEntity>(createObjectInfo, true);
            localizableEntity.Location = new Location(createLocalizableMapEntityObjectInfo.Location.Latitude, createLocalizableMapEntityObjectInfo.Location.Longitude);

            return entityRepository.SaveEntity(localizableEntity).ToLocalizableMapEntityDto();
        }

        public IEnumerable<MapViewObject> CreateEdgeMapEntity(CreateEdgeMapEntityObjectInfo createEdgeMapEntityObjectInfo)
        {
            // The check runs before anything is created, so a request with no previous ids leaves
            // the repository untouched.
            if (!createEdgeMapEntityObjectInfo.PreviousIds.Any())
            {
                throw new ArgumentException($"Cannot create an {nameof(EdgeMapEntity)} which has no previous entities");
            }

            var createObjectInfo = new CreateObjectInfo()
            {
                DataContractFullName = createEdgeMapEntityObjectInfo.DataContractFullName,
                EntityName = $"{createEdgeMapEntityObjectInfo.Name}_{timeService.GetCurrentLocalTime().ToString(EntityNameDateTimeFormat)}",
                SaveEntityAfterCreate = true,
            };

            var edgeEntity = entityRepository.CreateObject<IEdgeEntity>(createObjectInfo, true);
            // Each input point maps to a Coordinate as (Longitude, Latitude), so X holds longitude
            // and Y latitude.
            var coordinates = createEdgeMapEntityObjectInfo.LineStringCoordinates.Select(p => new NetTopologySuite.Geometries.Coordinate(p.Longitude, p.Latitude)).ToArray();
            edgeEntity.LineString = NetTopologySuite.Geometries.GeometryFactory.Default.CreateLineString(coordinates);

            foreach (var id in createEdgeMapEntityObjectInfo.PreviousIds)
            {
                // GetRequiredEntity is used for every linked id, so any id the repository cannot
                // resolve stops the creation before the edge is saved.
                var previousEntity = entityRepository.GetRequiredEntity<EntityBase>(id);
                edgeEntity.PreviousEntities.Add(previousEntity);
            }

            foreach (var id in createEdgeMapEntityObjectInfo.NextIds)
            {
                var nextEntity = entityRepository.GetRequiredEntity<EntityBase>(id);
                edgeEntity.NextEntities.Add(nextEntity);
            }

            var outputObjects = new List<MapViewObject>();

            entityRepository.SaveEntity(edgeEntity);
            
            var edgeMapEntityDto = edgeEntity.ToEdgeMapEntityDto();
            outputObjects.Add(edgeMapEntityDto);

            // if we create an edge with no outputs, we also need to create a ConnectionPoint at the end of it
            if (!edgeEntity.NextEntities.Any())
            {
                // This ConnectionPoint is built from the last input coordinate and only returned
                // alongside the edge DTO; the repository is not called for it here.
                var connectionPoint = new ConnectionPoint
                {
                    Location = createEdgeMapEntityObjectInfo.LineStringCoordinates.Last(),
                };
                connectionPoint.PreviousEdgeEntities.Add(edgeEntity);
                outputObjects.Add(connectionPoint);
            }

            return outputObjects;
        }

        public LocalizableMapEntity UpdateLocalizableMapEntity(Guid id, UpdateLocalizableMapEntityObjectInfo updateLocalizableEntityObjectInfo)
        {
            var localizableEntity = entityRepository.GetRequiredEntity<ILocalizableEntity>(id);

            // Only the location changes; name, type and links stay as stored.
            localizableEntity.Location = new Location(updateLocalizableEntityObjectInfo.Location.Latitude, updateLocalizableEntityObjectInfo.Location.Longitude);
            return entityRepository.SaveEntity(localizableEntity).ToLocalizableMapEntityDto();
        }

        public void UpdateEdgeMapEntity(Guid id, UpdateEdgeMapEntityObjectInfo updateEdgeEntityObjectInfo)
        {
            var edgeEntity = entityRepository.GetRequiredEntity<IEdgeEntity>(id);

            var coordinates = updateEdgeEntityObjectInfo.LineStringCoordinates.Select(p => new NetTopologySuite.Geometries.Coordinate(p.Longitude, p.Latitude)).ToArray();
            edgeEntity.LineString = NetTopologySuite.Geometries.GeometryFactory.Default.CreateLineString(coordinates);

            entityRepository.SaveEntity(edgeEntity);
        }

        public EdgeMapEntitySplit SplitEdgeMapEntity(LocalizableMapEntity localizableEntity, Guid edgeId)
        {
            var edgeEntity = entityRepository.GetRequiredEntity<IEdgeEntity>(edgeId);

            // The point uses the same (Longitude, Latitude) to (X, Y) order as edge coordinates,
            // so it lies in the same space as the line string.
            var entityPoint = NetTopologySuite.Geometries.GeometryFactory.Default.CreatePoint(new NetTopologySuite.Geometries.Coordinate(localizableEntity.Location.Longitude, localizableEntity.Location.Latitude));
            var (updatedEdgeLineString, createdEdgeLineString) = SplitLineStringIntoTwoParts(edgeEntity.LineString, entityPoint);

            // The new edge must be generated before the original is adjusted, because generation
            // copies the original's next links while adjustment clears them; in the other order
            // the new edge would only receive the inserted entity.
            var newEdgeMapEntity = GenerateEdgeMapEntity(localizableEntity, edgeEntity, createdEdgeLineString);
            var modifiedEdgeMapEntity = AdjustEdgeMapEntity(localizableEntity, edgeEntity, updatedEdgeLineString);

            return new EdgeMapEntitySplit
            {
                ModifiedEdgeMapEntity = modifiedEdgeMapEntity,
                NewEdgeMapEntity = newEdgeMapEntity
            };
        }

        /// <summary>
        /// Splits at the point's projection onto the line. For a line from (0,0) to (10,0) and a
        /// point at (4,3), the projection is at length 4, so the first part runs (0,0) to (4,0) and
        /// the second (4,0) to (10,0). A point beyond either end projects onto that end, leaving
        /// one part with zero length.
        /// </summary>
        private static (LineString, LineString) SplitLineStringIntoTwoParts(LineString lineString, Point entityPoint)
        {
            var startEdgeLinearLocation = new LinearLocation(0, 0.0);
            var localizableEntityLinearLocationOnEdge = ComputeLinearLocationOfTheEntityCoordinateOnLineString(lineString, entityPoint);
            var endEdgeLinearLocation = LinearLocation.GetEndLocation(lineString);

            var updatedEdgeLineString = ExtractLineStringFromLinearLocation(lineString, startEdgeLinearLocation, localizableEntityLinearLocationOnEdge);
            var createdEdgeLineString = ExtractLineStringFromLinearLocation(lineString, localizableEntityLinearLocationOnEdge, endEdgeLinearLocation);

            return (updatedEdgeLineString, createdEdgeLineString);
        }

        private static LinearLocation ComputeLinearLocationOfTheEntityCoordinateOnLineString(LineString lineString, Point entityPoint)
        {
            // Project gives a distance along the line, and the length location map turns it into a
            // segment index plus a fraction, the form ExtractLineByLocation needs.
            var lengthLocationMap = new LengthLocationMap(lineString);
            var lengthIndexedLine = new LengthIndexedLine(lineString);
            var indexOfLocalizableEntityOnLine = lengthIndexedLine.Project(entityPoint.Coordinate);
            return lengthLocationMap.GetLocation(indexOfLocalizableEntityOnLine);
        }

        private static LineString ExtractLineStringFromLinearLocation(LineString lineString, LinearLocation startLinearLocation, LinearLocation endLinearLocation)
        {
            // The cast holds because extracting between two locations of a LineString yields a
            // LineString.
            return (LineString)new ExtractLineByLocation(lineString).Extract(startLinearLocation, endLinearLocation);
        }

        private EdgeMapEntity AdjustEdgeMapEntity(LocalizableMapEntity localizableEntity, IEdgeEntity edgeEntity, LineString updatedEdgeLineString)
        {
            // Reloads the inserted entity by id because the DTO cannot be placed in the edge's
            // entity collections.
            var linkedEntity = entityRepository.GetRequiredEntity<ILocalizableEntity>(localizableEntity.Id) as EntityBase;

            edgeEntity.LineString = updatedEdgeLineString;
            // After the split the shortened edge leads only into the inserted entity; its former
            // next entities move to the new edge.
            edgeEntity.NextEntities.Clear();
            edgeEntity.NextEntities.Add(linkedEntity!);
            entityRepository.SaveEntity(edgeEntity);
            return edgeEntity.ToEdgeMapEntityDto();
        }

        private EdgeMapEntity GenerateEdgeMapEntity(LocalizableMapEntity localizableEntity, IEdgeEntity edgeEntity, LineString createdEdgeLineString)
        {
            // Single requires exactly one metadata entry for the edge's runtime type, so the new
            // edge gets the same concrete type as the one being split.
            var edgeTypeMetadata = modelMetadata.Types.Single(o => o.ClrType == edgeEntity.GetType());
            var dataContractFullName = edgeTypeMetadata.DataContractFullName;
            var entityDisplayName = modelMetadata.GetDisplayName(edgeEntity.GetType());

            var lineStringCoordinates = createdEdgeLineString.Coordinates.Select(p => new MapCoordinate(p.X, p.Y)).ToArray();

            // The inserted entity becomes the new edge's only previous entity, which satisfies the
            // non-empty check in CreateEdgeMapEntity; the display name is given the usual
            // timestamp suffix there.
            var createEdgeMapEntityObjectInfo = new CreateEdgeMapEntityObjectInfo
            {
                Name = (string)entityDisplayName,
                DataContractFullName = dataContractFullName,
                LineStringCoordinates = lineStringCoordinates,
                PreviousIds = new[] { localizableEntity.Id }
            };

            var mapEntities = CreateEdgeMapEntity(createEdgeMapEntityObjectInfo);

            // The created list may also hold a ConnectionPoint, so the edge is picked out by type,
            // then reloaded as an entity so links can be added.
            var generatedEdge = entityRepository.GetRequiredEntity<IEdgeEntity>(mapEntities.Single(s => s is EdgeMapEntity).Id);
            generatedEdge.NextEntities.AddRange(edgeEntity.NextEntities);

            return entityRepository.SaveEntity(generatedEdge).ToEdgeMapEntityDto();
        }

        private IEnumerable<TypeMetadata> GetEntityTypeMetadata<T>() where T : IEntityBase
        {
            // OfType skips metadata entries of other kinds, and abstract types and interfaces are
            // dropped so only instantiable entity types are offered.
            return modelMetadata.Types.OfType<TypeMetadata>().Where(t => typeof(T).IsAssignableFrom(t.ClrType) && !t.ClrType.IsAbstract && !t.ClrType.IsInterface);
        }
    }
}
