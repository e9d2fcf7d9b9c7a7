namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Serialization;

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// Sorte de noeud portée par un <see cref="TreeNodeDto"/>.
/// </summary>
public enum TreeNodeKind
{
    /// <summary>Dossier qui contient d'autres noeuds conteneurs.</summary>
    NodeContainer,

    /// <summary>Noeud qui regroupe des entités d'un type.</summary>
    EntityContainer,

    /// <summary>Noeud d'une entité.</summary>
    Entity,
}

/// <summary>
/// Forme échangée avec le client (et lue par LoadJson) d'un noeud d'arbre, quelle que soit sa sorte.
/// </summary>
public class TreeNodeDto
{
    /// <summary>Sorte de noeud.</summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public TreeNodeKind Kind { get; set; }

    /// <summary>Identifiant du noeud (de l'entité pour un noeud d'entité).</summary>
    public Guid Id { get; set; }

    /// <summary>Nom technique.</summary>
    public string? Name { get; set; }

    /// <summary>Nom affiché.</summary>
    public string? DisplayName { get; set; }

    /// <summary>Description.</summary>
    public string? Description { get; set; }

    /// <summary>Classe CSS de l'icône.</summary>
    public string? IconCssClass { get; set; }

    /// <summary>Vrai si les enfants sont chargés à la demande.</summary>
    public bool LoadOnDemandChildren { get; set; }

    /// <summary>Vrai si le noeud peut être déplacé.</summary>
    public bool IsDraggable { get; set; }

    /// <summary>Vrai si le noeud peut être supprimé.</summary>
    public bool CanBeDeleted { get; set; }

    /// <summary>Rôles dont l'un est requis pour accéder au noeud.</summary>
    public string[]? AccessRequiredRoles { get; set; }

    /// <summary>Commandes offertes sur le noeud.</summary>
    public string[]? CommandIdentifiers { get; set; }

    /// <summary>Commandes transmises aux enfants (noeuds conteneurs).</summary>
    public string[]? ChildrenCommandIdentifiers { get; set; }

    /// <summary>Noeuds enfants.</summary>
    public TreeNodeDto[]? Children { get; set; }

    /// <summary>Nom complet (contrat de données) du type des entités regroupées (noeud regroupant des entités).</summary>
    public string? EntityType { get; set; }

    /// <summary>Nom complet (contrat de données) du type de l'entité (noeud d'entité).</summary>
    public string? TypeName { get; set; }

    /// <summary>Nom complet de l'entité (noeud d'entité).</summary>
    public string? FullName { get; set; }

    /// <summary>Mnémonique de l'entité (noeud d'entité).</summary>
    public string? Mnemonic { get; set; }

    /// <summary>Entité propriétaire d'une entité incorporée (noeud d'entité).</summary>
    public Guid? OwnerId { get; set; }

    /// <summary>Vrai si des entités peuvent être créées sous le noeud (noeud d'entité).</summary>
    public bool AllowEntityCreation { get; set; }

    /// <summary>Vrai si les entités sous le noeud peuvent être supprimées (noeud d'entité).</summary>
    public bool AllowEntityDeletion { get; set; }
}
