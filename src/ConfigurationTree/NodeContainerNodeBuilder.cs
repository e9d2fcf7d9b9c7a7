namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

/// <summary>
/// Constructeur fluide d'un <see cref="NodeContainerNode"/>.
/// </summary>
public class NodeContainerNodeBuilder : ContainerTreeNodeBuilder<NodeContainerNode, NodeContainerNodeBuilder>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NodeContainerNodeBuilder"/> class for a new node.
    /// </summary>
    public NodeContainerNodeBuilder()
        : this(new NodeContainerNode())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NodeContainerNodeBuilder"/> class for an existing node.
    /// </summary>
    /// <param name="node">noeud à compléter.</param>
    internal NodeContainerNodeBuilder(NodeContainerNode node)
        : base(node)
    {
    }
}
