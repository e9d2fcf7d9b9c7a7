// Stand-in for the platform: a reference member that must point at an entity.
using System.ComponentModel.DataAnnotations;

namespace FendaVia.Em2s.DataAnnotations;

/// <summary>
/// Requires an entity reference to hold an id or an instance; required references are also
/// created with the entity (e.g. a scalar time series).
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public sealed class EntityReferenceRequiredAttribute : ValidationAttribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EntityReferenceRequiredAttribute"/> class.
    /// </summary>
    public EntityReferenceRequiredAttribute()
        : base("The {0} field is required.")
    {
    }

    /// <inheritdoc />
    public override bool IsValid(object? value)
        => value is IEntityReference reference && (reference.Id is not null || reference.Instance is not null);
}
