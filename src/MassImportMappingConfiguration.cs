/*
 * Pairs the file's header columns with the field-mapping tree. It is sent to the client after
 * inspection and comes back, edited, as the mapping for an import.
 */
#nullable enable
namespace Lordetro.Em2s.Configuration.Services
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    public class MassImportMappingConfiguration
    {
        public MassImportMappingConfiguration(MassImportColumn[] columns, MassImportEntityFieldMapping[] mapping)
        {
            this.Columns = columns;
            this.Mapping = mapping;
        }

        /// <summary>
        /// Columns are listed for the client to choose from; a mapping points at one through
        /// MappedColumn.
        /// </summary>
        [DataMember(Name = "columns")]
        public MassImportColumn[] Columns { get; private set; }

        [DataMember(Name = "mapping")]
        public MassImportEntityFieldMapping[] Mapping { get; private set; }
    }
}
