/*
 * Result of inserting a point entity into an edge: the entity plus both resulting edges.
 */
namespace Lordetro.Em2s.Configuration.Services;

public class InjectLocalizableMapEntityIntoEdgeResponse
{
    public LocalizableMapEntity LocalizableEntity { get; set; }
    public EdgeMapEntity ModifiedEdge { get; set; }
    public EdgeMapEntity NewEdge { get; set; }
}
