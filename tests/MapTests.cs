/*
 * Creates stations and pipes through the map entities controller on a fresh host, then checks both
 * the DTOs it returns and what the entity repository stored. The map content service is read back
 * to check the rendered layers. Each test builds the same small network through BuildNetwork, then
 * adds to or changes it. The helpers take each coordinate as longitude first and latitude second.
 * The DTOs and stored locations are read back latitude first, so several assertions pin that
 * ordering. The content tests read layers by position, so layer order is part of what they check.
 */
using System.Text.Json;
using FendaVia.Em2s;
using FendaVia.Em2s.Sample;
using Lordetro.Em2s.Application.Map;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map.Contracts;
using Lordetro.Em2s.Configuration.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

namespace Lordetro.Em2s.Configuration.Tests;

/// <summary>
/// The map endpoints (map-entities/ routes and the map view content) on a small network: stations A and B, pipe P1 from
/// A to B, pipe P2 from B with no next entity.
/// </summary>
public sealed class MapTests : IDisposable
{
    /// <summary>
    /// Data contract full name of the sample station type. It is sent as DataContractFullName when
    /// creating or injecting stations, and it is used to count the stored stations.
    /// </summary>
    private const string Station = "http://schemas.fendavia.com/em2s/sample/1.0.0/SampleStation";
    private const string Pipe = "http://schemas.fendavia.com/em2s/sample/1.0.0/SamplePipe";

    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own host, and Dispose
    /// releases it afterwards.
    /// </summary>
    private readonly TestScope host = new(TestHost.Build(), withVersion: true);
    private readonly MapEntitiesController controller;
    private readonly IEntityRepository repository;

    public MapTests()
    {
        // The controller and the repository come from the same scope, so repository reads see what
        // the controller saved.
        this.controller = this.host.Get<MapEntitiesController>();
        this.repository = this.host.Get<IEntityRepository>();
    }

    public void Dispose() => this.host.Dispose();

    [Fact]
    public void TypesListTheLocalizableAndTheEdgeTypes()
    {
        // The sample model registers exactly one localizable type (the station) and one edge type
        // (the pipe).
        var types = this.controller.GetAvailableEntityTypes();

        Assert.Equal(new[] { Station }, types.LocalizableMapEntityTypes.Select(t => t.DataContractFullName));
        Assert.Equal(new[] { Pipe }, types.EdgeMapEntityTypes.Select(t => t.DataContractFullName));
        Assert.Equal("EdgeMapEntityType", types.EdgeMapEntityTypes.Single().MapEntityCategory);
    }

    [Fact]
    public void CreateLocalizableSavesTheStationsAtTheirLocation()
    {
        // BuildNetwork puts B at longitude 3, latitude 48, so the stored location reads back as
        // (48, 3) with latitude first.
        var (a, b, _, _) = this.BuildNetwork();

        var stored = this.repository.GetRequiredEntity<SampleStation>(b.Id);
        Assert.Equal((48.0, 3.0), (stored.Location!.Latitude, stored.Location.Longitude));
        // The returned name only starts with the requested name plus an underscore, so it is not
        // echoed back unchanged.
        Assert.StartsWith("A_", a.Name);
        Assert.NotEqual(a.Id, b.Id);
    }

