/*
 * Identifies one file column by its zero-based position and its header text. MassImport uses Index
 * directly to read that cell from each data row.
 */
#nullable enable

namespace Lordetro.Em2s.Configuration.Services
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    public sealed class MassImportColumn
    {
        internal MassImportColumn(int index, string name)
        {
            this.Index = index;
            this.Name = name;
        }

        [DataMember(Name = "index")]
        public int Index { get; private set; }

        [DataMember(Name = "name")]
        public string Name { get; private set; }
    }
}
