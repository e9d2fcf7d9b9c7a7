/*
 * Adds virtual layers to the configuration map: connection points and virtual edges that link edge
 * entities to localizable entities. Get gathers concrete edge and localizable type metadata,
 * applies the query's layer filter, loads edge entities of those types and passes them to an
 * IVirtualMapEntityProvider resolved from the service provider, which produces the virtual
 * entities. These are split by kind into a connection point marker layer and a dotted virtual edge
 * geometry layer, and a kind with no entities gets no layer.
 */
using Microsoft.Extensions.DependencyInjection;
using NetTopologySuite.Geometries;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Application.Map;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// Configuration map virtual map layers provider.
    /// </summary>
    /// <seealso cref="Lordetro.Em2s.Application.Web.API.Abstractions.Map.IMapViewConfigurationAdditionalMapLayersProvider" />
    internal class MapViewConfigurationVirtualMapLayersProvider : IMapViewConfigurationAdditionalMapLayersProvider
    {
        /// <summary>
        /// Marker type shared by every connection point marker; it equals the ConnectionPoint type
        /// name.
        /// </summary>
        private const string ConnectionPointMarkerType = nameof(ConnectionPoint);

        private readonly IModelMetadata modelMetadata;
        private readonly IEntityRepository entityRepository;
        private readonly IServiceProvider serviceProvider;

        public MapViewConfigurationVirtualMapLayersProvider(IModelMetadata modelMetadata, IEntityRepository entityRepository, IServiceProvider serviceProvider)
        {
            this.modelMetadata = modelMetadata;
            this.entityRepository = entityRepository;
            this.serviceProvider = serviceProvider;
        }

        public IEnumerable<MapLayerBase> Get(MapContentQuery query, CancellationToken cancellationToken = default)
        {
            var typeMetadata = new List<TypeMetadata>();
            // Localizable types are included so the layer filter can match them, but
            // GetTypedEntities keeps only entities that implement IEdgeEntity.
            typeMetadata.AddRange(modelMetadata.GetConcreteTypeMetadataByType(typeof(IEdgeEntity)));
            typeMetadata.AddRange(modelMetadata.GetConcreteTypeMetadataByType(typeof(ILocalizableEntity)));
            typeMetadata = typeMetadata.FilterTypeMetadataByMapContentQuery(query).ToList();

            var edgeEntities = entityRepository.GetTypedEntities<IEdgeEntity>(typeMetadata);

            // Resolved from the container on each call rather than injected through the
            // constructor.
            var virtualMapEntityProvider = serviceProvider.GetService<IVirtualMapEntityProvider>();

            // ToArray materialises the result once, so it can be checked for emptiness and split
            // by kind without running the provider again.
            var virtualMapEntities = virtualMapEntityProvider!.CompleteEdgeEntitiesConnections(edgeEntities, cancellationToken).ToArray();

            if (!virtualMapEntities.Any())
            {
                return Array.Empty<MapLayerBase>();
            }

            // Each builder returns null when it has no items and the Where below removes those, so
            // the result may hold zero, one or two layers.
            var layers = new List<MapLayerBase>()
            {
                BuildConnectionPointMapLayer(virtualMapEntities.OfType<ConnectionPoint>(), cancellationToken),
                BuildVirtualEdgesMapLayer(virtualMapEntities.OfType<VirtualEdge>(), cancellationToken)
            };

            return layers.Where(p => p != null);
        }

        /// <summary>
        /// Markers get Guid.Empty as Id, not the virtual entity's generated Id; latitude and
        /// longitude are passed as null when a point has no location.
        /// </summary>
        private static MapLayerBase? BuildConnectionPointMapLayer(IEnumerable<ConnectionPoint> connectionPoints, CancellationToken cancellationToken)
        {
            var markers = new List<ConnectionPointMapMarker>();
            foreach (var connectionPoint in connectionPoints)
            {
                cancellationToken.ThrowIfCancellationRequested();
                markers.Add(new ConnectionPointMapMarker()
                {
                    Id = Guid.Empty,
                    Name = connectionPoint.Name,
                    Location = new GeoLocation(connectionPoint.Location?.Latitude, connectionPoint.Location?.Longitude),
                    MarkerType = ConnectionPointMarkerType,
                    Color = connectionPoint.Color,
                });
            }

            if (!markers.Any())
            {
                return null;
            }

            // Id and Name both take the same resource value.
            var layer = new MapMarkerLayer
            {
                Id = ConfigurationServicesResources.ConnectionPointsLayerId,
                Name = ConfigurationServicesResources.ConnectionPointsLayerId
            };

            layer.Markers.AddRange(markers);
            return layer;
        }

        /// <summary>
        /// Virtual edges are drawn with the MorseDotted line style, all other visual options left
        /// at their defaults, and also carry Guid.Empty as Id.
        /// </summary>
        private static MapLayerBase? BuildVirtualEdgesMapLayer(IEnumerable<VirtualEdge> virtualEdges, CancellationToken cancellationToken)
        {
            var geometries = new List<MapGeometry>();
            foreach (var virtualEdge in virtualEdges)
            {
                cancellationToken.ThrowIfCancellationRequested();
                geometries.Add(new MapGeometry
                {
                    Id = Guid.Empty,
                    Name = virtualEdge.Name,
                    Geometry = virtualEdge.LineString,
                    VisualOptions = new MapLinearGeometryVisualOptions
                    {
                        LineStyle = LineStyle.MorseDotted
                    }
                });
            }

            if (!geometries.Any())
            {
                return null;
            }

            var layer = new MapGeometryLayer
            {
                Id = ConfigurationServicesResources.VirtualGeometriesLayerId,
                Name = ConfigurationServicesResources.VirtualGeometriesLayerId
            };
            layer.Geometries.AddRange(geometries);
            return layer;
        }
    }
}
