namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree;

/// <summary>
/// Configure le service d'arbre de configuration (règles de hiérarchie, noeuds, icônes) à sa création.
/// Chaque implémentation enregistrée dans l'injection de dépendances est appelée.
/// </summary>
public interface IConfigurationTreeServiceBuilder
{
    /// <summary>
    /// Configure le service.
    /// </summary>
    /// <param name="configurationTreeService">service à configurer.</param>
    void Configure(IConfigurationTreeService configurationTreeService);
}
