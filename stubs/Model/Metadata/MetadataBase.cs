// Stand-in for the platform: common part of every model metadata item (types and members).
namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Base of every metadata item: a name, a display name and free tags.
/// </summary>
public abstract class MetadataBase
{
    private readonly List<string> tags = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="MetadataBase"/> class.
    /// </summary>
    protected MetadataBase(string name, LocalizableString displayName)
    {
        this.Name = name;
        this.DisplayName = displayName ?? LocalizableString.FromString(name);
    }

    /// <summary>
    /// Gets the CLR name of the item.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the display name of the item.
    /// </summary>
    public LocalizableString DisplayName { get; }

    /// <summary>
    /// Gets the tags describing the item.
    /// </summary>
    public IReadOnlyCollection<string> Tags => this.tags;

    /// <summary>
    /// Adds a tag, once.
    /// </summary>
    protected void AddTag(string tag)
    {
        if (!string.IsNullOrWhiteSpace(tag) && !this.tags.Contains(tag))
        {
            this.tags.Add(tag);
        }
    }
}
