/*
 * Wraps an enum's metadata for clients. It copies the display name and the serialized full type
 * name. Members with a null or blank data member name are dropped, and each remaining member
 * becomes a ClientEnumValueMetadata. The enum's tags are copied into an array.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    using System.Linq;
    using FendaVia.Em2s.Metadata;
    using Lordetro;

    public sealed class ClientEnumMetadata : ClientObjectType
    {
        internal ClientEnumMetadata(EnumMetadata enumMetadata) : base(enumMetadata.ClrType)
        {
            ArgumentValidation.IsNotNull(enumMetadata, nameof(enumMetadata));
            DisplayName = enumMetadata.DisplayName.Value;
            TypeName = enumMetadata.DataContractFullName;

            // Because unnamed members are dropped, Values can hold fewer entries than the enum
            // declares.
            Values = enumMetadata.Members.Where(p => p is { } && !string.IsNullOrWhiteSpace(p.DataMemberName))
                .Select(p => new ClientEnumValueMetadata(p))
                .ToArray();

            this.Tags = enumMetadata.Tags.ToArray();
        }

        public string[] Tags { get; }

        public ClientEnumValueMetadata[] Values { get; }

        /// <summary>
        /// Gets or sets the name by witch entities of this type will be serialized.
        /// </summary>
        public string TypeName { get; set; }

        public string DisplayName { get; set; }
    }
}
