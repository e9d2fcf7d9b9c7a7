// Stand-in for the platform's other modules: the extra "file row" column of the sample CSV asset provider.
using System.Globalization;
using FendaVia.Em2s.Configuration.Services.AssetProvider;
using Lordetro.Em2s.Configuration.Services;

namespace FendaVia.Em2s.Sample;

/// <summary>
/// Shows, next to every proposed entity and every log, the line of the asset file it comes from.
/// </summary>
public sealed class SampleAssetAdditionalFieldsProvider : IAssetAdditionalFieldsProvider
{
    /// <summary>
    /// The id of the "file row" field.
    /// </summary>
    public const string RowFieldId = "Row";

    private static readonly AssetAdditionalFieldDescriptor[] Descriptors = [new AssetAdditionalFieldDescriptor(RowFieldId, "File row")];

    private readonly Dictionary<Guid, int> entityRows = new Dictionary<Guid, int>();

    /// <summary>
    /// The field values of a log or entity read from file line <paramref name="lineNumber"/>.
    /// </summary>
    public static AssetAdditionalFieldValue[] ForLine(int lineNumber) =>
        [new AssetAdditionalFieldValue(RowFieldId, lineNumber.ToString(CultureInfo.InvariantCulture))];

    /// <summary>
    /// Records that the entity <paramref name="entityId"/> is proposed from file line <paramref name="lineNumber"/>.
    /// </summary>
    public void Register(Guid entityId, int lineNumber) => this.entityRows[entityId] = lineNumber;

    /// <inheritdoc />
    public IEnumerable<AssetAdditionalFieldValue> GetAdditionalEntityFieldsValues(IEntityBase entity)
    {
        ArgumentNullException.ThrowIfNull(entity);
        return this.entityRows.TryGetValue(entity.Id, out var lineNumber) ? ForLine(lineNumber) : [];
    }

    /// <inheritdoc />
    public IReadOnlyCollection<AssetAdditionalFieldDescriptor> GetAdditionalEntityFieldsDescriptors() => Descriptors;

    /// <inheritdoc />
    public IReadOnlyCollection<AssetAdditionalFieldDescriptor> GetAdditionalLogFieldsDescriptors() => Descriptors;
}
