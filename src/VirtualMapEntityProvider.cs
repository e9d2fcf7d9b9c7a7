/*
 * Derives virtual map entities from a set of edges: connection points where edges start, end or
 * meet, and straight virtual edges from a connection point to each localizable entity that follows
 * an edge. Visited edges add to lists held on the instance and never cleared, so results from
 * earlier calls are kept and returned again. Points and virtual edges are deduplicated by Id, and
 * existing points are found again through the edges they connect.
 */
using System.Collections.Immutable;
using NetTopologySuite.Geometries;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

internal class VirtualMapEntityProvider : IVirtualMapEntityProvider
{
    private readonly List<ConnectionPoint> connectionPoints = [];
    private readonly List<VirtualEdge> virtualEdges = [];

    public IEnumerable<VirtualMapEntityBase> CompleteEdgeEntitiesConnections(
        IEnumerable<IEdgeEntity> edgeEntities,
        CancellationToken cancellationToken = default)
    {
        foreach (var edgeEntity in edgeEntities)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Visit(edgeEntity, cancellationToken);
        }

        // Union is evaluated lazily over the live lists and drops items that compare equal.
        return connectionPoints.Union<VirtualMapEntityBase>(virtualEdges);
    }

    private static MapCoordinate GetStartPointLocation(IEdgeEntity edge)
    {
        var startPoint = edge.LineString!.Coordinates.First();
        return new MapCoordinate(startPoint.X, startPoint.Y);
    }
    
    private static MapCoordinate GetEndPointLocation(IEdgeEntity edge)
    {
        var endPoint = edge.LineString!.Coordinates.Last();
        return new MapCoordinate(endPoint.X, endPoint.Y);
    }

    private static ConnectionPoint CreateConnectionPointAtTheEndOfEdge(IEdgeEntity edgeEntity)
    {
        return new ConnectionPoint
        {
            Location = GetEndPointLocation(edgeEntity),
            PreviousEdgeEntities = { edgeEntity }
        };
    }
   
    private static ConnectionPoint CreateConnectionPointAtTheBeginningOfEdge(IEdgeEntity edgeEntity)
    {
        return new ConnectionPoint
        {
            Location = GetStartPointLocation(edgeEntity), NextEdgeEntities = { edgeEntity }
        };
    }

    private void Visit(IEdgeEntity? edge, CancellationToken cancellationToken)
    {
        // Edges without coordinates are skipped, which lets the location helpers read the first
        // and last coordinate without further checks.
        if (edge?.LineString?.Coordinates?.Any() != true) return;
        
        // An edge with nothing after it gets a point at its end, and one with nothing before it
        // gets a point at its start.
        if (!edge.NextEntities.Any()) AddConnectionPointIfNotExists(CreateConnectionPointAtTheEndOfEdge(edge));

        if (!edge.PreviousEntities.Any()) AddConnectionPointIfNotExists(CreateConnectionPointAtTheBeginningOfEdge(edge));

        // A shared point is only needed when another edge follows or when at least two localizable
        // entities do. Example: one next localizable entity and no next edge stops here, while two
        // such entities produce a point and two virtual edges.
        if ((!edge.NextEntities.OfType<IEdgeEntity>().Any()) &&
            edge.NextEntities.OfType<ILocalizableEntity>().Count() <= 1)
            return;

        var connectionPoint = CreateOrUpdateConnectionPoint(edge, cancellationToken);

        foreach (var localizableEntity in edge.NextEntities.OfType<ILocalizableEntity>())
        {
            cancellationToken.ThrowIfCancellationRequested();
            
            // Entities are matched by Id, so reaching the point again from several edges does not
            // list an entity twice.
            if (!connectionPoint.NextLocalizableEntities.Any(p => p.Id.Equals(localizableEntity.Id)))
                connectionPoint.NextLocalizableEntities.Add(localizableEntity);

            var virtualEdge = ResolveVirtualEdgeFromConnectionPointAndLocalizableEntity(connectionPoint, localizableEntity);

            AddVirtualEdgeIfNotExists(virtualEdge);
        }

        AddConnectionPointIfNotExists(connectionPoint);
    }

    private VirtualEdge ResolveVirtualEdgeFromConnectionPointAndLocalizableEntity(ConnectionPoint connectionPoint,
        ILocalizableEntity localizableEntity)
    {
        // An existing virtual edge between the same point and entity is reused. A new one runs
        // from the point's location to the entity's, with longitude as X and latitude as Y.
        var virtualEdge = virtualEdges.Find(p =>
            p.LocalizableEntity.Id.Equals(localizableEntity.Id) && p.ConnectionPoint.Id.Equals(connectionPoint.Id));
        if (virtualEdge != null)
            return virtualEdge;
        
        var startCoordinate = new Coordinate(connectionPoint.Location.Longitude, connectionPoint.Location.Latitude);
        var endCoordinate = new Coordinate(localizableEntity.Location.Longitude, localizableEntity.Location.Latitude);

        var lineString = GeometryFactory.Default.CreateLineString([startCoordinate, endCoordinate]);

        return new VirtualEdge
        {
            LineString = lineString,
            ConnectionPoint = connectionPoint,
            LocalizableEntity = localizableEntity
        };
    }

    private void AddConnectionPointIfNotExists(ConnectionPoint connectionPoint)
    {
        if (!connectionPoints.Any(p => p.Id.Equals(connectionPoint.Id))) connectionPoints.Add(connectionPoint);
    }

    private void AddVirtualEdgeIfNotExists(VirtualEdge virtualEdge)
    {
        if (!virtualEdges.Any(p => p.Id.Equals(virtualEdge.Id))) virtualEdges.Add(virtualEdge);
    }

    /// <summary>
    /// Create or updates connection point based on the next object id, or finds the point the edge
    /// already leads to
    /// </summary>
    private ConnectionPoint CreateOrUpdateConnectionPoint(IEdgeEntity edgeEntity, CancellationToken cancellationToken)
    {
        var nextEdges = edgeEntity.NextEntities.OfType<IEdgeEntity>().ToArray();
        var nextEdgeIds = nextEdges.Select(o => o.Id).ToArray();
        // The first point that already lists this edge as previous, or whose next edges share an
        // Id with this edge's next edges, is reused, and the edge is added as previous if it is
        // missing. Otherwise a new point is placed at the edge's end with all of its next edges.
        foreach (var connectionPoint in connectionPoints)
        {
            cancellationToken.ThrowIfCancellationRequested();
            
            var isPreviousEdge = connectionPoint.PreviousEdgeEntities.Any(o => o.Id.Equals(edgeEntity.Id));
            if (isPreviousEdge || connectionPoint.NextEdgeEntities.Select(o => o.Id).Intersect(nextEdgeIds).Any())
            {
                if (!isPreviousEdge) connectionPoint.PreviousEdgeEntities.Add(edgeEntity);
                return connectionPoint;
            }
        }

        var newConnectionPoint = new ConnectionPoint();

        newConnectionPoint.NextEdgeEntities.AddRange(nextEdges);
        newConnectionPoint.PreviousEdgeEntities.Add(edgeEntity);

        newConnectionPoint.Location = GetEndPointLocation(edgeEntity);

        return newConnectionPoint;
    }
}
