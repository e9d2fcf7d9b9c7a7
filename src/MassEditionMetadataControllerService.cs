/*
 * Serves the mass-edit configuration by delegating to the injected builder context, whose
 * GetConfiguration returns views, column converters and filters, each sorted by name.
 */
using Lordetro.Em2s.Configuration.Common;

namespace Lordetro.Em2s.Configuration.Services;

internal class MassEditionMetadataControllerService : IMassEditionMetadataControllerService
{
    private readonly Em2sEntitiesJsonSerializer serializer;
    private readonly IMassEditionBuilderContext massEditionBuilderContext;

    public MassEditionMetadataControllerService(Em2sEntitiesJsonSerializer serializer, IMassEditionBuilderContext massEditionBuilderContext)
    {
        this.serializer = serializer;
        this.massEditionBuilderContext = massEditionBuilderContext;
    }

    public MassEditConfiguration GetMassEditionTableMetadata()
    {
        return massEditionBuilderContext.GetConfiguration();
    }
}
