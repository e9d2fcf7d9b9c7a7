namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Describes an object to create: its type by data contract full name and, for entities, its name,
/// parent and whether it is saved at once. Owner type and member name let a time series take the
/// standard quantity of the member it is created for.
/// </summary>
public class CreateObjectInfo
{
    /// <summary>
    /// Gets or sets the data contract full name of the type to create.
    /// </summary>
    public string DataContractFullName { get; set; }

    /// <summary>
    /// Gets or sets the name of the new entity.
    /// </summary>
    public string? EntityName { get; set; }

    /// <summary>
    /// Gets or sets the parent id of the new entity.
    /// </summary>
    public Guid? ParentId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the new entity is saved right away.
    /// </summary>
    public bool SaveEntityAfterCreate { get; set; }

    /// <summary>
    /// Gets or sets the data contract full name of the type owning the member the object is created for.
    /// </summary>
    public string? OwnerDataContractFullName { get; set; }

    /// <summary>
    /// Gets or sets the name of the member the object is created for.
    /// </summary>
    public string? MemberName { get; set; }
}
