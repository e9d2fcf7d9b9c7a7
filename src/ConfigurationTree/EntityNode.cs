namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree;

using System;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

/// <summary>
/// Noeud d'une entité de la configuration.
/// </summary>
public class EntityNode : TreeNode
{
    /// <summary>
    /// Nom complet du type (contrat de données) de l'entité.
    /// </summary>
    public string? TypeName { get; internal set; }

    /// <summary>
    /// Nom complet de l'entité.
    /// </summary>
    public string? FullName { get; internal set; }

    /// <summary>
    /// Mnémonique de l'entité.
    /// </summary>
    public string? Mnemonic { get; internal set; }

    /// <summary>
    /// Identifiant de l'entité propriétaire, pour une entité incorporée.
    /// </summary>
    public Guid? OwnerId { get; internal set; }

    /// <summary>
    /// Vrai si des entités peuvent être créées sous ce noeud.
    /// </summary>
    public bool AllowEntityCreation { get; internal set; }

    /// <summary>
    /// Vrai si les entités sous ce noeud peuvent être supprimées.
    /// </summary>
    public bool AllowEntityDeletion { get; internal set; }

    /// <summary>
    /// Commence la construction d'un noeud d'entité.
    /// </summary>
    /// <returns>le constructeur.</returns>
    public static EntityNodeBuilder Create()
    {
        return new EntityNodeBuilder();
    }
}
