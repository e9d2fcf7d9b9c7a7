namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

using System;

/// <summary>
/// Constructeur fluide d'un <see cref="EntityContainerNode"/>.
/// </summary>
public class EntityContainerNodeBuilder : ContainerTreeNodeBuilder<EntityContainerNode, EntityContainerNodeBuilder>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EntityContainerNodeBuilder"/> class for a new node.
    /// </summary>
    public EntityContainerNodeBuilder()
        : this(new EntityContainerNode())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EntityContainerNodeBuilder"/> class for an existing node.
    /// </summary>
    /// <param name="node">noeud à compléter.</param>
    internal EntityContainerNodeBuilder(EntityContainerNode node)
        : base(node)
    {
    }

    /// <summary>Fixe le type des entités regroupées.</summary>
    /// <param name="entityType">type d'entité.</param>
    /// <returns>le constructeur.</returns>
    public EntityContainerNodeBuilder WithEntityType(Type? entityType)
    {
        this.Node.EntityType = entityType;
        return this;
    }
}
