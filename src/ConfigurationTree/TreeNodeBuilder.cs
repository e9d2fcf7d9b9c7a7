namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

using System;
using FendaVia.Em2s;

/// <summary>
/// Constructeur fluide d'un noeud d'arbre.
/// </summary>
/// <typeparam name="TNode">type du noeud construit.</typeparam>
/// <typeparam name="TBuilder">type du constructeur, renvoyé par chaque méthode.</typeparam>
public abstract class TreeNodeBuilder<TNode, TBuilder>
    where TNode : TreeNode
    where TBuilder : TreeNodeBuilder<TNode, TBuilder>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TreeNodeBuilder{TNode, TBuilder}"/> class.
    /// </summary>
    /// <param name="node">noeud à construire.</param>
    protected TreeNodeBuilder(TNode node)
    {
        ValidationHelper.IsNotNull(node, "node");
        this.Node = node;
    }

    /// <summary>
    /// Noeud en cours de construction.
    /// </summary>
    protected TNode Node { get; }

    /// <summary>Fixe l'identifiant.</summary>
    /// <param name="id">identifiant.</param>
    /// <returns>le constructeur.</returns>
    public TBuilder WithId(Guid id)
    {
        this.Node.Id = id;
        return (TBuilder)this;
    }

    /// <summary>Fixe le nom technique.</summary>
    /// <param name="name">nom.</param>
    /// <returns>le constructeur.</returns>
    public TBuilder WithName(string name)
    {
        this.Node.Name = name;
        return (TBuilder)this;
    }

    /// <summary>Fixe le nom affiché.</summary>
    /// <param name="displayName">nom affiché.</param>
    /// <returns>le constructeur.</returns>
    public TBuilder WithDisplayName(LocalizableString displayName)
    {
        this.Node.DisplayName = displayName;
        return (TBuilder)this;
    }

    /// <summary>Fixe la description.</summary>
    /// <param name="description">description.</param>
    /// <returns>le constructeur.</returns>
    public TBuilder WithDescription(string? description)
    {
        this.Node.Description = description;
        return (TBuilder)this;
    }

    /// <summary>Fixe la classe CSS de l'icône.</summary>
    /// <param name="iconCssClass">classe CSS.</param>
    /// <returns>le constructeur.</returns>
    public TBuilder WithIconCssClass(string? iconCssClass)
    {
        this.Node.IconCssClass = iconCssClass;
        return (TBuilder)this;
    }

    /// <summary>Indique si les enfants sont chargés à la demande.</summary>
    /// <param name="loadOnDemandChildren">vrai pour un chargement à la demande.</param>
    /// <returns>le constructeur.</returns>
    public TBuilder WithLoadOnDemandChildren(bool loadOnDemandChildren)
    {
        this.Node.LoadOnDemandChildren = loadOnDemandChildren;
        return (TBuilder)this;
    }

    /// <summary>Indique si le noeud peut être déplacé.</summary>
    /// <param name="isDraggable">vrai si déplaçable.</param>
    /// <returns>le constructeur.</returns>
    public TBuilder WithIsDraggable(bool isDraggable)
    {
        this.Node.IsDraggable = isDraggable;
        return (TBuilder)this;
    }

    /// <summary>Indique si le noeud peut être supprimé.</summary>
    /// <param name="canBeDeleted">vrai si supprimable.</param>
    /// <returns>le constructeur.</returns>
    public TBuilder WithCanBeDeleted(bool canBeDeleted)
    {
        this.Node.CanBeDeleted = canBeDeleted;
        return (TBuilder)this;
    }

    /// <summary>Remplace les rôles dont l'un est requis pour accéder au noeud.</summary>
    /// <param name="roles">rôles.</param>
    /// <returns>le constructeur.</returns>
    public TBuilder WithAccessRequiredRoles(params string[] roles)
    {
        ValidationHelper.IsNotNull(roles, "roles");
        this.Node.SetAccessRequiredRoles(roles);
        return (TBuilder)this;
    }

    /// <summary>Ajoute une commande au noeud.</summary>
    /// <param name="commandIdentifier">identifiant de la commande.</param>
    /// <returns>le constructeur.</returns>
    public TBuilder WithCommandIdentifier(string commandIdentifier)
    {
        this.Node.AddCommandIdentifier(commandIdentifier);
        return (TBuilder)this;
    }

    /// <summary>
    /// Termine le noeud: sans nom affiché, le nom technique est affiché. Chaque appel renvoie la même instance.
    /// </summary>
    /// <returns>le noeud.</returns>
    public TNode Build()
    {
        if (this.Node.DisplayName is null && this.Node.Name is not null)
        {
            this.Node.DisplayName = LocalizableString.FromString(this.Node.Name);
        }

        return this.Node;
    }
}
