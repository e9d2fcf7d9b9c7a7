using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// Represents a value for an additional field.
    /// </summary>
    public class AssetAdditionalFieldValueDto
    {
        /// <summary>
        /// Gets or sets the ID of the additional field.
        /// </summary>
        public string FieldId { get; set; }

        /// <summary>
        /// Gets or sets the value of the additional field.
        /// </summary>
        public string Value { get; set; }
    }
}
