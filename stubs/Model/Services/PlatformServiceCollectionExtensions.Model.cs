// Stand-in for the platform: registers the entity model and model metadata stand-ins.
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Metadata;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity;

/// <summary>
/// Registration of the entity model stand-ins.
/// </summary>
public static partial class PlatformServiceCollectionExtensions
{
    /// <summary>
    /// Registers the platform's own model types, the model metadata (built from every
    /// <see cref="ModelTypeRegistration"/> when first resolved), the icon registry, the default
    /// value processor and the entity extension service.
    /// </summary>
    static partial void AddModelStandIns(IServiceCollection services, IConfiguration configuration)
    {
        services.AddSingleton(new ModelTypeRegistration(typeof(EntityBase)));
        services.AddSingleton(new ModelTypeRegistration(typeof(AttachedProperty)));
        services.AddSingleton(new ModelTypeRegistration(typeof(AttachedEntityMapping)));

        services.TryAddSingleton<IModelMetadata>(sp => new ModelMetadata(sp.GetServices<ModelTypeRegistration>()));
        services.TryAddSingleton<IEntitiesIconCssClassContainer, EntitiesIconCssClassContainer>();
        services.TryAddSingleton<IDefaultValueProcessor, DefaultValueProcessor>();
        services.TryAddSingleton<IEntityExtensionService, EntityExtensionService>();
    }
}
