using Lordetro.Em2s.Application.Json;
using Lordetro.Em2s.MathematicalExpression;
using System;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Serialized polymorphically using the Type parameter to select the concrete subclass.
/// </summary>
[JsonConverterWithParameter(typeof(PolymorphicJsonConverter<MapViewObject>), "Type")]
public abstract class MapViewObject
{
    /// <summary>
    /// Gets or sets the unique identifier of the map marker.
    /// </summary>
    /// <value>
    /// The id.
    /// </value>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the type of the marker.
    /// </summary>
    /// <value>
    /// The type of the marker.
    /// </value>
    public string? TypeName { get; set; }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public virtual string? Name
    {
        get; set;
    }
}
