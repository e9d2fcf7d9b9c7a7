/*
 * One node of the field-mapping tree. It names a property, may link it to a file column as an
 * input, and holds child nodes for nested objects or array items.
 */
#nullable enable

namespace Lordetro.Em2s.Configuration.Services
{
    using FendaVia.Em2s.Metadata;
    using Lordetro;

    public sealed class MassImportEntityFieldMapping
    {
        public MassImportEntityFieldMapping(PropertyMetadata property)
        {
            ArgumentValidation.IsNotNull(property, nameof(property));

            // Stores the data member name, not the CLR name, which is why MassImport also searches
            // by data member name.
            this.PropertyName = property.DataMemberName;
            this.DisplayName = property.DisplayName.Value;
            this.IsInput = false;
        }

        /// <summary>
        /// ArrayIndex is the item's position in the collection, counting skipped null items.
        /// </summary>
        public MassImportEntityFieldMapping(PropertyMetadata property, int arrayIndex)
            : this(property)
        {
            this.IsArray = true;
            this.ArrayIndex = arrayIndex;
        }

        public bool IsInput { get; set; }

        public string PropertyName { get; set; }

        public string DisplayName { get; set; }

        public MassImportColumn? MappedColumn { get; set; }

        public bool IsArray { get; set; }

        public int? ArrayIndex { get; set; }

        public MassImportEntityFieldMapping[]? Children { get; set; }
    }
}
