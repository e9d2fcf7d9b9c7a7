// Stand-in for the platform: one data-member condition of an entity search.
namespace FendaVia.Em2s;

/// <summary>
/// A condition on a data member (by data member name) of the searched entities.
/// </summary>
public sealed class EntityPropertyCriteria
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EntityPropertyCriteria"/> class with the Equal operator.
    /// </summary>
    public EntityPropertyCriteria(string name, object? value)
        : this(name, EntityPropertyOperatorCriteria.Equal, value)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EntityPropertyCriteria"/> class.
    /// </summary>
    public EntityPropertyCriteria(string name, EntityPropertyOperatorCriteria @operator, object? value)
    {
        this.Name = name;
        this.Operator = @operator;
        this.Value = value;
    }

    /// <summary>
    /// Gets the data member name.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the comparison operator.
    /// </summary>
    public EntityPropertyOperatorCriteria Operator { get; }

    /// <summary>
    /// Gets the value compared against.
    /// </summary>
    public object? Value { get; }
}
