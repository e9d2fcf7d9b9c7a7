// Stand-in for the platform: a configuration version (a dated, named set of entities) kept by the in-memory store.
namespace FendaVia.Em2s.Configuration;

/// <summary>
/// A configuration version. A version is open (current) while it has no end date.
/// </summary>
public class ConfigurationVersion
{
    /// <summary>
    /// Initializes a new, unsaved version with the given name.
    /// </summary>
    public ConfigurationVersion(string name)
    {
        this.Name = name;
    }

    /// <summary>
    /// Gets or sets the identifier (0 until the version is created in the store).
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the start date (set on creation).
    /// </summary>
    public DateTime StartDate { get; set; }

    /// <summary>
    /// Gets or sets the end date (set when the version is closed).
    /// </summary>
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// Gets or sets the identifier of the version this one was copied from.
    /// </summary>
    public int? PreviousId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the runtime has run this version.
    /// </summary>
    public bool IsLinkedToSimulations { get; set; }

    /// <summary>
    /// Gets or sets the time of the last validation without failures (reset when the entities change).
    /// </summary>
    public DateTime? LastValidationTime { get; set; }

    /// <summary>
    /// Gets a value indicating whether the version is not stored yet.
    /// </summary>
    public bool IsNew => this.Id == 0;

    /// <summary>
    /// Returns a detached copy of this version.
    /// </summary>
    public ConfigurationVersion Copy()
    {
        return (ConfigurationVersion)this.MemberwiseClone();
    }
}
