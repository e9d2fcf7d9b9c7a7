/*
 * Builds the map content for a map view configuration request by turning stored entities into map
 * layers. GetAsync validates the query, then adds marker layers for localizable entities, geometry
 * layers for edge entities, and then whatever each injected additional provider returns, in that
 * order. Both built-in builders follow one path: pick concrete type metadata, narrow it by the
 * query's layer ids, load entities of those types, and route each entity into a layer keyed by its
 * runtime type. Layers that end up with no items are left out.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Map;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using Lordetro.Em2s.Configuration.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static FendaVia.Em2s.ValidationHelper;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// Map view Configuration Content Provider.
    /// </summary>
    internal class MapViewConfigurationContentProvider : IMapContentProvider
    {
        private readonly FendaVia.Em2s.Metadata.IModelMetadata modelMetadata;
        private readonly IEntityRepository entityRepository;
        private readonly IEntitiesIconCssClassContainer entitiesIconCssClassContainer;
        /// <summary>
        /// Each registered provider is asked in GetAsync after the built-in layers; an empty
        /// sequence simply adds no extra layers.
        /// </summary>
        private readonly IEnumerable<IMapViewConfigurationAdditionalMapLayersProvider> additionalMapLayersProviders;

        public MapViewConfigurationContentProvider(
            FendaVia.Em2s.Metadata.IModelMetadata modelMetadata,
            IEntityRepository entityRepository,
            IEntitiesIconCssClassContainer entitiesIconCssClassContainer,
            IEnumerable<IMapViewConfigurationAdditionalMapLayersProvider> additionalMapLayersProviders)
        {
            this.modelMetadata = modelMetadata;
            this.entityRepository = entityRepository;
            this.entitiesIconCssClassContainer = entitiesIconCssClassContainer;
            this.additionalMapLayersProviders = additionalMapLayersProviders;
        }

        public Task<MapContent> GetAsync(MapContentQuery query, CancellationToken cancellationToken = default)
        {
            // Context is not read in this class but must be present before any work starts; it
            // travels inside the query to the additional providers.
            IsNotNull(query, nameof(query));
            IsNotNull(query.Context, nameof(query.Context));
            IsNotNull(query.Source, nameof(query.Source));

            // Only map view configuration sources are served; any other source type is rejected
            // with ArgumentException instead of yielding an empty result.
            if (query.Source is not MapViewConfigurationContentSource)
            {
                throw new ArgumentException($"{nameof(query.Source)} in {nameof(query)} must be of type MapViewConfigurationContentSource");
            }

            var result = new MapContent();

            // The result order is fixed: localizable marker layers first, then edge geometry
            // layers, then additional layers in provider enumeration order.
            result.Layers.AddRange(GetMapLayersForLocalizableEntities(query, cancellationToken));
            result.Layers.AddRange(GetMapLayersForEdgeEntities(query, cancellationToken));
            foreach (var additionalMapLayersProvider in additionalMapLayersProviders)
            {
                // Cancellation is checked between providers, and each provider also receives the
                // token.
                cancellationToken.ThrowIfCancellationRequested();
                result.Layers.AddRange(additionalMapLayersProvider.Get(query, cancellationToken));
            }

            // All work is synchronous, so the finished result is wrapped in an already completed
            // task.
            return Task.FromResult(result);
        }

        /// <summary>
        /// Creates one empty layer per metadata entry, keyed by CLR type so entities can be routed
        /// with GetType(). The layer Id is the metadata name, which later becomes each marker's
        /// MarkerType.
        /// </summary>
        private static IDictionary<Type, TLayer> CreateLayerDictionaryByType<TLayer>(IEnumerable<FendaVia.Em2s.Metadata.TypeMetadata> typeMetadata)
            where TLayer : MapLayerBase, new()
        {
            return typeMetadata.ToDictionary(
                                metadata => metadata.ClrType,
                                metadata =>
                                {
                                    var layer = new TLayer();
                                    layer.Id = metadata.Name;
                                    layer.Name = (string)metadata.DisplayName;
                                    return layer;
                                });
        }

        private IEnumerable<MapMarkerLayer> GetMapLayersForLocalizableEntities(
            MapContentQuery query,
            CancellationToken cancellationToken)
        {
            // Only non-abstract, non-interface types implementing ILocalizableEntity are kept,
            // narrowed by any layer ids in the query. ToArray fixes one list for both the
            // repository query and the layer dictionary.
            var typeMetadata = modelMetadata.GetConcreteTypeMetadataByType(typeof(FendaVia.Em2s.ILocalizableEntity))
                                                  .FilterTypeMetadataByMapContentQuery(query)
                                                  .ToArray();

            var entities = entityRepository.GetTypedEntities<FendaVia.Em2s.ILocalizableEntity>(typeMetadata);
            var layersByType = CreateLayerDictionaryByType<MapMarkerLayer>(typeMetadata);

            foreach (var entity in entities)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Entities without a location cannot be placed on the map and are skipped.
                if (entity.Location is null)
                {
                    continue;
                }

                var type = entity.GetType();
                // Matching uses the exact runtime type, so an entity whose own type has no entry
                // is dropped even if a base type has one.
                if (layersByType.TryGetValue(type, out var layer))
                {
                    var marker = new EntityMapMarker
                    {
                        Id = entity.Id,
                        Name = entity.Name,
                        Location = new GeoLocation(entity.Location),
                        MarkerType = layer.Id,
                        IconCssClass = entitiesIconCssClassContainer.GetIconCssClass(type),
                    };

                    layer.Markers.Add(marker);
                }
            }

            // Layers that received no markers are filtered out. Example: three filtered types
            // where only one has located entities yields a single layer.
            return layersByType.Values.Where(v => v.Markers.Count > 0);
        }

        /// <summary>
        /// Same flow as the localizable builder, but edge entities become geometry layers built
        /// from each entity's line string.
        /// </summary>
        private IEnumerable<MapGeometryLayer> GetMapLayersForEdgeEntities(
            MapContentQuery query,
            CancellationToken cancellationToken)
        {
            var typeMetadata = modelMetadata.GetConcreteTypeMetadataByType(typeof(FendaVia.Em2s.IEdgeEntity))
                                                  .FilterTypeMetadataByMapContentQuery(query)
                                                  .ToArray();

            var entities = entityRepository.GetTypedEntities<FendaVia.Em2s.IEdgeEntity>(typeMetadata);
            var layersByType = CreateLayerDictionaryByType<MapGeometryLayer>(typeMetadata);

            foreach (var entity in entities)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // GetTypedEntities yields nullable items, so both a null entity and a missing line
                // string are skipped.
                if (entity?.LineString is null)
                {
                    continue;
                }

                var type = entity.GetType();
                if (layersByType.TryGetValue(type, out var layer))
                {
                    // The entity's LineString object is assigned by reference, and these
                    // geometries are marked editable.
                    var geometry = new MapGeometry
                    {
                        Id = entity.Id,
                        Name = entity.Name,
                        Geometry = entity.LineString,
                        VisualOptions = ConvertLineStringVisualOptions(entity.LineStringVisualOptions),
                        IsReadOnly = false
                    };

                    layer.Geometries.Add(geometry);
                }
            }

            return layersByType.Values.Where(v => v.Geometries.Count > 0);
        }

        /// <summary>
        /// Copies the four line options field by field; a null input gives a new options object
        /// with its default values rather than null.
        /// </summary>
        internal static MapLinearGeometryVisualOptions ConvertLineStringVisualOptions(FendaVia.Em2s.LineStringVisualOptions lineStringVisualOptions)
        {
            if (lineStringVisualOptions == null)
            {
                return new MapLinearGeometryVisualOptions();
            }

            return new MapLinearGeometryVisualOptions()
            {
                Color = lineStringVisualOptions.Color,
                Opacity = lineStringVisualOptions.Opacity,
                LineWidth = lineStringVisualOptions.LineWidth,
                LineStyle = lineStringVisualOptions.LineStyle
            };
        }
    }
}
