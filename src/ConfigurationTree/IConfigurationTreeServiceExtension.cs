namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree;

using FendaVia.Em2s;

/// <summary>
/// Méthodes d'extensions pour le service d'arbre de configuration.
/// </summary>
public static class IConfigurationTreeServiceExtension
{
    /// <summary>
    /// Enregistrement d'une classe CSS pour un type d'entités.
    /// </summary>
    /// <typeparam name="T">type d'entité.</typeparam>
    /// <param name="service">service d'arbre de configuration.</param>
    /// <param name="cssClass">class css.</param>
    public static void RegisterIconCssClass<T>(this IConfigurationTreeService service, string cssClass)
    {
        // This checks the service before typeof(T) is forwarded. T is not constrained, so any type
        // can be registered.
        ValidationHelper.IsNotNull(service, "service");
        service.RegisterIconCssClass(typeof(T), cssClass);
    }
}
