/*
 * Request body shared by both mass import operations: the model entity, the file as text and, for
 * imports only, the edited mapping configuration.
 */
#nullable enable
namespace Lordetro.Em2s.Configuration.Services
{
    using System.Runtime.Serialization;
    using System.Text;
    using FendaVia.Em2s;

    [DataContract(Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    public sealed class MassImportRequest
    {
        [DataMember(Name = "entity")]
        public EntityBase? Entity { get; set; }

        [DataMember(Name = "stringContent")]
        public string? StringContent { get; set; }

        [DataMember(Name = "mapping")]
        public MassImportMappingConfiguration? Mapping { get; set; }

        /// <summary>
        /// Encodes the text as UTF-8 for the readers. Null, empty or whitespace-only text gives
        /// null instead of bytes.
        /// </summary>
        public byte[]? GetContent()
        {
            if (!string.IsNullOrWhiteSpace(this.StringContent))
            {
                return Encoding.UTF8.GetBytes(this.StringContent);
            }

            return null;
        }
    }
}
