namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Client shape of a hierarchy rule: the types allowed as children of one parent type.
/// </summary>
public class ClientFormHierarchyRules
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ClientFormHierarchyRules" /> class.
    /// </summary>
    /// <param name="allowedChildrenTypes">The data contract full names of the allowed child types.</param>
    /// <param name="typeName">The data contract full name of the parent type.</param>
    public ClientFormHierarchyRules(IEnumerable<string> allowedChildrenTypes, string typeName)
    {
        this.AllowedChildrenTypes = (allowedChildrenTypes ?? []).ToList();
        this.TypeName = typeName;
    }

    /// <summary>
    /// Gets the data contract full names of the allowed child types.
    /// </summary>
    public IReadOnlyList<string> AllowedChildrenTypes { get; }

    /// <summary>
    /// Gets the data contract full name of the parent type.
    /// </summary>
    public string TypeName { get; }
}
