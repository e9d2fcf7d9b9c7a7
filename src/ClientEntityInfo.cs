/*
 * Holds a client-facing copy of an entity. Both constructors copy the id, name and description
 * from the entity, and the second one then adds an owner id. TypeName is set only from a data
 * contract name that is not blank.
 */
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services
{
    using System;

    public class ClientEntityInfo
    {
        public ClientEntityInfo(IEntityBase entity, string dataContractFullName)
        {
            ArgumentValidation.IsNotNull(entity, nameof(entity));

            this.Id = entity.Id;
            this.Name = entity.Name;
            // LongName is filled from Name too, so the two start out equal.
            this.LongName = entity.Name;
            this.Description = entity.Description;

            if (!string.IsNullOrWhiteSpace(dataContractFullName))
            {
                this.TypeName = dataContractFullName;
            }
        }

        public ClientEntityInfo(IEntityBase entity, string dataContractFullName, Guid? ownerId) : this(entity, dataContractFullName)
        {
            this.OwnerId = ownerId;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string LongName { get; set; }

        public string Description { get; set; }

        public Guid? OwnerId { get; set; }

        public string TypeName { get; set; }
    }
}
