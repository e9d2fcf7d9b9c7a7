namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree;

using System;

/// <summary>
/// Requête des noeuds d'entités: enfants d'un parent, ou entités de premier niveau des types donnés.
/// </summary>
public class EntityNodeQuery
{
    /// <summary>
    /// Version de configuration lue; null pour la version courante.
    /// </summary>
    public int? VersionId { get; set; }

    /// <summary>
    /// Entité parente; null pour les entités sans parent.
    /// </summary>
    public Guid? ParentId { get; set; }

    /// <summary>
    /// Noms complets (contrat de données) des types d'entités; vide ou null pour tous les types.
    /// </summary>
    public string[]? EntityTypes { get; set; }
}
