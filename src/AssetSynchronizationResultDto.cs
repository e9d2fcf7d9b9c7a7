/*
 * Carries a synchronization result to clients: logs, added, deleted and updated entities, a
 * transaction id, whether synchronization may proceed, and descriptors of extra entity and log
 * fields. One constructor maps a domain AssetSynchronizationResult. Another rebuilds the DTO from
 * JSON. The logs-only constructor produces a result that cannot be synchronized.
 */
using System.Text.Json.Serialization;
using FendaVia.Em2s.Configuration.Services.AssetProvider;

namespace Lordetro.Em2s.Configuration.Services
{
    public class AssetSynchronizationResultDto
    {
        /// <summary>
        /// Null collections become empty. The two field-descriptor lists are always empty here,
        /// since the JSON payload does not feed them.
        /// </summary>
        [JsonConstructor]
        public AssetSynchronizationResultDto(IReadOnlyCollection<AssetSynchronizationLogDto> logs, IReadOnlyCollection<AssetSynchronizedEntity> addedEntities, IReadOnlyCollection<AssetSynchronizedEntity> deletedEntities, IReadOnlyCollection<AssetSynchronizedEntityWithUpdatedProperties> updatedEntities, bool canSynchronize)
        {
            Logs = logs ?? [];
            CanSynchronize = canSynchronize;
            AdditionalEntityFields = [];
            AdditionalLogFields = [];
            AddedEntities = addedEntities ?? [];
            DeletedEntities = deletedEntities ?? [];
            UpdatedEntities = updatedEntities ?? [];
        }
        
        /// <summary>
        /// Logs and descriptors are copied into DTO objects. The three entity collections are
        /// assigned from the result without conversion.
        /// </summary>
        public AssetSynchronizationResultDto(AssetSynchronizationResult result, bool canSynchronize = true)
        {
            Logs = result.Logs.Select(s => new AssetSynchronizationLogDto(s.Severity, s.Message, s.EntityId, s.EntityName,
                s.AdditionalFieldValues.Select(v => new AssetAdditionalFieldValueDto
                {
                    FieldId = v.FieldId,
                    Value = v.Value
                }))).ToList();
            
            // The constructor lacks SetsRequiredMembers, so callers must still set the required
            // TransactionId in an object initializer.
            TransactionId = result.TransactionId;
            CanSynchronize = canSynchronize;
            AddedEntities = result.AddedAssetSynchronizedEntities;
            DeletedEntities = result.DeletedAssetSynchronizedEntities;
            UpdatedEntities = result.UpdatedAssetSynchronizedEntities;
            
            // Only FieldId and DisplayName are copied; each list is materialised with ToArray.
            AdditionalEntityFields = result.AdditionalEntityFields.Select(f => new AssetAdditionalFieldDescriptorDto
            {
                FieldId = f.FieldId,
                DisplayName = f.DisplayName
            }).ToArray();
            AdditionalLogFields = result.AdditionalLogFields.Select(f => new AssetAdditionalFieldDescriptorDto
            {
                FieldId = f.FieldId,
                DisplayName = f.DisplayName
            }).ToArray();
        }
        
        /// <summary>
        /// Passing nulls and false yields empty entity collections and CanSynchronize false.
        /// </summary>
        public AssetSynchronizationResultDto(IReadOnlyCollection<AssetSynchronizationLogDto> logs)
            : this(logs, null, null, null, false)
        {
            // This constructor is used to return "basic" result with only logs as field
        }

        public IReadOnlyCollection<AssetSynchronizedEntity> AddedEntities { get; }
        
        public IReadOnlyCollection<AssetSynchronizedEntity> DeletedEntities { get; }
        
        public IReadOnlyCollection<AssetSynchronizedEntityWithUpdatedProperties> UpdatedEntities { get; }

        public required Guid TransactionId { get; init; }

        public IReadOnlyCollection<AssetSynchronizationLogDto> Logs { get; }
        
        public bool CanSynchronize { get; }
        
        public IReadOnlyCollection<AssetAdditionalFieldDescriptorDto> AdditionalEntityFields { get; }
        
        public IReadOnlyCollection<AssetAdditionalFieldDescriptorDto> AdditionalLogFields { get; }
    }
}
