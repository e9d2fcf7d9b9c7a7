/*
 * Finds the entities below a hierarchy node for bulk editing. The data-contract name is turned,
 * through model metadata, into a list of CLR types made of the type and its derived types. The
 * bulk-edition repository returns the matching descendant ids, and those entities are then loaded
 * from a configuration repository with reference display details and returned sorted by name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Lordetro.Em2s.Configuration.Services;

namespace FendaVia.Em2s.Configuration
{
    public class BulkEditionHierarchyEntityProvider
    {
        private readonly FendaVia.Em2s.Metadata.IModelMetadata modelMetadata;
        private readonly Lordetro.Em2s.Configuration.Services.IEntityRepository entityRepository;
        private readonly Data.IBulkEditionHierarchyEntityProviderRepository bulkEditionHierarchyEntityProviderRepository;

        public BulkEditionHierarchyEntityProvider(
            FendaVia.Em2s.Metadata.IModelMetadata modelMetadata,
            Lordetro.Em2s.Configuration.Services.IEntityRepository entityRepository,
            Data.IBulkEditionHierarchyEntityProviderRepository bulkEditionHierarchyEntityProviderRepository)
        {
            this.modelMetadata = modelMetadata;
            this.entityRepository = entityRepository;
            this.bulkEditionHierarchyEntityProviderRepository = bulkEditionHierarchyEntityProviderRepository;
        }

        public async Task<EntityBase[]> GetAllDescendentEntitiesAsync(
            string dataContractFullName, Guid? hierarchyEntityId, CancellationToken cancellationToken)
        {
            // The type list is built before the query runs, so an unknown contract name throws
            // ArgumentException and no repository call is made.
            var descendentEntitiesIds = await bulkEditionHierarchyEntityProviderRepository.GetAllDescendentEntitiesIdsAsync(
                GetEntityListOfTypes(dataContractFullName), hierarchyEntityId, cancellationToken);

            // When no ids come back, a shared empty array is returned and no configuration
            // repository is opened.
            if (descendentEntitiesIds.IsEmpty)
            {
                return System.Array.Empty<EntityBase>();
            }

            cancellationToken.ThrowIfCancellationRequested();

            // The repository is disposed when the method returns, so ToArray must materialize the
            // results while it is still open.
            using var repository = this.entityRepository.CreateConfigurationRepository();

            var objectCriteria = new ObjectCriteria
            {
                IgnoreMappingEntities = true,
                IncludeEntityReferencesDescription = true, 
                IncludeEntityReferencesMnemonic = true, 
                IncludeEntityReferencesName = true,
                IncludeEntityReferencesOwnerPath = true, 
                IncludeEntityReferencesParentName = true,
            };

            objectCriteria.ObjectIds.AddRange(descendentEntitiesIds.DescendentEntitiesIds);

            // Cast throws if any loaded object is not an EntityBase, and the results are sorted by
            // Name.
            return repository.Get(objectCriteria).Cast<EntityBase>().OrderBy(p => p.Name).ToArray();
        }

        private IEnumerable<Type> GetEntityListOfTypes(string dataContractFullName)
        {
            var typeMetadata = this.modelMetadata.GetTypeMetadata(dataContractFullName);

            var types = new List<Type>();

            // An unknown type name fails here rather than querying with an empty type types.
            if (typeMetadata == null)
            {
                throw new ArgumentException(dataContractFullName + " type metadata not found.");
            }

            // The root type is added only when its own metadata is a TypeMetadata. For any other
            // metadata kind, only the derived TypeMetadata entries are queried.
            if (typeMetadata is Metadata.TypeMetadata)
            {
                types.Add(typeMetadata.ClrType); // root node
            }

            types.AddRange(typeMetadata.GetAllDerivedTypes().OfType<Metadata.TypeMetadata>().Select(t => t.ClrType));

            return types;
        }
    }
}
