// Stand-in for the platform: the extra columns a data provider shows next to proposed entities and logs.
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration.Services.AssetProvider;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Describes and fills the additional fields of a synchronization preview.
/// </summary>
public interface IAssetAdditionalFieldsProvider
{
    /// <summary>
    /// The values of the additional entity fields for one entity.
    /// </summary>
    IEnumerable<AssetAdditionalFieldValue> GetAdditionalEntityFieldsValues(IEntityBase entity);

    /// <summary>
    /// The additional fields shown for entities.
    /// </summary>
    IReadOnlyCollection<AssetAdditionalFieldDescriptor> GetAdditionalEntityFieldsDescriptors();

    /// <summary>
    /// The additional fields shown for logs.
    /// </summary>
    IReadOnlyCollection<AssetAdditionalFieldDescriptor> GetAdditionalLogFieldsDescriptors();
}
