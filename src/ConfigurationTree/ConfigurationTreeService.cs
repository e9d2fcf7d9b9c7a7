/*
 * Keeps an in-memory tree of configuration nodes and builds entity tree nodes on demand from the
 * entity repository. Nodes get into the tree through AddNode or LoadJson. NodesCache indexes the
 * container nodes by id so AddNode can find a parent, which means a parent must be added or loaded
 * before its children. GetEntityNodes and FindEntityNodes load entities and record in an
 * EntityInfoSet how each one relates to the request: child, embedded, reference or attached.
 * BuildTreeNodes then turns that set into nodes, grouping them under virtual folders described by
 * hierarchy metadata that HierarchyForType registers. Factory builds the instance and hands it to
 * every registered IConfigurationTreeServiceBuilder for setup.
 */
using Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using FendaVia.Em2s;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Geography;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree;
public class ConfigurationTreeService : IConfigurationTreeService
{
    /// <summary>
    /// BuildTreeNodes gives this icon to entities that are present only as references, neither
    /// child nor attached. EnrichWithReferenceTimeSeries adds such entities only when they derive
    /// from TimeSeriesBase.
    /// </summary>
    private const string TimeSeriesExternalLinkIcon = "fa fa-external-link-alt";
    private readonly IEntityRepository entityRepository;
    private readonly IModelMetadata modelMetadata;
    private readonly IEntityNodeConverter entityNodeConverter;
    private readonly IEntitiesIconCssClassContainer entitiesIconCssClassContainer;
    private readonly IConfigurationVersionService configurationVersionService;
    private readonly ITextGeometryServices textGeometryServices;

    public ConfigurationTreeService(
        IModelMetadata modelMetadata,
        IEntityRepository entityRepository,
        IEntityNodeConverter entityNodeConverter,
        IEntitiesIconCssClassContainer entitiesIconCssClassContainer,
        IConfigurationVersionService configurationVersionService,
        ITextGeometryServices textGeometryServices)
    {
        modelMetadata.IsNotNull(nameof(modelMetadata));
        entityRepository.IsNotNull(nameof(entityRepository));
        entityNodeConverter.IsNotNull(nameof(entityNodeConverter));
        entitiesIconCssClassContainer.IsNotNull(nameof(entitiesIconCssClassContainer));
        this.entityRepository = entityRepository;
        this.modelMetadata = modelMetadata;
        this.entityNodeConverter = entityNodeConverter;
        this.entitiesIconCssClassContainer = entitiesIconCssClassContainer;

        // All three collections start empty. AddNode and LoadJson fill the node collections, and
        // HierarchyForType fills the metadata list.
        this.NodesCache = [];
        this.RootNodes = [];
        this.HierarchyMetadataList = [];
        this.configurationVersionService = configurationVersionService;
        this.textGeometryServices = textGeometryServices;
    }

    /// <summary>
    /// HierarchyForType adds at most one entry per type, and later calls for the same type reuse
    /// that entry.
    /// </summary>
    internal Collection<HierarchyMetadata> HierarchyMetadataList { get; }

    /// <summary>
    /// Maps container node ids to the stored node instances. AddNode reads it to find a parent, and
    /// ReBuildNodesCache refills it after LoadJson. A duplicate id overwrites the earlier entry.
    /// </summary>
    internal Dictionary<Guid, NodeContainerNode> NodesCache { get; }

    /// <summary>
    /// Top-level nodes as stored. GetRootNodes returns rebuilt copies filtered by role, while
    /// SearchNode yields the stored instances themselves.
    /// </summary>
    internal List<TreeNode> RootNodes { get; }

    /// <inheritdoc />
    public void AddNode(ContainerTreeNode node, Guid? parentNodeId = null, int? insertIndex = null)
    {
        node.IsNotNull(nameof(node));
        // The parent must already be in NodesCache. Only NodeContainerNode instances are cached,
        // so an unknown id, or the id of a non-container node, throws ArgumentException.
        if (parentNodeId.HasValue)
        {
            if (this.NodesCache.TryGetValue(parentNodeId.Value, out var parentNode))
            {
                parentNode.AddChild(node, insertIndex);
            }
            else
            {
                throw new ArgumentException(ConfigurationResources.ParentNodeNotFound, nameof(parentNodeId));
            }
        }
        else
        {
            if (insertIndex.HasValue)
            {
                // IndexHelper.KeepInBounds receives 0 and the current root count as its limits
                // before the node is inserted.
                this.RootNodes.Insert(IndexHelper.KeepInBounds(insertIndex.Value, 0, this.RootNodes.Count), node);
            }
            else
            {
                this.RootNodes.Add(node);
            }
        }

        // Only the added node itself is cached here. Containers already nested inside it become
        // parent candidates only after a ReBuildNodesCache.
        if (node is NodeContainerNode container)
        {
            this.NodesCache[node.Id] = container;
        }
    }