    [Fact]
    public void CreateEdgeLinksItsEntitiesAndAddsAConnectionPointOnlyWhenItHasNoNext()
    {
        var (a, b, p1, p2) = this.BuildNetwork();

        // P1 has B as its next entity, so its result is the edge alone. P2 has no next entity, so
        // its result also carries a connection point.
        var edge = Assert.IsType<EdgeMapEntity>(Assert.Single(p1));
        // PreviousIds followed by NextIds gives [A, B] for P1.
        Assert.Equal(new[] { a.Id, b.Id }, edge.PreviousIds.Concat(edge.NextIds));
        var stored = this.repository.GetRequiredEntity<IEdgeEntity>(edge.Id);
        Assert.Equal(new[] { a.Id }, stored.PreviousEntities.Select(e => e.Id));
        Assert.Equal(new[] { b.Id }, stored.NextEntities.Select(e => e.Id));

        // The answer as MVC writes it: the connection point carries the pipe entity as the platform writes entities.
        var json = JsonSerializer.Serialize<IEnumerable<MapViewObject>>(p2, this.host.Get<IOptions<JsonOptions>>().Value.JsonSerializerOptions);
        var answer = JsonDocument.Parse(json).RootElement;
        Assert.Equal(new[] { "SamplePipe", "ConnectionPoint" }, answer.EnumerateArray().Select(o => o.GetProperty("typeName").GetString()));
        var point = answer[1];
        // The connection point sits at P2's last vertex, Line((3, 49)), which is longitude 3,
        // latitude 49.
        Assert.Equal((49.0, 3.0), (point.GetProperty("location").GetProperty("latitude").GetDouble(), point.GetProperty("location").GetProperty("longitude").GetDouble()));
        // The point's name is the pipe's returned name followed by " => ".
        Assert.Equal((p2[0].Name + " => ", "#E43546"), (point.GetProperty("name").GetString(), point.GetProperty("color").GetString()));
        var previous = Assert.Single(point.GetProperty("previousEdgeEntities").EnumerateArray());
        // WKT writes X (longitude) before Y (latitude), so P2's line from (3, 48) to (3, 49) reads
        // as shown.
        Assert.Equal((p2[0].Id, "LINESTRING (3 48, 3 49)"), (previous.GetProperty("id").GetGuid(), previous.GetProperty("lineString").GetString()));
    }

    [Fact]
    public void UpdateLocalizableMovesTheStation()
    {
        var (a, _, _, _) = this.BuildNetwork();

        // MapCoordinate takes longitude first, so 2.2 is the new longitude and 48.3 the new
        // latitude.
        var updated = this.controller.UpdateLocalizableMapEntity(a.Id, new UpdateLocalizableMapEntityObjectInfo { Location = new MapCoordinate(2.2, 48.3) });

        Assert.Equal((48.3, 2.2), (updated.Location.Latitude, updated.Location.Longitude));
        Assert.Equal(48.3, this.repository.GetRequiredEntity<SampleStation>(a.Id).Location!.Latitude);
    }

    [Fact]
    public void UpdateEdgeRedrawsTheLineAndKeepsItsLinks()
    {
        var (_, b, _, p2) = this.BuildNetwork();

        // Only the geometry is sent, with a new middle vertex at longitude 3.5, latitude 48.5.
        this.controller.UpdateEdgeMapEntity(p2[0].Id, new UpdateEdgeMapEntityObjectInfo { LineStringCoordinates = Line((3, 48), (3.5, 48.5), (3, 49)) });

        var stored = this.repository.GetRequiredEntity<IEdgeEntity>(p2[0].Id);
        Assert.Equal("LINESTRING (3 48, 3.5 48.5, 3 49)", stored.LineString!.AsText());
        // The previous link to B survives the geometry update.
        Assert.Equal(new[] { b.Id }, stored.PreviousEntities.Select(e => e.Id));
    }

    [Fact]
    public void InjectSplitsTheEdgeAtTheProjectedPointAndMovesTheSuccessorsToTheNewEdge()
    {
        var (a, b, p1, _) = this.BuildNetwork();

        // The point lies off the line: both parts meet at its projection (2.5, 48), not at the point itself.
        var response = this.Inject(p1[0].Id, 2.5, 48.2);

        // The split keeps the original edge's id. It now runs from A to the new station, and the
        // new edge runs from the station to B.
        Assert.Equal(p1[0].Id, response.ModifiedEdge.Id);
        Assert.Equal(new[] { a.Id, response.LocalizableEntity.Id }, response.ModifiedEdge.PreviousIds.Concat(response.ModifiedEdge.NextIds));
        Assert.Equal(new[] { response.LocalizableEntity.Id, b.Id }, response.NewEdge.PreviousIds.Concat(response.NewEdge.NextIds));
        // The new edge is named after the pipe type, not after the injected station "M".
        Assert.StartsWith("Pipe_", response.NewEdge.Name);
        var end = response.ModifiedEdge.LineStringCoordinates.Last();
        var start = response.NewEdge.LineStringCoordinates.First();
        Assert.Equal((48.0, 2.5), (end.Latitude, end.Longitude));
        Assert.Equal((end.Latitude, end.Longitude), (start.Latitude, start.Longitude));
        // The station keeps the requested latitude 48.2; only the edge ends move to the projected
        // point.
        Assert.Equal(48.2, response.LocalizableEntity.Location.Latitude);
        // The stored links confirm the move: P1's successor is now the station, and B has become
        // the new edge's successor.
        Assert.Equal(new[] { response.LocalizableEntity.Id }, this.repository.GetRequiredEntity<IEdgeEntity>(p1[0].Id).NextEntities.Select(e => e.Id));
        Assert.Equal(new[] { b.Id }, this.repository.GetRequiredEntity<IEdgeEntity>(response.NewEdge.Id).NextEntities.Select(e => e.Id));
    }

