/*
 * Gives derived API controllers helpers that return content as application/json text written by
 * the shared entity serializer.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

public abstract class ConfigurationControllerBase : ControllerBase
{
    private readonly Em2sEntitiesJsonSerializer serializer;

    protected ConfigurationControllerBase(Em2sEntitiesJsonSerializer serializer)
    {
        this.serializer = serializer;
    }

    protected ContentResult JsonContent(object? value) => this.Content(serializer.WriteJson(value), "application/json");

    /// <summary>
    /// This overload forwards a Newtonsoft TypeNameHandling choice to the serializer.
    /// </summary>
    protected ContentResult JsonContent(object? value, TypeNameHandling typeNameHandling) => this.Content(serializer.WriteJson(value, typeNameHandling), "application/json");
}
