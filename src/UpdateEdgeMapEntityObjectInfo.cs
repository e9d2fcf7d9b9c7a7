using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// Update edge entiity data
    /// </summary>
    public class UpdateEdgeMapEntityObjectInfo
    {
        /// <summary>
        /// Entity line string location coordinates
        /// </summary>
        [Required]
        public MapCoordinate[]? LineStringCoordinates { get; set; }
    }
}