    [Fact]
    public async Task MapContentHasMarkersLinesConnectionPointsAndVirtualEdges()
    {
        var (a, b, _, p2) = this.BuildNetwork();
        // P3 feeds the edge P2 and the station A: a connection point at its end, a virtual edge from there to A.
        this.CreateEdge("P3", Line((3, 48), (2.5, 48.5)), new[] { b.Id }, new[] { p2[0].Id, a.Id });

        // A null query leaves Filter null, so every layer is returned.
        var content = await this.GetContentAsync(null);

        // Layers come in a fixed order: station markers, pipe lines, connection points, then
        // virtual geometries.
        Assert.Equal(new[] { "SampleStation", "SamplePipe", "Connection points", "Virtual geometries" }, content.Layers.Select(l => l.Id));
        Assert.Equal(2, ((MapMarkerLayer)content.Layers[0]).Markers.Count);
        // One geometry for each pipe: P1, P2 and P3.
        Assert.Equal(3, ((MapGeometryLayer)content.Layers[1]).Geometries.Count);
        var points = ((MapMarkerLayer)content.Layers[2]).Markers;
        // P2's end (latitude 49) comes before P3's end (latitude 48.5), and the two points get
        // different colours.
        Assert.Equal(new[] { (49.0, 3.0, "#E43546"), (48.5, 2.5, "#343a40") }, points.Select(m => (m.Location!.Latitude!.Value, m.Location.Longitude!.Value, m.Color!)));
        var virtualEdge = Assert.Single(((MapGeometryLayer)content.Layers[3]).Geometries);
        // The virtual edge runs from P3's end (2.5 48.5) to A's location (2 48), in WKT order.
        Assert.Equal("LINESTRING (2.5 48.5, 2 48)", virtualEdge.GeometryWkt);
        Assert.Equal(LineStyle.MorseDotted, ((MapLinearGeometryVisualOptions)virtualEdge.VisualOptions!).LineStyle);
    }

    [Fact]
    public async Task LatitudeAndLongitudeKeepTheirOrderFromRequestToDto()
    {
        // A swap would put 120 in the latitude, which Location refuses.
        var station = this.CreateStation("S", 120, 30);
        // The edge uses the same station as both its previous and next entity, which is enough to
        // get it created.
        var edge = (EdgeMapEntity)this.CreateEdge("E", Line((120, 30), (121, 31)), new[] { station.Id }, new[] { station.Id })[0];

        Assert.Equal((30.0, 120.0), (station.Location.Latitude, station.Location.Longitude));
        Assert.Equal(new[] { (30.0, 120.0), (31.0, 121.0) }, edge.LineStringCoordinates.Select(c => (c.Latitude, c.Longitude)));
        // Stored coordinates keep X as the longitude, so the first X is 120.
        Assert.Equal(120, this.repository.GetRequiredEntity<IEdgeEntity>(edge.Id).LineString!.Coordinates[0].X);
        // The network here holds a single station, so the first layer has exactly one marker.
        var marker = ((MapMarkerLayer)(await this.GetContentAsync(null)).Layers[0]).Markers.Single();
        Assert.Equal((30.0, 120.0), (marker.Location!.Latitude!.Value, marker.Location.Longitude!.Value));
    }

    /// <summary>
    /// Without a filter, the base network yields no virtual geometry layer. Filtering on the pipe
    /// layer still brings the connection points along.
    /// </summary>
    [Theory]
    [InlineData(null, "SampleStation,SamplePipe,Connection points")]
    [InlineData("SampleStation", "SampleStation")]
    [InlineData("SamplePipe", "SamplePipe,Connection points")]
    public async Task LayersAreFilteredByLayerIds(string? layerId, string expectedLayers)
    {
        this.BuildNetwork();

        var content = await this.GetContentAsync(layerId is null ? null : new[] { layerId });

        Assert.Equal(expectedLayers.Split(','), content.Layers.Select(l => l.Id));
    }

