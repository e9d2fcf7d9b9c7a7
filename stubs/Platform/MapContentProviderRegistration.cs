// Stand-in for the platform: links a map content source type to the provider that answers it.
namespace Lordetro.Em2s.Application.Map;

/// <summary>
/// A map content provider registered for one source type.
/// </summary>
/// <param name="SourceType">The type of <c>MapContentQuery.Source</c> the provider answers.</param>
/// <param name="ProviderType">The provider type, resolved from the services.</param>
public sealed record MapContentProviderRegistration(Type SourceType, Type ProviderType);
