namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree;

using FendaVia.Em2s;

/// <summary>
/// Comportement d'un module appelé après la conversion par défaut d'une entité en noeud.
/// </summary>
public interface IEntityNodeConverterBehavior
{
    /// <summary>
    /// Complète ou modifie le noeud en construction d'une entité.
    /// </summary>
    /// <param name="entity">entité convertie.</param>
    /// <param name="entityNodeBuilder">constructeur du noeud.</param>
    void OnConvertToEntityNode(IEntityBase entity, EntityNodeBuilder entityNodeBuilder);
}