    [Fact]
    public void EdgeWithoutPreviousEntitiesIsRefusedAndNotSaved()
    {
        var (_, b, _, _) = this.BuildNetwork();

        // An empty PreviousIds array makes creation throw ArgumentException.
        Assert.Throws<ArgumentException>(() => this.CreateEdge("P9", Line((3, 48), (4, 48)), Array.Empty<Guid>(), new[] { b.Id }));
        // Only P1 and P2 are stored, so the refused edge was never saved.
        Assert.Equal(2, this.repository.GetEntities(new EntityQuery { DataContractFullNames = new[] { Pipe } }).Length);
    }

    [Fact]
    public void InjectIntoAnUnknownEdgeFailsAfterThePointIsSaved()
    {
        this.BuildNetwork();

        // A fresh Guid matches no edge, so the injection throws.
        Assert.Throws<ArgumentException>(() => this.Inject(Guid.NewGuid(), 2.5, 48));
        // Three stations means A, B and the injected "M": the station was saved before the edge
        // lookup failed.
        Assert.Equal(3, this.repository.GetEntities(new EntityQuery { DataContractFullNames = new[] { Station } }).Length);
    }

    /// <summary>
    /// The tuple order mirrors the MapCoordinate constructor: longitude, then latitude.
    /// </summary>
    private static MapCoordinate[] Line(params (double Longitude, double Latitude)[] points) =>
        points.Select(p => new MapCoordinate(p.Longitude, p.Latitude)).ToArray();

    /// <summary>
    /// A sits at (2, 48) and B at (3, 48). P1 runs between them along latitude 48, and P2 runs
    /// north from B to latitude 49 with no next entity.
    /// </summary>
    private (LocalizableMapEntity A, LocalizableMapEntity B, List<MapViewObject> P1, List<MapViewObject> P2) BuildNetwork()
    {
        var a = this.CreateStation("A", 2, 48);
        var b = this.CreateStation("B", 3, 48);
        var p1 = this.CreateEdge("P1", Line((2, 48), (3, 48)), new[] { a.Id }, new[] { b.Id });
        var p2 = this.CreateEdge("P2", Line((3, 48), (3, 49)), new[] { b.Id }, Array.Empty<Guid>());
        return (a, b, p1, p2);
    }

    private LocalizableMapEntity CreateStation(string name, double longitude, double latitude) =>
        this.controller.CreateLocalizableMapEntity(new CreateLocalizableMapEntityObjectInfo
        {
            Name = name,
            DataContractFullName = Station,
            Location = new MapCoordinate(longitude, latitude),
        });

    /// <summary>
    /// The result is materialized as a list so tests can index into it, as with p2[0].
    /// </summary>
    private List<MapViewObject> CreateEdge(string name, MapCoordinate[] line, Guid[] previousIds, Guid[] nextIds) =>
        this.controller.CreateEdgeMapEntity(new CreateEdgeMapEntityObjectInfo
        {
            Name = name,
            DataContractFullName = Pipe,
            LineStringCoordinates = line,
            PreviousIds = previousIds,
            NextIds = nextIds,
        }).ToList();

    /// <summary>
    /// Every injected station is named "M" and has the sample station type. Only the edge and the
    /// location vary.
    /// </summary>
    private InjectLocalizableMapEntityIntoEdgeResponse Inject(Guid edgeId, double longitude, double latitude) =>
        this.controller.InjectLocalizableMapEntityIntoEdge(new InjectLocalizableMapEntityIntoEdgeObjectInfo
        {
            Name = "M",
            DataContractFullName = Station,
            Location = new MapCoordinate(longitude, latitude),
            EdgeId = edgeId,
        });

    /// <summary>
    /// Content comes from the map view configuration source, and a layer filter is added only when
    /// ids are given.
    /// </summary>
    private Task<MapContent> GetContentAsync(string[]? layerIds) =>
        this.host.Get<MapContentService>().GetAsync(new MapContentQuery
        {
            Source = new MapViewConfigurationContentSource(),
            Filter = layerIds is null ? null : new MapContentFilter { LayerIds = layerIds },
        });
}
