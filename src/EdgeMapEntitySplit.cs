/*
 * Holds the two edges that come from splitting one edge: the modified edge and the new one.
 */
namespace Lordetro.Em2s.Configuration.Services;

public class EdgeMapEntitySplit
{
    public EdgeMapEntity ModifiedEdgeMapEntity { get; set; }
    public EdgeMapEntity NewEdgeMapEntity { get; set; }
}
