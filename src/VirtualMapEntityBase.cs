/*
 * Gives each virtual map entity a fresh random Guid when constructed.
 */
using System;

namespace Lordetro.Em2s.Configuration.Services;

internal abstract class VirtualMapEntityBase : MapViewObject
{
    protected VirtualMapEntityBase()
    {
        Id = Guid.NewGuid();
    }
}
