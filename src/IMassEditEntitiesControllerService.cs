using FendaVia.Em2s.Configuration;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Entity actions of the mass-edit table; results are JSON text written by the shared serializer.
/// </summary>
public interface IMassEditEntitiesControllerService
{
    /// <summary>
    /// Creates an object of the requested data contract and returns it as JSON.
    /// </summary>
    string CreateObject(CreateObjectInfo info);

    /// <summary>
    /// Validates the entities given as JSON and returns their validation results as JSON.
    /// </summary>
    string ValidateEntities(string jsonBody);

    /// <summary>
    /// Deletes the given entities.
    /// </summary>
    void DeleteEntities(Guid[] ids);

    /// <summary>
    /// Moves the given entities under a parent, or to the top when the parent is null.
    /// </summary>
    void MoveEntities(Guid? parentId, Guid[] ids);

    /// <summary>
    /// Returns the current user's conflicting entities as JSON.
    /// </summary>
    string GetCurrentUserConflicts();
}