    /// <inheritdoc />
    public IReadOnlyList<TreeNode> GetEntityNodes(EntityNodeQuery query)
    {
        query.IsNotNull(nameof(query));

        // The query becomes repository criteria, and the same criteria supply the parent id and
        // the version id used below.
        var criteria = query.ToEntityCriteria(this.modelMetadata);
        var entities = this.entityRepository.GetEntitiesFromRepository(criteria);

        // With a parent id, the result is built around the parent entity so that its attached,
        // embedded and referenced entities appear beside its children. Without one, every loaded
        // entity is treated as a child.
        var parentId = criteria.ParentCriteria?.ParentId;
        if (parentId.HasValue)
        {
            var parentCriteria = new EntityCriteria { EntityId = parentId, VersionId = query.VersionId };
            // First() throws InvalidOperationException when no entity has the parent id in that
            // version.
            var parentEntity = this.entityRepository.GetEntitiesFromRepository(parentCriteria).First();
            // Looked up by the parent's runtime type, so metadata registered for a base type also
            // applies. It decides which virtual folders appear.
            var hierarchyMetadata = this.GetHierarchyMetadata(parentEntity.GetType());

            // The order of the enrich calls matters. EntityInfoSet keeps the first instance and
            // the first name stored per id, and GetName prefers a child's own Name. So an entity
            // that is both a child and a reference keeps its child entry.
            var context = new EntityInfoSetContext(parentEntity);
            this.EnrichWithChildEntities(context, entities);
            this.EnrichWithAttachedEntities(context);
            this.EnrichWithEmbeddedEntities(context);
            this.EnrichWithReferenceTimeSeries(context);
            // Copied to an array here, while the branch without a parent returns the List itself.
            return BuildTreeNodes(context.EntityInfoSet, criteria.VersionId, hierarchyMetadata).ToArray();
        }
        else
        {
            var entityInfoSet = EntityInfoSet.CreateFromChildEntities(entities);
            return BuildTreeNodes(entityInfoSet, criteria.VersionId);
        }
    }

    /// <inheritdoc />
    public IReadOnlyList<TreeNode> FindEntityNodes(FindEntityQuery query)
    {
        query.IsNotNull(nameof(query));
        List<IEntityBase> entities = [];

        // Search by entity ID
        if (Guid.TryParse(query.Keywords, out Guid entityId))
        {
            // A keyword that parses as a Guid also triggers a search by entity id, in addition to
            // the attribute searches below.
            var idCriteria = query.ToCriteriaByEntityId(entityId);
            entities.AddRange(this.entityRepository.GetEntitiesFromRepository(idCriteria));
        }

        // Search by name
        if (query.Attributes == null || query.Attributes.Length == 0 || query.Attributes.Contains("Name"))
        {
            // The name search runs when no attributes are given or when "Name" is listed.
            // Description and mnemonic searches run only when listed explicitly.
            var nameCriteria = query.ToCriteriaByProperty("Name");
            entities.AddRange(this.entityRepository.GetEntitiesFromRepository(nameCriteria));
        }

        // Search by description
        if (query.Attributes?.Contains("Description") == true)
        {
            var descriptionCriteria = query.ToCriteriaByProperty("Description");
            entities.AddRange(this.entityRepository.GetEntitiesFromRepository(descriptionCriteria));
        }

        // Search by mnemonic
        if (query.Attributes?.Contains("Mnemonic") == true)
        {
            var mnemonicCriteria = query.ToCriteriaByProperty("Mnemonic");
            entities.AddRange(this.entityRepository.GetEntitiesFromRepository(mnemonicCriteria));
        }

        // The same entity can match several searches. DistinctBy removes the repeats first,
        // because ToDictionary throws on a duplicate key.
        var entitiesById = entities.DistinctBy(o => o.Id).ToDictionary(e => e.Id);

        // Build entity InfoSet, that gives information on found entities when building treeNodes
        var entityInfoSet = EntityInfoSet.CreateFromChildEntities(entities);

        // Build tree nodes for found entities
        var nodes = this.BuildTreeNodes(entityInfoSet, query.VersionId);

        // Load sub nodes for embedded sub entities
        foreach (var node in nodes)
        {
            // Each node id is matched back to its entity so that the entity's embedded instances
            // can become child nodes.
            if (entitiesById.TryGetValue(node.Id, out var entity))
            {
                // Embedded sub-entities are shown read-only and non-deletable. They are owned by
                // the found entity, their children are set eagerly, and they are draggable exactly
                // when their parent node is.
                var subNodes = this.GetEmbeddedEntities(entity)
                .Select(ee => entityNodeConverter.ToEntityNode(ee, isReadOnly: true)
                        .WithOwnerId(entity.Id)
                        .WithLoadOnDemandChildren(false)
                        .WithCanBeDeleted(false)
                        .WithIsDraggable(node.IsDraggable)
                        .Build());
                node.SetChildren(subNodes);
            }
        }

        // Return TreeNode instances to the client
        return nodes;
    }

