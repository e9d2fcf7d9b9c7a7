/*
 * Turns a tree node query into entity search criteria by copying the version and parent ids and
 * resolving each requested type name to a CLR type through the model metadata. With no type names,
 * the criteria fall back to EntityBase.
 */
namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree
{
    using FendaVia.Em2s;
    using FendaVia.Em2s.Metadata;
    using System;
    using System.Linq;

    /// <summary>
    /// Méthodes d'extensions pour le noeud de type <see cref="EntityNodeQuery"/>
    /// </summary>
    internal static class EntityNodeQueryExtensions
    {
        /// <summary>
        /// Convertit une requête en critères d'entités
        /// </summary>
        /// <param name="nodeQuery">requête de noeud</param>
        /// <param name="modelMetadata">métadonnées des modèles</param>
        /// <returns>critères d'entités</returns>
        public static EntityCriteria ToEntityCriteria(this EntityNodeQuery nodeQuery, IModelMetadata modelMetadata)
        {
            EntityCriteria entityCriteria = new EntityCriteria
            {
                VersionId = nodeQuery.VersionId,
            };

            entityCriteria.ParentCriteria = new EntityParentCriteria
            {
                ParentId = nodeQuery.ParentId,
            };

            // The null-conditional comparison is false for both a null and an empty array, so both
            // cases take the fallback branch.
            if (nodeQuery.EntityTypes?.Length > 0)
            {
                foreach (var typeName in nodeQuery.EntityTypes)
                {
                    // The names must match exactly, and SingleOrDefault throws if two metadata
                    // types share a contract name.
                    TypeMetadataBase metadataType =
                        modelMetadata.Types.SingleOrDefault(t => t.DataContractFullName == typeName);
                    if (metadataType == null)
                    {
                        // One unknown type name aborts the whole conversion instead of being
                        // skipped.
                        throw new ArgumentException(
                            StringHelper.FormatCurrentCulture(
                                ConfigurationResourcesUI.EntityTypeNameNotFound0, typeName), "nodeQuery");
                    }

                    entityCriteria.Types.Add(metadataType.ClrType);
                }
            }
            else
            {
                entityCriteria.Types.Add(typeof(EntityBase));
            }
            return entityCriteria;
        }
    }
}
