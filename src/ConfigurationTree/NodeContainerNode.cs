namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

/// <summary>
/// Dossier de l'arbre qui contient d'autres noeuds conteneurs.
/// </summary>
public class NodeContainerNode : ContainerTreeNode
{
    /// <summary>
    /// Copie le noeud dans un constructeur: les enfants restent les mêmes instances.
    /// </summary>
    /// <returns>constructeur de la copie.</returns>
    public NodeContainerNodeBuilder Clone()
    {
        return new NodeContainerNodeBuilder((NodeContainerNode)this.CloneNode());
    }
}
