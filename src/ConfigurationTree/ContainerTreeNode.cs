namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

using System.Collections.Generic;

/// <summary>
/// Noeud conteneur, qui peut être placé dans l'arbre par configuration (racine ou sous un autre conteneur).
/// </summary>
public abstract class ContainerTreeNode : TreeNode
{
    private List<string> childrenCommandIdentifiers = [];

    /// <summary>
    /// Identifiants des commandes transmises aux noeuds enfants.
    /// </summary>
    public IReadOnlyCollection<string> ChildrenCommandIdentifiers => this.childrenCommandIdentifiers;

    /// <summary>
    /// Ajoute un identifiant de commande transmis aux enfants, sans doublon.
    /// </summary>
    /// <param name="identifier">identifiant de commande.</param>
    internal void AddChildrenCommandIdentifier(string identifier)
    {
        if (!string.IsNullOrWhiteSpace(identifier) && !this.childrenCommandIdentifiers.Contains(identifier))
        {
            this.childrenCommandIdentifiers.Add(identifier);
        }
    }

    /// <inheritdoc />
    protected override TreeNode CloneNode()
    {
        var clone = (ContainerTreeNode)base.CloneNode();
        clone.childrenCommandIdentifiers = [.. this.childrenCommandIdentifiers];
        return clone;
    }
}
