/*
 * Map entity type whose category is its own class name.
 */
namespace Lordetro.Em2s.Configuration.Services;

public class EdgeMapEntityType : MapEntityTypeBase
{
    public override string MapEntityCategory => nameof(EdgeMapEntityType);
}
