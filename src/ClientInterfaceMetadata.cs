/*
 * Interface metadata for clients; all shaping is done by ClientTypeMetadataBase from the interface
 * and model metadata, and this type only adds the null check.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    using FendaVia.Em2s.Metadata;
    using Lordetro;

    public sealed class ClientInterfaceMetadata : ClientTypeMetadataBase
    {
        internal ClientInterfaceMetadata(InterfaceMetadata interfaceMetadata, IModelMetadata modelMetadata)
            : base(interfaceMetadata, modelMetadata)
        {
            ArgumentValidation.IsNotNull(interfaceMetadata, nameof(interfaceMetadata));
        }
    }
}