    /// <inheritdoc />
    public IReadOnlyList<TreeNode> GetRootNodes(params string[] userRoles)
    {
        userRoles.IsNotNull(nameof(userRoles));

        // GetFilteredNodes rebuilds every accessible node through Clone().Build() and drops the
        // rest. ToArray runs the lazy filtering once, before the collection is wrapped.
        return new ReadOnlyCollection<TreeNode>(
            this.GetFilteredNodes(null, this.RootNodes, userRoles).ToArray());
    }

    /// <inheritdoc />
    public void LoadJson(string json)
    {
        json.IsNotNull(nameof(json));

        var serializer = new Common.Em2sEntitiesJsonSerializer(this.modelMetadata, textGeometryServices, true);

        var dto = JsonConvert.DeserializeObject<TreeNodeDto[]>(json, serializer.GetJsonSerializerSettings()!);
        // Deserialized nodes are appended after any roots already present, not swapped in for
        // them.
        this.RootNodes.AddRange(TreeNodeTranslator.ToPoco(dto));
        // The rebuild walks every root, including those added earlier through AddNode. Only
        // containers reachable through nodes whose CanAccess accepts an empty role list are
        // cached.
        this.ReBuildNodesCache();
    }

    /// <inheritdoc />
    public IEnumerable<T> SearchNode<T>(Func<T, bool> predicat, params string[] userRoles)
    {
        predicat.IsNotNull(nameof(predicat));
        userRoles.IsNotNull(nameof(userRoles));

        // Lazy: the tree walk and the predicate run only during enumeration. The stored node
        // instances are yielded, not copies, and a node the roles cannot access hides its whole
        // subtree.
        return this.FlattenNodes(userRoles).OfType<T>().Where(predicat);
    }

    /// <inheritdoc />
    public List<ClientFormHierarchyRules> ExportHierarchyRules()
    {
        return this.HierarchyMetadataList.ToClient(this.modelMetadata);
    }

    /// <inheritdoc />
    public HierarchyMetadataBuilder<T> HierarchyForType<T>() where T : class
    {
        // SingleOrDefault throws if the list ever holds two entries for T. Repeated calls return
        // builders over the same metadata, so their configuration accumulates.
        var metadata = this.HierarchyMetadataList.SingleOrDefault(i => i.Type.Equals(typeof(T)));

        if (metadata == null)
        {
            metadata = new HierarchyMetadata(typeof(T));
            this.HierarchyMetadataList.Add(metadata);
        }

        return new CustomHierarchyMetadataBuilder<T>(metadata);
    }

    /// <inheritdoc />
    public IReadOnlyCollection<Type> GetAllowedChildrenTypes(Type parentType)
    {
        // Only an exact type match counts here, unlike GetHierarchyMetadata, which also considers
        // base types. The listed item types are expanded through the model metadata with their
        // child types. A type with no metadata gets an empty array.
        var hierarchyMetadata = this.HierarchyMetadataList.FirstOrDefault(ml => ml.Type == parentType);
        if (hierarchyMetadata is not null)
        {
            return this.modelMetadata.GetTypesAndTheirChildren(hierarchyMetadata.Items.Select(it => it.Type)).ToArray();
        }
        else
        {
            return Array.Empty<Type>();
        }
    }

    /// <inheritdoc />
    public void RegisterIconCssClass(
        Type entityType,
        string cssClass)
    {
        // The three icon methods forward to the shared container, so registrations made here are
        // visible to anything else that uses that container.
        this.entitiesIconCssClassContainer.RegisterIconCssClass(entityType, cssClass);
    }

    /// <inheritdoc />
    public string? GetIconCssClass(Type entityType)
    {
        return this.entitiesIconCssClassContainer.GetIconCssClass(entityType);
    }

    /// <inheritdoc />
    public string? GetIconCssClass(IEntityBase entity)
    {
        return this.entitiesIconCssClassContainer.GetIconCssClass(entity);
    }

