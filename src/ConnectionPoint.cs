/*
 * Models a map junction that links incoming edges to outgoing edges and localizable entities. Its
 * name and colour are recomputed from those three lists on every read.
 */
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

internal class ConnectionPoint : VirtualMapEntityBase
{
    private const string DefaultColor = "#343a40";
    private const string ErrorColor = "#E43546";

    public ConnectionPoint()
    {
        PreviousEdgeEntities = new List<IEdgeEntity>();
        NextEdgeEntities = new List<IEdgeEntity>();
        NextLocalizableEntities = new List<ILocalizableEntity>();
        TypeName = nameof(ConnectionPoint);
    }

    public override string Name => BuildConnectionPointName();
    public MapCoordinate Location { get; set; }
    /// <summary>
    /// True only when there is at least one incoming and one outgoing edge. Outgoing localizable
    /// entities alone do not count and leave the point in the error colour.
    /// </summary>
    public bool ConnectSeveralPipes => PreviousEdgeEntities.Any() && NextEdgeEntities.Any();
    public string Color => !ConnectSeveralPipes ? ErrorColor : DefaultColor;
    public List<IEdgeEntity> PreviousEdgeEntities { get; }
    public List<IEdgeEntity> NextEdgeEntities { get; }
    public List<ILocalizableEntity> NextLocalizableEntities { get; }

    private string BuildConnectionPointName()
    {
        var previousNames = string.Join("|", PreviousEdgeEntities.Select(p => p.Name));
        // Union drops repeated names, so edges A and B plus an entity named B give "A|B".
        var nextNames = string.Join("|", NextEdgeEntities.Select(p => p.Name).Union(NextLocalizableEntities.Select(p => p.Name)));

        return $"{previousNames} => {nextNames}";
    }
}
