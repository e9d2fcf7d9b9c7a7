/*
 * Reports whether confirming a synchronization succeeded, with optional logs. Unlike the other
 * DTOs, Logs stays null when none are passed.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    public class ConfirmSynchronizationDto
    {
        public ConfirmSynchronizationDto(bool isSuccessful, IReadOnlyCollection<AssetSynchronizationLogDto>? logs = default)
        {
            this.Logs = logs;
            this.IsSuccessful = isSuccessful;
        }
        
        public bool IsSuccessful { get; }
        
        public IReadOnlyCollection<AssetSynchronizationLogDto>? Logs { get; }
    }
}
