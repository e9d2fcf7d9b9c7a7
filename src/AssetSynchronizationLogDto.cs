/*
 * Holds one synchronization log entry: a severity, a message, an optional entity id and name, and
 * extra field values. Every constructor normalises a null additional-value collection to an empty
 * array. As a result, AdditionalFieldValues is never null. The JSON constructor is the one the
 * serializer uses.
 */
using System.Text.Json.Serialization;
using FendaVia.Em2s.Configuration.Services.AssetProvider;

namespace Lordetro.Em2s.Configuration.Services
{
    public class AssetSynchronizationLogDto
    {
        /// <summary>
        /// Deserialization goes through this constructor, so a missing additionalFieldValues
        /// property in the payload becomes an empty collection.
        /// </summary>
        [JsonConstructor]
        public AssetSynchronizationLogDto(Severity severity, string message, Guid? entityId, string entityName, IReadOnlyCollection<AssetAdditionalFieldValueDto>? additionalFieldValues = default)
        {
            this.Severity = severity;
            this.EntityName = entityName;
            this.EntityId = entityId;
            this.Message = message;
            this.AdditionalFieldValues = additionalFieldValues ?? [];
        }
        
        /// <summary>
        /// Turns the sequence into an array once and forwards to the JSON constructor.
        /// </summary>
        public AssetSynchronizationLogDto(Severity severity, string message, Guid? entityId, string entityName, IEnumerable<AssetAdditionalFieldValueDto>? additionalFieldValues = default)
            : this(severity, message, entityId, entityName, additionalFieldValues?.ToArray())
        {
        }
        
        /// <summary>
        /// EntityId and EntityName are left null, for messages not tied to an entity.
        /// </summary>
        public AssetSynchronizationLogDto(Severity severity, string message, IEnumerable<AssetAdditionalFieldValueDto>? additionalValues = default)
        {
            this.Severity = severity;
           
            this.Message = message;
            this.AdditionalFieldValues = additionalValues?.ToArray() ?? [];
        }

        public Severity Severity { get; }
        
        public string? EntityName { get; }
        
        public Guid? EntityId { get; }
        
        public string Message { get; }
        
        public IReadOnlyCollection<AssetAdditionalFieldValueDto> AdditionalFieldValues { get; }
    }
}
