/*
 * Map marker type for connection points that adds nothing to its base.
 */
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;

namespace Lordetro.Em2s.Configuration.Services;

public class ConnectionPointMapMarker : MapMarkerBase;