    [ExcludeFromCodeCoverage]
    internal static IConfigurationTreeService Factory(IServiceProvider services)
    {
        // GetRequiredService throws if any of the six dependencies is not registered.
        var instance = new ConfigurationTreeService(
            services.GetRequiredService<IModelMetadata>(),
            services.GetRequiredService<IEntityRepository>(),
            services.GetRequiredService<IEntityNodeConverter>(),
            services.GetRequiredService<IEntitiesIconCssClassContainer>(),
            services.GetRequiredService<IConfigurationVersionService>(),
            services.GetRequiredService<ITextGeometryServices>());

        // configure the service with the configurers
        var serviceBuilders = services.GetServices<IConfigurationTreeServiceBuilder>();
        // Builders run in the order the provider returns them, each receiving the fully
        // constructed instance. Tree and hierarchy setup happen here rather than in the
        // constructor.
        foreach (var builder in serviceBuilders)
        {
            builder.Configure(instance);
        }

        return instance;
    }

    #region helper methods

    /// <summary>
    /// Returns null when there is no metadata, which tells BuildTreeNodes to add no folders. Only
    /// items with a FolderDisplayName produce a folder. Each call builds new folder nodes, so
    /// children added to them do not persist between requests.
    /// </summary>
    private static List<(HierarchyMetadata.ChildTypeHierarchyMetadata ChildType, EntityContainerNode TreeNode)>? CreateVirtualFolders(
        HierarchyMetadata? hierarchyMetadata)
    {
        if (hierarchyMetadata == null)
        {
            return null;
        }

        return hierarchyMetadata.Items
            .Where(childType => childType.FolderDisplayName is not null)
            .Select(childType =>
            {
                // The folder's Name is the type's ToString() and its display text is the
                // configured folder name. Folders cannot be dragged or deleted, and their children
                // are supplied eagerly.
                var folderNode = new EntityContainerNodeBuilder()
                    .WithEntityType(childType.Type)
                    .WithName(childType.Type.ToString())
                    .WithDisplayName(childType.FolderDisplayName!)
                    .WithLoadOnDemandChildren(false)
                    .WithIsDraggable(false)
                    .WithCanBeDeleted(false)
                    .Build();
                return (childType, folderNode);
            })
            .ToList();
    }

    private IReadOnlyCollection<IEntityBase> GetAttachedEntities(Guid? entityId)
    {
        ArgumentValidation.IsNotNull(entityId, nameof(entityId));
        var criteria = new EntityCriteria();
        // This is a two-step lookup: first the AttachedEntityMapping records whose
        // OwnerEntityReference equals the id, then each attached entity by its own id.
        criteria.Properties.Add(new EntityPropertyCriteria("OwnerEntityReference", entityId));
        criteria.IncludeEntityReferencesInformation = false;
        criteria.Types.Add(typeof(AttachedEntityMapping));

        var attachedEntitiesMapping = this.entityRepository.GetEntitiesFromRepository(criteria)
            .OfType<AttachedEntityMapping>();
        var entities = new List<EntityBase>();
        var mappingsWithAttachedEntityId = attachedEntitiesMapping
            .Where(ae => ae.AttachedEntityId.HasValue);
        // Mappings without an AttachedEntityId are skipped. Every remaining mapping costs one
        // repository call.
        foreach (var mapping in mappingsWithAttachedEntityId)
        {
            var entityCriteria = new EntityCriteria();
            entityCriteria.EntityId = mapping.AttachedEntityId;
            entityCriteria.VersionId = criteria.VersionId;
            entityCriteria.IncludeEntityReferencesInformation = true;
            entityCriteria.Types.Add(typeof(EntityBase));
            entities.AddRange(this.entityRepository.GetEntitiesFromRepository(entityCriteria));
        }

        return entities;
    }

    private void EnrichWithEmbeddedEntities(EntityInfoSetContext context)
    {
        foreach (var embeddedReferencePropertyInfo in context.EmbeddedReferencesPropertyInfos)
        {
            // The property's LocalizableDisplayName becomes the entity's stored name. GetName
            // falls back to the entity's own Name when that name is null.
            context.EntityInfoSet.WithEmbeddedEntities(embeddedReferencePropertyInfo.EntityReferenceValue!.Instance!, embeddedReferencePropertyInfo.Name!);
        }
    }

    private void EnrichWithReferenceTimeSeries(EntityInfoSetContext context)
    {
        foreach (var referencePropertyInfo in context.NotEmbeddedReferencesPropertyInfos)
        {
            // Only references that carry an id and whose target type is TimeSeriesBase or derived
            // from it are considered.
            if (referencePropertyInfo.EntityReferenceValue!.Id.HasValue && typeof(TimeSeriesBase).IsAssignableFrom(referencePropertyInfo.EntityReferenceValue.Type))
            {
                // A reference with an OwnerId points inside another entity. The owner is loaded
                // first, and the target is then searched for among the owner's embedded
                // references.
                if (this.IsAnInnerReference(referencePropertyInfo.EntityReferenceValue))
                {
                    var ownerEntity = this.SearchEntityById(referencePropertyInfo.EntityReferenceValue.OwnerId!.Value);
                    var innerEntity = ownerEntity is null ? null : this.SearchInEntityReferences(ownerEntity, referencePropertyInfo.EntityReferenceValue.Id!.Value);
                    if (innerEntity is not null)
                    {
                        context.EntityInfoSet.WithReferenceEntities(innerEntity, referencePropertyInfo.Name!);
                    }
                }
                else
                {
                    // A reference whose target is no longer stored gives no node.
                    var referenceEntity = this.SearchEntityById(referencePropertyInfo.EntityReferenceValue.Id!.Value);
                    if (referenceEntity is not null)
                    {
                        context.EntityInfoSet.WithReferenceEntities(referenceEntity, referencePropertyInfo.Name!);
                    }
                }
            }
        }
    }

