namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

/// <summary>
/// Constructeur fluide d'un noeud conteneur.
/// </summary>
/// <typeparam name="TNode">type du noeud construit.</typeparam>
/// <typeparam name="TBuilder">type du constructeur, renvoyé par chaque méthode.</typeparam>
public abstract class ContainerTreeNodeBuilder<TNode, TBuilder> : TreeNodeBuilder<TNode, TBuilder>
    where TNode : ContainerTreeNode
    where TBuilder : ContainerTreeNodeBuilder<TNode, TBuilder>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ContainerTreeNodeBuilder{TNode, TBuilder}"/> class.
    /// </summary>
    /// <param name="node">noeud à construire.</param>
    protected ContainerTreeNodeBuilder(TNode node)
        : base(node)
    {
    }

    /// <summary>Ajoute des commandes transmises aux noeuds enfants.</summary>
    /// <param name="commandIdentifiers">identifiants des commandes.</param>
    /// <returns>le constructeur.</returns>
    public TBuilder WithChildrenCommandIdentifiers(params string[] commandIdentifiers)
    {
        FendaVia.Em2s.ValidationHelper.IsNotNull(commandIdentifiers, "commandIdentifiers");
        foreach (var commandIdentifier in commandIdentifiers)
        {
            this.Node.AddChildrenCommandIdentifier(commandIdentifier);
        }

        return (TBuilder)this;
    }
}
