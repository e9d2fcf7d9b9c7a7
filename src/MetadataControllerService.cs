/*
 * Serves metadata to the client. GetMetadata turns each model type with a non-blank data contract
 * name into its client type object, leaving out entity reference types. Form metadata, hierarchy
 * rules and drop-down types are passed straight through from the form metadata and configuration
 * tree services.
 */
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;
using System.Collections.ObjectModel;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Metadata controller service
/// </summary>
internal class MetadataControllerService : IMetadataControllerService
{
    private readonly IConfigurationTreeService configurationTreeService;
    private readonly IFormMetadataService formMetadataService;
    private readonly IModelMetadata modelMetadata;

    public MetadataControllerService(IConfigurationTreeService configurationTreeService, IFormMetadataService formMetadataService, IModelMetadata modelMetadata)
    {
        this.modelMetadata = modelMetadata;
        this.formMetadataService = formMetadataService;
        this.configurationTreeService = configurationTreeService;
    }

    public ClientObjectType[] GetMetadata()
    {
        // Create chooses interface, enum or object metadata per type, and each object or interface
        // type builds its members and attached properties, so this call walks the whole model.
        return modelMetadata.Types
            .Where(t => !string.IsNullOrWhiteSpace(t.DataContractName) && !typeof(IEntityReference).IsAssignableFrom(t.ClrType))
            .Select(t => ClientTypeMetadataBase.Create(t, modelMetadata))
            .ToArray();
    }

    public List<ClientFormMetadata> GetFormMetadata()
    {
        return formMetadataService.ExportMetadata();
    }

    public List<ClientFormHierarchyRules> GetHierarchyRules()
    {
        return configurationTreeService.ExportHierarchyRules();
    }

    public ReadOnlyCollection<string> GetDropDownListTypes()
    {
        return formMetadataService.ExportDropDownListTypes();
    }
}
