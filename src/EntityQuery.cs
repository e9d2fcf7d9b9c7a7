/*
 * Settable data carriers describing an entity query: type names, parent, version, entity and
 * reference filters, reference-information flags and property filters.
 */
namespace Lordetro.Em2s.Configuration.Services;

public sealed class EntityQuery
{
    public string[] DataContractFullNames { get; set; }
    public Guid? ParentId { get; set; }
    public int? VersionId { get; set; }
    public Guid? EntityId { get; set; }
    public Guid? ReferenceId { get; set; }
    public bool IncludeEntityReferencesInformation { get; set; }
    public bool IncludeEntityReferencesAdditionalInformation { get; set; }
    public EntityQueryProperty[] Properties { get; set; }
}

public sealed class EntityQueryProperty
{
    public string Name { get; set; }
    /// <summary>
    /// A boolean chooses Contains; otherwise the property uses the default comparison.
    /// </summary>
    public bool UseContainsOperator { get; set; }
    public object Value { get; set; }
}
