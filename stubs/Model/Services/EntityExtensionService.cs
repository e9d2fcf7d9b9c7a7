// Stand-in for the platform: finds the attached property types in the model metadata.
using FendaVia.Em2s.Metadata;

namespace FendaVia.Em2s;

/// <summary>
/// Reads the attached property types from the model metadata.
/// </summary>
public sealed class EntityExtensionService : IEntityExtensionService
{
    private readonly IModelMetadata modelMetadata;

    /// <summary>
    /// Initializes a new instance of the <see cref="EntityExtensionService"/> class.
    /// </summary>
    public EntityExtensionService(IModelMetadata modelMetadata)
    {
        this.modelMetadata = modelMetadata ?? throw new ArgumentNullException(nameof(modelMetadata));
    }

    /// <inheritdoc />
    public IEnumerable<Type> GetAttachedPropertiesTypes(Type entityType)
    {
        ArgumentNullException.ThrowIfNull(entityType);
        return this.modelMetadata.Types
            .Select(t => t.ClrType)
            .Where(t => typeof(AttachedProperty).IsAssignableFrom(t) && !t.IsAbstract)
            .Where(t => GetTargetType(t) is { } target && target.IsAssignableFrom(entityType))
            .ToArray();
    }

    private static Type? GetTargetType(Type attachedPropertyType)
    {
        for (var current = attachedPropertyType; current is not null; current = current.BaseType)
        {
            if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(AttachedProperty<>))
            {
                return current.GetGenericArguments()[0];
            }
        }

        return null;
    }
}
