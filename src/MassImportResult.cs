/*
 * Result of one import: the entities built from the rows, a client-facing entry per entity, and
 * the collected validation messages.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using FendaVia.Em2s;
    using FendaVia.Em2s.Metadata;

    [DataContract(Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    public class MassImportResult
    {
        public MassImportResult(IModelMetadata modelMetadata, IEnumerable<IEntityBase> addedEntities, IEnumerable<string> errors)
        {
            // Materialized once, so Entities and AddedEntities refer to the same objects in the
            // same order.
            AddedEntities = addedEntities.ToArray();

            Entities = AddedEntities.Select(e =>
            {
                // The type's metadata supplies the data contract name sent along with each entity.
                TypeMetadataBase typeMetadata = modelMetadata.GetTypeMetadata(e.GetType());

                return new ClientEntityInfo(e, typeMetadata.DataContractFullName);
            }).ToArray();

            // Errors form one flat list with no link back to the entity or row that produced them.
            Errors = errors.ToArray();
        }

        [DataMember]
        public IEntityBase[] AddedEntities { get; private set; }

        [DataMember]
        public ClientEntityInfo[] Entities { get; private set; }

        [DataMember]
        public string[] Errors { get; private set; }
    }
}
