/*
 * Queries an IConfigurationRepository for conflict counts and for entity trees. GetEntityTree
 * loads the root by id, and GetEntityChildren then loads each node's children by parent id. It
 * leaves out entities that the parent links through AttachedEntityMapping records, which
 * GetAttachedEntityIds finds. Each level is turned into a list, so the whole tree is built
 * eagerly, at the cost of two repository queries per node. EntityTree.GetAllNodes then walks the
 * finished tree breadth first.
 */
using FendaVia.Em2s.Configuration;

namespace Lordetro.Em2s.Configuration.Services;

using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;

public static class ConfigurationRepositoryExtensions
{
    /// <summary>
    /// Gets the number of conflict.
    /// </summary>
    internal static int GetNumberOfConflict(this IConfigurationRepository repository, bool? fromAutoConfiguration = false)
    {
        // Counts conflicted objects. fromAutoConfiguration defaults to false and is passed to the
        // criteria unchanged.
        return repository.Get(new ObjectCriteria
                                  {
                                      Conflicted = true,
                                      FromAutoConfiguration = fromAutoConfiguration
                                  }).Length;
    }

    /// <summary>
    /// Gets the entity tree corresponding to the provided id.
    /// </summary>
    internal static EntityTree GetEntityTree(this IConfigurationRepository repository, Guid id, IModelMetadata modelMetadata)
    {
        var objectCriteria = new ObjectCriteria { ObjectIds = { id } };
        var root = repository.Get(objectCriteria).FirstOrDefault();

        // An unknown id yields null rather than an empty tree.
        if (root is null)
        {
            return null;
        }

        return new EntityTree ()
        {
            Root = new EntityTreeNode()
            {
                Entity = root,
                Children = GetEntityChildren(repository, root.Id, modelMetadata).ToList()
            }
        };
    }
    
    private static IEnumerable<EntityTreeNode> GetEntityChildren(this IConfigurationRepository repository, Guid parentId, IModelMetadata modelMetadata)
    {
        // The attached ids go into a hash set, so the filter below costs one lookup per child.
        var attachedEntityIds =  repository.GetAttachedEntityIds(parentId, modelMetadata).ToHashSet();

        var entityCriteria = new EntityCriteria { ParentCriteria = new EntityParentCriteria { ParentId = parentId } };
        entityCriteria.Types.Add(typeof(EntityBase));
        var objectCriteria = EntityCriteriaHelper.ConvertToObjectCriteria(modelMetadata, entityCriteria);

        // For example, if parent P has children A and B and a mapping owned by P attaches B, only
        // A becomes a node, and only A's subtree is loaded.
        foreach (var child in repository.Get(objectCriteria).Where(e => !attachedEntityIds.Contains(e.Id)))
        {
            yield return new EntityTreeNode ()
            {
                Entity = child,
                Children = GetEntityChildren(repository, child.Id, modelMetadata).ToList()
            };
        }
    }

    private static IEnumerable<Guid> GetAttachedEntityIds(this IConfigurationRepository repository, Guid id, IModelMetadata modelMetadata)
    {
        var criteria = new EntityCriteria();
        criteria.Properties.Add(new EntityPropertyCriteria(nameof(AttachedEntityMapping.OwnerEntityReference), id));
        criteria.Types.Add(typeof(AttachedEntityMapping));

        var criteriaObject = EntityCriteriaHelper.ConvertToObjectCriteria(modelMetadata, criteria);

        // This is set after the conversion, so it overrides whatever the helper chose for this
        // query of mapping entities.
        criteriaObject.IgnoreMappingEntities = false;
        // Mappings without an AttachedEntityId are skipped, so only real ids are returned.
        return repository.Get(criteriaObject)
            .OfType<AttachedEntityMapping>()                
            .Where(entity => entity.AttachedEntityId.HasValue)
            .Select(entity => entity.AttachedEntityId.GetValueOrDefault());
    }

    internal class EntityTreeNode
    {
        public IEntityBase Entity { get; init; }

        public IReadOnlyCollection<EntityTreeNode> Children { get; init; }
    }

    internal class EntityTree
    {
        public EntityTreeNode Root { get; init; }
 
        public IEnumerable<EntityTreeNode> GetAllNodes(EntityTreeNode node = null)
        {
            if (node is null)
            {
                node = this.Root;
            }

            // The walk is breadth first: the start node, then each level in order. For example,
            // root R with children A and B, where A has child C, yields R, A, B, C. When the queue
            // is empty, TryDequeue sets node to null, which ends the loop.
            yield return node;

            var fifo = new Queue<EntityTreeNode>();
            while (node != null)
            {
                foreach (var child in node.Children)
                {
                    yield return child;
                    fifo.Enqueue(child);
                }

                fifo.TryDequeue(out node);
            }
        }
    }
}
