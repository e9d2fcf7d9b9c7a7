// Stand-in for the platform: one property condition of an object search.
namespace FendaVia.Em2s;

/// <summary>
/// A condition on a CLR property of the searched objects.
/// </summary>
public sealed class ObjectPropertyCriteria
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectPropertyCriteria"/> class.
    /// </summary>
    public ObjectPropertyCriteria(string propertyName, EntityPropertyOperatorCriteria @operator, object? value)
    {
        this.PropertyName = propertyName;
        this.Operator = @operator;
        this.Value = value;
    }

    /// <summary>
    /// Gets the CLR property name.
    /// </summary>
    public string PropertyName { get; }

    /// <summary>
    /// Gets the comparison operator.
    /// </summary>
    public EntityPropertyOperatorCriteria Operator { get; }

    /// <summary>
    /// Gets the value compared against.
    /// </summary>
    public object? Value { get; }

    /// <summary>
    /// Tells whether the given property value satisfies the condition: Equal compares values
    /// (a Guid or an entity reference's id against the value, strings ordinally), Contains looks for
    /// the value in the text without regard to case.
    /// </summary>
    public bool IsSatisfiedBy(object? propertyValue)
    {
        if (propertyValue is IEntityReference reference)
        {
            propertyValue = reference.Id;
        }

        if (this.Operator == EntityPropertyOperatorCriteria.Contains)
        {
            var text = propertyValue?.ToString();
            var searched = this.Value?.ToString();
            return text != null && searched != null && text.Contains(searched, StringComparison.OrdinalIgnoreCase);
        }

        if (propertyValue is null || this.Value is null)
        {
            return propertyValue is null && this.Value is null;
        }

        if (propertyValue.Equals(this.Value))
        {
            return true;
        }

        var type = Nullable.GetUnderlyingType(propertyValue.GetType()) ?? propertyValue.GetType();
        try
        {
            object converted = type == typeof(Guid) ? Guid.Parse(this.Value.ToString()!)
                : type.IsEnum ? Enum.Parse(type, this.Value.ToString()!, true)
                : Convert.ChangeType(this.Value is System.Text.Json.JsonElement json ? json.ToString() : this.Value, type, System.Globalization.CultureInfo.InvariantCulture);
            return propertyValue.Equals(converted);
        }
        catch (Exception ex) when (ex is FormatException or InvalidCastException or ArgumentException or OverflowException)
        {
            return false;
        }
    }
}
