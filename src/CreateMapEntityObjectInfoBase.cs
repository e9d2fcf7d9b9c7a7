/*
 * Holds the name and data contract type shared by every map-entity creation request.
 */
namespace Lordetro.Em2s.Configuration.Services;

public abstract class CreateMapEntityObjectInfoBase
{
    public string Name { get; set; }
    public string DataContractFullName { get; set; }
}
