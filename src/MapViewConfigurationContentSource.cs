using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// Map configuration content source.
    /// </summary>
    public class MapViewConfigurationContentSource : MapContentSourceBase
    {
    }
}
