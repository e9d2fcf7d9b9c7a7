/*
 * Query helpers shared by the map layer providers: select concrete type metadata for an entity
 * interface, narrow it to the layer ids in a query, and load matching entities from the repository
 * typed to that interface.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using Lordetro.Em2s.Configuration.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordetro.Em2s.Configuration.Services
{
    internal static class MapViewConfigurationContentProviderExtensions
    {
        /// <summary>
        /// Keeps types whose CLR type implements or derives from baseType and is neither abstract
        /// nor an interface; OfType drops entries that are not TypeMetadata.
        /// </summary>
        internal static IEnumerable<TypeMetadata> GetConcreteTypeMetadataByType(this IModelMetadata modelMetadata, Type baseType) =>
            modelMetadata.Types.Where(
                t =>
                    baseType.IsAssignableFrom(t.ClrType)
                    && !t.ClrType.IsAbstract
                    && !t.ClrType.IsInterface)
            .OfType<TypeMetadata>();

        internal static IEnumerable<TypeMetadata> FilterTypeMetadataByMapContentQuery(this IEnumerable<TypeMetadata> typeMetadata, MapContentQuery query)
        {
            // With no filter or an empty layer id list the input passes through unchanged;
            // otherwise an inner join on the CLR type's short Name keeps only types named in the
            // list.
            if (query.Filter?.LayerIds?.Any() == true)
            {
                typeMetadata = typeMetadata
                    .Join(
                        query.Filter.LayerIds,
                        typeMeta => typeMeta.ClrType.Name,
                        layerId => layerId,
                        (typeMeta, _) => typeMeta)
                    .ToList();
            }

            return typeMetadata;
        }

        internal static IEnumerable<TEntity?> GetTypedEntities<TEntity>(this IEntityRepository entityRepository, IEnumerable<TypeMetadataBase> typeMetadata)
        {
            // Entities are requested by data contract full name; OfType then drops any entity that
            // is not a TEntity.
            var query = new EntityQuery
            {
                DataContractFullNames = typeMetadata.Select(f => f.DataContractFullName).ToArray(),
                IncludeEntityReferencesInformation = true,
            };

            var entities = entityRepository.GetEntities(query)
                .Select(static e => e.Entity);

            return entities.OfType<TEntity>();
        }
    }
}
