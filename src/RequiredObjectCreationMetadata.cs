using System.Reflection;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
///     Associates the creation information of a required object with the property that holds it.
/// </summary>
internal class RequiredObjectCreationMetadata
{
    /// <summary>
    /// Pairs a creation request with the property that will receive the created object.
    /// </summary>
    internal RequiredObjectCreationMetadata(CreateObjectInfo createObjectInfo, PropertyInfo propertyInfo)
    {
        CreateObjectInfo = createObjectInfo;
        PropertyInfo = propertyInfo;
    }

    internal CreateObjectInfo CreateObjectInfo { get; }

    internal PropertyInfo PropertyInfo { get; }
}
