namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// Represents a descriptor for an additional field.
    /// </summary>
    public class AssetAdditionalFieldDescriptorDto
    {
        /// <summary>
        /// Gets or sets the ID of the additional field.
        /// </summary>
        public string FieldId { get; set; }

        /// <summary>
        /// Gets or sets the display name of the additional field.
        /// </summary>
        public string DisplayName { get; set; }
    }
}