    private bool IsAnInnerReference(IEntityReference entityReference)
    {
        return entityReference.OwnerId.HasValue;
    }

    private EntityBase? SearchEntityById(Guid id)
    {
        var criteria = new EntityCriteria { EntityId = id };

        // SingleOrDefault throws if the criteria match more than one entity.
        var referenceEntity = this.entityRepository.GetEntitiesFromRepository(criteria).SingleOrDefault();

        // The recursion stops once Parent is already set, or at an id that is not stored. Otherwise
        // the ParentReference chain is followed up to an entity with no parent id, loading each
        // ancestor in turn.
        if (referenceEntity is null || referenceEntity.Parent is not null)
        {
            return referenceEntity;
        }

        // The parent is found by reflection, through a data-member property literally named
        // "ParentReference", so that entity types without such a property simply yield no parent.
        var parentReferences = ReflectionHelper.GetProperties(referenceEntity.GetType())
                                                          .Where(p => p.IsDataMember())
                                                          .Where(property => property.Name == "ParentReference")
                                                          .Select(property => (IEntityReference)property.GetValue(referenceEntity));

        // For example, if C references B and B references A, which has no parent id, loading C
        // also sets C.Parent to B and B.Parent to A.
        var entityReference = parentReferences.SingleOrDefault();

        if (entityReference is not null)
        {
            // A ParentReference without an id leaves Parent null, and the chain stops there.
            if (entityReference.Id.HasValue)
            {
                referenceEntity.Parent = this.SearchEntityById(entityReference.Id.Value);
            }
        }

        return referenceEntity;
    }

    private IEntityBase? SearchInEntityReferences(
        IEntityBase ownerEntity,
        Guid innerEntityId)
    {
        // Every property of type IEntityReference is read, including null values, which the
        // predicate below skips.
        var entityReferences = ReflectionHelper.GetProperties(ownerEntity.GetType())
            .Where(property => typeof(IEntityReference).IsAssignableFrom(property.PropertyType))
            .Select(property => property.GetValue(ownerEntity))
            .Cast<IEntityReference>()
            .ToArray();

        // Returns the instance of the first embedded reference whose id equals innerEntityId, or
        // null when there is none.
        return Array.Find(
            entityReferences,
            per => per is not null && per.IsEmbedded && per.Instance is not null && per.Id.Equals(innerEntityId))?.Instance;
    }

    private void EnrichWithAttachedEntities(EntityInfoSetContext context)
    {
        foreach (var attachedEntity in this.GetAttachedEntities(context.Entity.Id))
        {
            context.EntityInfoSet.WithAttachedEntities(attachedEntity);
        }
    }

    private void EnrichWithChildEntities(EntityInfoSetContext context, IEnumerable<IEntityBase> childEntities)
    {
        foreach (var childEntity in childEntities)
        {
            context.EntityInfoSet.WithChildEntities(childEntity);
        }
    }

    private IEnumerable<IEntityBase> GetEmbeddedEntities(IEntityBase entity)
    {
        entity.IsNotNull(nameof(entity));

        // Lazy: reflection and property reads happen only when the result is enumerated. Null
        // references and non-embedded references are dropped.
        return ReflectionHelper.GetProperties(entity.GetType())
            .Where(property => typeof(IEntityReference).IsAssignableFrom(property.PropertyType))
            .Select(property => property.GetValue(entity))
            .Cast<IEntityReference>()
            .Where(reference => reference?.Instance is not null && reference.IsEmbedded)
            .Select(reference => reference.Instance!);
    }

