// Stand-in for the platform: the map feature's service that hands a map query to its registered provider.
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Map;

/// <summary>
/// Answers map content queries through the provider registered for the query's source type.
/// </summary>
public sealed class MapContentService
{
    private readonly IServiceProvider serviceProvider;
    private readonly IReadOnlyList<MapContentProviderRegistration> registrations;

    /// <summary>
    /// Creates the service over the registered providers.
    /// </summary>
    public MapContentService(IServiceProvider serviceProvider, IEnumerable<MapContentProviderRegistration> registrations)
    {
        this.serviceProvider = serviceProvider;
        this.registrations = registrations.ToArray();
    }

    /// <summary>
    /// Gets the map content of the query from the provider registered for its source type (the
    /// exact type first, else the nearest registered base type).
    /// </summary>
    public Task<MapContent> GetAsync(MapContentQuery query, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(query);

        if (query.Source is null)
        {
            throw new ArgumentException("The map content query has no source.", nameof(query));
        }

        var registration = this.FindRegistration(query.Source.GetType())
            ?? throw new InvalidOperationException($"No map content provider is registered for the source type '{query.Source.GetType().FullName}'.");

        var provider = (IMapContentProvider)this.serviceProvider.GetRequiredService(registration.ProviderType);
        return provider.GetAsync(query, cancellationToken);
    }

    private MapContentProviderRegistration? FindRegistration(Type sourceType)
    {
        for (var type = sourceType; type is not null; type = type.BaseType)
        {
            var registration = this.registrations.LastOrDefault(r => r.SourceType == type);
            if (registration is not null)
            {
                return registration;
            }
        }

        return null;
    }
}
