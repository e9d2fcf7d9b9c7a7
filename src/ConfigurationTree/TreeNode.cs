namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;

/// <summary>
/// Base des noeuds de l'arbre de configuration: identité, affichage, droits, commandes et enfants.
/// </summary>
public abstract class TreeNode : ITreeNode
{
    private List<TreeNode> children = [];
    private List<string> accessRequiredRoles = [];
    private List<string> commandIdentifiers = [];

    /// <summary>
    /// Initializes a new instance of the <see cref="TreeNode"/> class with a new identifier.
    /// </summary>
    protected TreeNode()
    {
        this.Id = Guid.NewGuid();
    }

    /// <summary>
    /// Identifiant du noeud.
    /// </summary>
    public Guid Id { get; internal set; }

    /// <summary>
    /// Nom technique du noeud.
    /// </summary>
    public string Name { get; internal set; }

    /// <summary>
    /// Nom affiché du noeud.
    /// </summary>
    public LocalizableString DisplayName { get; internal set; }

    /// <summary>
    /// Description du noeud.
    /// </summary>
    public string? Description { get; internal set; }

    /// <summary>
    /// Classe CSS de l'icône du noeud.
    /// </summary>
    public string? IconCssClass { get; internal set; }

    /// <summary>
    /// Vrai si les enfants sont chargés à la demande par le client.
    /// </summary>
    public bool LoadOnDemandChildren { get; internal set; }

    /// <summary>
    /// Vrai si le noeud peut être déplacé.
    /// </summary>
    public bool IsDraggable { get; internal set; }

    /// <summary>
    /// Vrai si le noeud peut être supprimé.
    /// </summary>
    public bool CanBeDeleted { get; internal set; }

    /// <inheritdoc />
    public IReadOnlyCollection<string> AccessRequiredRoles => this.accessRequiredRoles;

    /// <summary>
    /// Identifiants des commandes offertes sur le noeud.
    /// </summary>
    public IReadOnlyCollection<string> CommandIdentifiers => this.commandIdentifiers;

    /// <summary>
    /// Noeuds enfants, dans leur ordre d'affichage.
    /// </summary>
    public IReadOnlyList<TreeNode> Children => this.children;

    /// <summary>
    /// Ajoute un enfant, à la fin ou à la position donnée (ramenée entre 0 et le nombre d'enfants).
    /// </summary>
    /// <param name="child">noeud enfant.</param>
    /// <param name="insertIndex">position d'insertion.</param>
    /// <returns>ce noeud.</returns>
    public TreeNode AddChild(TreeNode child, int? insertIndex = null)
    {
        ValidationHelper.IsNotNull(child, "child");
        if (insertIndex.HasValue)
        {
            this.children.Insert(Math.Clamp(insertIndex.Value, 0, this.children.Count), child);
        }
        else
        {
            this.children.Add(child);
        }

        return this;
    }

    /// <summary>
    /// Remplace les enfants du noeud.
    /// </summary>
    /// <param name="nodes">nouveaux enfants.</param>
    public void SetChildren(IEnumerable<TreeNode> nodes)
    {
        ValidationHelper.IsNotNull(nodes, "nodes");
        // A new list is set, so a clone sharing the previous list never sees it change.
        this.children = nodes.ToList();
    }

    /// <summary>
    /// Ajoute des identifiants de commandes, sans doublon.
    /// </summary>
    /// <param name="identifiers">identifiants à ajouter; null n'ajoute rien.</param>
    public void AddCommandIdentifiers(IEnumerable<string>? identifiers)
    {
        if (identifiers is null)
        {
            return;
        }

        foreach (var identifier in identifiers)
        {
            this.AddCommandIdentifier(identifier);
        }
    }

    /// <summary>
    /// Ajoute un identifiant de commande s'il n'est pas déjà présent.
    /// </summary>
    /// <param name="identifier">identifiant de commande.</param>
    internal void AddCommandIdentifier(string identifier)
    {
        if (!string.IsNullOrWhiteSpace(identifier) && !this.commandIdentifiers.Contains(identifier))
        {
            this.commandIdentifiers.Add(identifier);
        }
    }

    /// <summary>
    /// Remplace les rôles requis pour accéder au noeud.
    /// </summary>
    /// <param name="roles">rôles.</param>
    internal void SetAccessRequiredRoles(IEnumerable<string> roles)
    {
        this.accessRequiredRoles = roles.Where(r => !string.IsNullOrWhiteSpace(r)).Distinct(StringComparer.InvariantCultureIgnoreCase).ToList();
    }

    /// <summary>
    /// Copie le noeud: les listes sont copiées, les enfants sont les mêmes instances.
    /// </summary>
    /// <returns>la copie.</returns>
    protected virtual TreeNode CloneNode()
    {
        var clone = (TreeNode)this.MemberwiseClone();
        clone.children = [.. this.children];
        clone.accessRequiredRoles = [.. this.accessRequiredRoles];
        clone.commandIdentifiers = [.. this.commandIdentifiers];
        return clone;
    }
}
