namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree;

#region Using Directives

using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;
using System.Collections.Generic;
using Lordetro.Em2s.Application.Configurator;

#endregion

/// <summary>
/// Implèmentation de <see cref="IEntityNodeConverter"/>
/// </summary>
public class EntityNodeConverter : IEntityNodeConverter
{
    private readonly IModelMetadata modelMetaData;
    private readonly IEntitiesIconCssClassContainer entitiesIconCssClassContainer;
    private readonly IEnumerable<IEntityNodeConverterBehavior> entityNodeConverterBehaviors;

    /// <summary>
    /// Initializes a new instance of the <see cref="EntityNodeConverter" /> class.
    /// </summary>
    /// <param name="modelMetadata">métadonées du modèle</param>
    /// <param name="entitiesIconCssClassContainer">Registre des classes CSS des icônes</param>
    /// <param name="entityNodeConverterBehaviors">liste de behaviors du module</param>
    public EntityNodeConverter(IModelMetadata modelMetadata, IEntitiesIconCssClassContainer entitiesIconCssClassContainer,
        IEnumerable<IEntityNodeConverterBehavior> entityNodeConverterBehaviors)
    {
        this.modelMetaData = modelMetadata;
        this.entitiesIconCssClassContainer = entitiesIconCssClassContainer;
        this.entityNodeConverterBehaviors = entityNodeConverterBehaviors;
    }

    /// <summary>
    /// Convertit une entitée d'un VersionSystem version StAssetVersion en TreeNode avec l'ensemble des informations de l'entité.
    /// </summary>
    /// <param name="entity">L'entité à convertir</param>
    /// <param name="isReadOnly">La version est en readOnly</param>
    /// <returns>
    /// Le tree node correspondant à l'entité convertie
    /// </returns>
    public EntityNodeBuilder ToEntityNode(IEntityBase entity, bool isReadOnly)
    {
        // Null is rejected before the metadata lookup below, which reads the entity's runtime
        // type.
        ValidationHelper.IsNotNull(entity, "entity");
        // The read-only flag turns off deletion, dragging, creating and deleting entities
        // together, so a read-only version gets a node that cannot be changed. Children are always
        // loaded on demand.
        EntityNodeBuilder entityNodeBuilder = EntityNode.Create()
            .WithTypeName(modelMetaData.GetTypeMetadata(entity.GetType()).DataContractFullName)
            .WithId(entity.Id)
            .WithName(entity.Name)
            .WithFullName(entity.ToString())
            .WithDisplayName(LocalizableString.FromString(entity.Name))
            .WithDescription(entity.Description)
            .WithLoadOnDemandChildren(true)            
            .WithCanBeDeleted(!isReadOnly)
            .WithIsDraggable(!isReadOnly)
            .AllowEntityCreation(!isReadOnly)
            .AllowEntityDeletion(!isReadOnly);
        // Only entities implementing the synchronization interface get a command. Those needing
        // input get the "-with-input" variant and the others get the plain one.
        if (entity is Services.IAssetSynchronizationEntity synchronizationEntity)
        {
            if (synchronizationEntity.RequiresInput)
            {
                entityNodeBuilder
                    .WithCommandIdentifier("em2s.synchronize-entity-with-input");
            }
            else
            {
                entityNodeBuilder
                    .WithCommandIdentifier("em2s.synchronize-entity");
            }
        }   
        
        string iconCss = entitiesIconCssClassContainer.GetIconCssClass(entity);
        // An empty or null class from the registry leaves the node's icon as the builder set it.
        if (string.IsNullOrEmpty(iconCss) == false)
        {
            entityNodeBuilder.WithIconCssClass(iconCss);
        }
        // Behaviours run last, after the defaults, so they can override type, flags, command or
        // icon. They run in the order the sequence yields them.
        foreach (var entityNodeConverterBehavior in entityNodeConverterBehaviors)
        {
            entityNodeConverterBehavior.OnConvertToEntityNode(entity, entityNodeBuilder);
        }
        // The same builder the behaviours changed is returned. The caller builds the node from it.
        return entityNodeBuilder;
    }
}