    private List<TreeNode> BuildTreeNodes(
        EntityInfoSet entityInfoSet,
        int? versionId,
        HierarchyMetadata? hierarchyMetadata = null)
    {
        var result = new List<TreeNode>();

        // Computed once for the whole batch, so every node in one call shares the same read-only
        // state.
        var isReadonly = this.IsReadonlyTreeNodes(versionId);

        var virtualFolders = CreateVirtualFolders(hierarchyMetadata);
        if (virtualFolders is not null)
        {
            // Folders are added before any entity node, sorted by display text, and appear even if
            // no entity lands in them.
            result.AddRange(
                virtualFolders
                    .Select(folder => folder.TreeNode)
                    .OrderBy(folderNode => folderNode.DisplayName.Value)!);
        }

        // Entities marked with TechnicalEntityAttribute, including inherited marks, are left out.
        // Time series come first, then names ascend. For example, Pump, Flow (a time series) and
        // Alpha come out as Flow, Alpha, Pump.
        foreach (var entity in entityInfoSet.AllEntities
            .Where(e => !e.HasAttribute<TechnicalEntityAttribute>(true))
            .OrderBy(e => e is TimeSeriesBase ? 0 : 1)
            .ThenBy(entityInfoSet.GetName))
        {
            var node = this.entityNodeConverter.ToEntityNode(entity, isReadonly);
            var name = entityInfoSet.GetName(entity);
            _ = node.WithName(name);
            _ = node.WithMnemonic(entity.Mnemonic);
            _ = node.WithDisplayName(LocalizableString.FromString(name));

            // True only for embedded or reference entities whose root is a different entity. The
            // node is then tied to that root, shows no lazy children and cannot be deleted.
            if (entityInfoSet.IsEmbedded(entity, out var rootId))
            {
                _ = node.WithOwnerId(rootId);
                _ = node.WithLoadOnDemandChildren(false);
                _ = node.WithCanBeDeleted(false);
            }

            if (entityInfoSet.IsAttached(entity))
            {
                _ = node.WithCanBeDeleted(false);
            }

            // An entity present only as a reference is shown as an external link. It gets the
            // entity's full name when it is an EntityBase, and its resolved name otherwise.
            if (entityInfoSet.IsReference(entity) && !entityInfoSet.IsChild(entity) && !entityInfoSet.IsAttached(entity))
            {
                _ = node.WithIconCssClass(TimeSeriesExternalLinkIcon);
                _ = node.WithLoadOnDemandChildren(false);
                _ = node.WithCanBeDeleted(false);
                _ = node.WithFullName((entity as EntityBase)?.GetFullName() ?? entityInfoSet.GetName(entity));
            }

            var entityNode = node.Build();
            // The first folder whose type the entity is an instance of wins, derived types
            // included. Folders are searched in metadata item order, not in display order.
            var hierarchyFolder = virtualFolders?
                .FirstOrDefault(folder => folder.ChildType.Type.IsInstanceOfType(entity));
            if (hierarchyFolder?.TreeNode is not null)
            {
                _ = hierarchyFolder
                    .Value
                    .TreeNode
                    .AddChild(entityNode);
            }
            else
            {
                result.Add(entityNode);
            }
        }

        return result;
    }

    private bool IsReadonlyTreeNodes(int? versionId)
    {
        // With a version id, the version with that id is matched. Without one, the open version
        // (no EndDate) is matched, so the result without an id is always false. An unknown version
        // also gives false.
        var configurationVersion = Array.Find(
            this.configurationVersionService.GetVersions(),
            v => (versionId.HasValue && v.Id == versionId) || (!versionId.HasValue && v.EndDate is null));

        if (configurationVersion is null)
        {
            return false;
        }
        return configurationVersion.EndDate.HasValue;
    }

    private IEnumerable<ITreeNode> FlattenNodes(params string[] userRoles)
    {
        // Because this is an iterator method, the argument check runs only when enumeration
        // starts, not at the call.
        userRoles.IsNotNull(nameof(userRoles));

        // A depth-first pre-order walk. The Stack constructor pushes the roots in order, so the
        // last root is visited first, and children are likewise visited in reverse order.
        var stack = new Stack<ITreeNode>(this.RootNodes);

        while (stack.Count > 0)
        {
            var currentNode = stack.Pop();

            // Only push if authorized to push
            if (currentNode.CanAccess(userRoles))
            {
                yield return currentNode;

                if (currentNode is NodeContainerNode container)
                {
                    foreach (var child in container.Children)
                    {
                        stack.Push(child);
                    }
                }
            }
        }
    }

    private IEnumerable<Type> GetAllDerivedTypes(string dataContractTypeName)
    {
        // Yields the type registered under the data contract name first, then every type the
        // metadata lists as derived from it.
        var metadata = this.modelMetadata.GetTypeMetadata(dataContractTypeName);

        yield return metadata.ClrType;

        foreach (var item in metadata.GetAllDerivedTypes())
        {
            yield return item.ClrType;
        }
    }

