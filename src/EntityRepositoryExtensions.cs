using System;
using System.Linq;
using FendaVia.Em2s;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
///     Extensions for <see cref="IEntityRepository" /> implementations.
/// </summary>
public static class EntityRepositoryExtensions
{
    /// <summary>
    ///     Gets the entity of type <typeparamref name="TEntity" /> with the specified id.
    /// </summary>
    /// <param name="entityRepository">The entity repository.</param>
    /// <param name="id">The entity id.</param>
    /// <param name="includeValidationResults">true to include entity validation results.</param>
    /// <typeparam name="TEntity">The type of the expected entity.</typeparam>
    /// <returns>The entity with the specified id.</returns>
    /// <exception cref="ArgumentException">If the entity is not found.</exception>
    public static TEntity GetRequiredEntity<TEntity>(
        this IEntityRepository entityRepository,
        Guid id,
        bool includeValidationResults = false)
        where TEntity : IEntityBase
    {
        // The query filters by id only; the type check below decides whether the found entity
        // matches TEntity.
        var query = new EntityQuery
        {
            EntityId = id
        };

        var entity = entityRepository.GetEntities(query, includeValidationResults)
            .FirstOrDefault()?.Entity;

        // A missing entity and an entity of another type both fall through to the same exception.
        if (entity is TEntity t) return t;

        throw new ArgumentException($"Entity with id {id} and type '{typeof(TEntity)}' not found.");
    }

    /// <summary>
    ///     Save the specified entity.
    /// </summary>
    /// <param name="entityRepository">The entity repository.</param>
    /// <param name="entity">The entity to save.</param>
    /// <typeparam name="TEntity">The type of the entity.</typeparam>
    /// <returns>
    ///     The saved version of the specified entity.
    /// </returns>
    /// <exception cref="InvalidOperationException">If an error occurs when saving entity in database.</exception>
    internal static TEntity SaveEntity<TEntity>(
        this IEntityRepository entityRepository,
        TEntity entity)
        where TEntity : IEntityBase
    {
        // The single entity is wrapped in an array because the repository saves in bulk.
        var result = entityRepository.SaveEntities([entity], true);

        // Anything other than exactly one result of the requested type counts as a failure,
        // including an empty result.
        if (result.Length == 1 && result[0].Entity is TEntity saved) return saved;

        throw new InvalidOperationException("An error occurs when saving entity " + entity.Name + " in database.");
    }

    /// <summary>
    ///     Creates the object of type <typeparamref name="TEntity" /> using the specified create object info.
    /// </summary>
    /// <param name="entityRepository">The entity repository.</param>
    /// <param name="objectInfo">The creation information.</param>
    /// <param name="throwException">true to throw an exception if not found</param>
    /// <typeparam name="TEntity">The type of the expected entity.</typeparam>
    /// <returns>
    ///     An instanciated object or throws an exception
    /// </returns>
    /// <exception cref="InvalidOperationException">An error occurs when creating entity</exception>
    internal static TEntity? CreateObject<TEntity>(
        this IEntityRepository entityRepository,
        CreateObjectInfo objectInfo,
        bool throwException = false)
        where TEntity : IEntityBase
    {
        var result = entityRepository.CreateObject(objectInfo);
        // A null result or a result of another type is treated as a creation failure.
        if (result is TEntity entity) return entity;

        // With throwException false, failure returns default, which is null for reference types,
        // so callers must check for it.
        return throwException
            ? throw new InvalidOperationException("an error occurs when creating entity with type: " + objectInfo
                .DataContractFullName)
            : default;
    }
}
