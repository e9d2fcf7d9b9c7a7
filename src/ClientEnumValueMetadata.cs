/*
 * Describes one enum member for clients: its display text, its serialized name, its integer value
 * and its tags, all read once when the object is built.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    using System.Linq;
    using FendaVia.Em2s.Metadata;
    using Lordetro;

    public sealed class ClientEnumValueMetadata
    {
        internal ClientEnumValueMetadata(MemberMetadata memberMetadata)
        {
            ArgumentValidation.IsNotNull(memberMetadata, nameof(memberMetadata));

            DisplayName = memberMetadata.DisplayName.Value;
            Name = memberMetadata.DataMemberName;
            // GetValue is called with no target instance, and its result is unboxed to int; a
            // result that cannot be unboxed to int makes the cast throw.
            Value = (int)memberMetadata.GetValue(null);
            this.Tags = memberMetadata.Tags.ToArray();
        }

        public string[] Tags { get; }

        public object Name { get; }

        public int Value { get; }

        public string DisplayName { get; set; }
    }
}