    /// <summary>
    /// An iterator, so the checks and the cloning run only during enumeration. It recurses by
    /// passing each cloned container as the parent for its own children.
    /// </summary>
    private IEnumerable<TreeNode> GetFilteredNodes(NodeContainerNode? parentNode, IEnumerable<ITreeNode> nodes, string[] userRoles)
    {
        nodes.IsNotNull(nameof(nodes));
        userRoles.IsNotNull(nameof(userRoles));

        // A node the roles cannot access is dropped together with its subtree. A node that is
        // neither a NodeContainerNode nor an EntityContainerNode is dropped as well.
        foreach (var node in nodes.Where(no => no.CanAccess(userRoles)))
        {
            if (node is NodeContainerNode container)
            {
                container = container.Clone().Build();
                // ToArray reads the clone's children before SetChildren replaces them with the
                // filtered copies.
                container.SetChildren(this.GetFilteredNodes(container, container.Children.ToArray(), userRoles));
                if (parentNode is not null)
                {
                    // A child inherits its parent's ChildrenCommandIdentifiers on top of its own.
                    container.AddCommandIdentifiers(parentNode.ChildrenCommandIdentifiers);
                }

                yield return container;
            }
            else if (node is EntityContainerNode entityContainer)
            {
                // Entity container clones keep their children as they are. Only their command
                // identifiers are extended.
                entityContainer = entityContainer.Clone().Build();
                if (parentNode is not null)
                {
                    entityContainer.AddCommandIdentifiers(parentNode.ChildrenCommandIdentifiers!);
                }

                yield return entityContainer;
            }
        }
    }

    private void ReBuildNodesCache()
    {
        // rebuild the entities cache
        this.NodesCache.Clear();

        // Refilled from FlattenNodes with no roles, so the cache holds exactly the containers that
        // walk reaches.
        foreach (var instance in FlattenNodes().OfType<NodeContainerNode>())
        {
            this.NodesCache[instance.Id] = instance;
        }
    }

    private HierarchyMetadata? GetHierarchyMetadata(Type type)
    {
        // Candidates are the entries whose type the given type is assignable to. A single
        // candidate is returned directly.
        var metadatas = HierarchyMetadataList.Where(m => m.Type.IsAssignableFrom(type)).ToList();
        if (metadatas.Count == 1)
        {
            return metadatas[0];
        }

        // With several candidates, or none, the class chain is walked upward for an exact match.
        // For example, with entries for Equipment and Pump, a Pump type matches Pump first.
        // Candidates registered only as interfaces never match here, so the result is null.
        var lookupType = type;
        do
        {
            var result = metadatas.FirstOrDefault(m => m.Type == lookupType);
            if (result is not null)
            {
                return result;
            }

            lookupType = lookupType.BaseType!;
        } while (lookupType is not null);

        return null;
    }

    #endregion

    #region nested types

    /// <summary>
    /// Records, per entity id, which roles an entity plays in one request. An id can be in several
    /// sets at once. Only the first instance and the first name stored for an id are kept.
    /// </summary>
    private class EntityInfoSet
    {
        private readonly HashSet<Guid> allEntitiesIds = [];
        private readonly HashSet<Guid> embeddedEntitiesIds = [];
        private readonly HashSet<Guid> referenceEntitiesIds = [];
        private readonly HashSet<Guid> attachedEntitiesIds = [];
        private readonly HashSet<Guid> childEntitiesIds = [];

        private readonly Dictionary<Guid, IEntityBase> entitiesByKey
            = [];

        private readonly Dictionary<Guid, LocalizableString> innerEntitiesLocalizableStrings
            = [];

        /// <summary>
        /// Dictionary enumeration order is not a sort order, which is why BuildTreeNodes applies
        /// its own ordering.
        /// </summary>
        internal IEnumerable<IEntityBase> AllEntities => this.entitiesByKey.Values;

        internal static EntityInfoSet CreateFromChildEntities(IEnumerable<IEntityBase> entities)
        {
            var instance = new EntityInfoSet();

            foreach (var entity in entities)
            {
                instance.WithChildEntities(entity);
            }

            return instance;
        }

        internal void WithEmbeddedEntities(IEntityBase embeddedEntity, LocalizableString name)
        {
            this.allEntitiesIds.Add(embeddedEntity.Id);
            this.embeddedEntitiesIds.Add(embeddedEntity.Id);
            _ = this.entitiesByKey.TryAdd(embeddedEntity.Id, embeddedEntity);
            _ = this.innerEntitiesLocalizableStrings.TryAdd(embeddedEntity.Id, name);
        }

        internal void WithReferenceEntities(IEntityBase referenceEntity, LocalizableString name)
        {
            this.allEntitiesIds.Add(referenceEntity.Id);
            this.referenceEntitiesIds.Add(referenceEntity.Id);
            _ = this.entitiesByKey.TryAdd(referenceEntity.Id, referenceEntity);
            _ = this.innerEntitiesLocalizableStrings.TryAdd(referenceEntity.Id, name);
        }

        internal void WithAttachedEntities(IEntityBase attachedEntity)
        {
            this.attachedEntitiesIds.Add(attachedEntity.Id);
            this.allEntitiesIds.Add(attachedEntity.Id);
            _ = this.entitiesByKey.TryAdd(attachedEntity.Id, attachedEntity);
        }

        internal void WithChildEntities(IEntityBase childEntity)
        {
            this.allEntitiesIds.Add(childEntity.Id);
            this.childEntitiesIds.Add(childEntity.Id);
            _ = this.entitiesByKey.TryAdd(childEntity.Id, childEntity);
        }

        internal bool IsEmbedded(IObjectBase entityBase, out Guid rootId)
        {
            // rootId defaults to the entity's own id and changes only when a different root is
            // found.
            rootId = entityBase.Id;
            // Entities recorded only as children or as attached are never treated as embedded.
            if (!this.embeddedEntitiesIds.Contains(entityBase.Id) && !this.referenceEntitiesIds.Contains(entityBase.Id))
            {
                return false;
            }

            if (entityBase is EntityBase entityBaseInstance)
            {
                // check if the found root is different: the entity being embedded while providing an actual result
                if (entityBaseInstance.GetRoot() is IEntityBase root && root != entityBaseInstance)
                {
                    rootId = root.Id;
                    return true;
                }
            }

            return false;
        }

        internal bool IsAttached(IObjectBase entityBase)
        {
            return this.attachedEntitiesIds.Contains(entityBase.Id);
        }

        internal bool IsReference(IObjectBase entityBase)
        {
            return this.referenceEntitiesIds.Contains(entityBase.Id);
        }

        internal bool IsChild(IObjectBase entityBase)
        {
            return this.childEntitiesIds.Contains(entityBase.Id);
        }

        /// <summary>
        /// A child always shows its own Name. Other entities show the property display name stored
        /// for them, or their own Name when none was stored or it is null. For example, an embedded
        /// entity under a property named "Inlet" shows as Inlet.
        /// </summary>
        internal string GetName(IEntityBase entityBase)
        {
            if (this.IsChild(entityBase))
            {
                return entityBase.Name;
            }

            if (this.innerEntitiesLocalizableStrings.TryGetValue(entityBase.Id, out var name))
            {
                return name is null ? entityBase.Name : (string)name;
            }

            return entityBase.Name;
        }
    }

    /// <summary>
    /// Built once per parent entity: reflects over the parent's IEntityReference properties and
    /// splits them into embedded references with an instance and non-embedded references with an
    /// id.
    /// </summary>
    private class EntityInfoSetContext
    {
        internal EntityInfoSetContext(IEntityBase entity)
        {
            this.Entity = entity;
            this.EntityInfoSet = new EntityInfoSet();
            // Each reference value is read when the array is built, so the filtered sequences
            // below reflect the entity as it was at construction.
            var referencesPropertiesInfo = ReflectionHelper.GetProperties(entity.GetType())
                                                          .Where(p => typeof(IEntityReference).IsAssignableFrom(p.PropertyType))
                                                          .Select(propertyInfo => new EntityReferencePropertyInfo(propertyInfo, entity))
                                                          .ToArray();

            this.EmbeddedReferencesPropertyInfos = referencesPropertiesInfo.Where(p =>
            {
                var r = p.EntityReferenceValue;
                return r is not null && r.IsEmbedded && r.Instance is not null;
            });

            this.NotEmbeddedReferencesPropertyInfos = referencesPropertiesInfo.Where(p =>
            {
                var r = p.EntityReferenceValue;
                // Every non-embedded reference with an id is included here. The time-series filter
                // is applied later, in EnrichWithReferenceTimeSeries.
                return r is not null && r.Id.HasValue && !r.IsEmbedded;
            });
        }

        internal IEntityBase Entity { get; }

        internal IEnumerable<EntityReferencePropertyInfo> EmbeddedReferencesPropertyInfos { get; }

        internal IEnumerable<EntityReferencePropertyInfo> NotEmbeddedReferencesPropertyInfos { get; }

        internal EntityInfoSet EntityInfoSet { get; }
    }

    private class EntityReferencePropertyInfo
    {
        internal EntityReferencePropertyInfo(
            PropertyInfo propertyInfo,
            IEntityBase entityBase)
        {
            // The cast gives null for a property holding no reference, and the filters above then
            // skip it.
            this.EntityReferenceValue = propertyInfo.GetValue(entityBase) as IEntityReference;
            // Null when the property has no LocalizableDisplayNameAttribute, in which case GetName
            // falls back to the entity's Name.
            this.Name = propertyInfo.GetCustomAttribute<LocalizableDisplayNameAttribute>()?.LocalizableDisplayName;
        }

        internal IEntityReference? EntityReferenceValue { get; }

        internal LocalizableString? Name { get; }
    }

    #endregion
}
