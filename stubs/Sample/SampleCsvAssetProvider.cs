// Stand-in for the platform's other modules: an asset connector data provider reading CSV rows.
using System.Globalization;
using System.Runtime.Serialization;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s;
using Lordetro.Em2s.Application.AssetConnector;
using Lordetro.Em2s.Asset.Abstractions.Services;
using Lordetro.Em2s.Configuration.Services;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Sample;

/// <summary>
/// Reads asset rows from the uploaded file, or from <see cref="Rows"/> when no file is uploaded, and proposes
/// the entities to add, update and delete.
/// <para>
/// Format: UTF-8 text, ';' separated, first line = column names (any order, case-insensitive), blank lines
/// skipped. Columns:
/// <c>Action</c> (Add, Update or Delete), <c>Type</c> (Site or Station), <c>Id</c> (GUID; optional for Add),
/// <c>Name</c>, <c>ParentId</c> (GUID, optional), <c>Code</c> (sites), <c>Latitude</c> and <c>Longitude</c>
/// (stations, invariant culture), and the optional <c>Operator</c> column (stations: the attached
/// <see cref="SampleStationOperator"/>). Example:
/// <code>
/// Action;Type;Id;Name;ParentId;Code;Latitude;Longitude;Operator
/// Add;Site;;North site;;N1;;;
/// Add;Station;;Pump 1;;;45.76;4.83;Water Co
/// Update;Station;3f2b...;Pump 2;;;45.70;4.80;
/// Delete;;9c1e...;;;;;;
/// </code>
/// </para>
/// <para>
/// An added site comes with its flow series (a <see cref="ScalarTimeSeries"/> child, also proposed for addition).
/// Update rows start from the stored entity (current version) and change only the cells given. Unknown
/// actions, types, unreadable GUIDs or coordinates are errors (the row is skipped and the result cannot be
/// confirmed); ids unknown to the configuration are warnings (the row is skipped); every accepted row is
/// logged as information.
/// </para>
/// </summary>
[DataContract(Name = "SampleCsvAssetProvider", Namespace = SampleModelResources.DataContractNamespace)]
[LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.SampleCsvAssetProvider))]
public class SampleCsvAssetProvider : AssetConnectorProviderBase
{
    private const string ActionColumn = "Action";
    private const string TypeColumn = "Type";
    private const string IdColumn = "Id";
    private const string NameColumn = "Name";
    private const string ParentIdColumn = "ParentId";
    private const string CodeColumn = "Code";
    private const string LatitudeColumn = "Latitude";
    private const string LongitudeColumn = "Longitude";
    private const string OperatorColumn = "Operator";

    /// <summary>
    /// Rows in the file format (header line first), read when the synchronization has no uploaded file.
    /// </summary>
    [DataMember]
    [LocalizableDisplayName(typeof(SampleModelResources), nameof(SampleModelResources.Rows))]
    public string? Rows { get; set; }

    /// <inheritdoc />
    public override Task<AssetProviderSynchronizationResult> SynchronizeAsync(AssetConnectorProviderContext context)
    {
        ArgumentNullException.ThrowIfNull(context);

        var fields = new SampleAssetAdditionalFieldsProvider();
        var result = new AssetProviderSynchronizationResult(fields);
        var rows = context.AssetConnectorFileContent is { Length: > 0 } file
            ? DelimitedAssetFile.Read(file)
            : DelimitedAssetFile.Read(this.Rows ?? string.Empty);

        // The repositories belong to a scope: the provider opens its own on the services it is handed.
        var services = context.ServiceProvider
            ?? throw new InvalidOperationException("The CSV asset provider needs the platform services to read the configuration.");
        using var scope = services.CreateScope();
        using var repository = scope.ServiceProvider.GetRequiredService<IConfigurationRepositoriesFactory>().CreateConfigurationRepositoryFromCurrentVersion();

        foreach (var row in rows)
        {
            switch (row[ActionColumn]?.ToUpperInvariant())
            {
                case "ADD":
                    Add(row, repository, result, fields);
                    break;
                case "UPDATE":
                    Update(row, repository, result, fields);
                    break;
                case "DELETE":
                    Delete(row, repository, result, fields);
                    break;
                default:
                    Log(result.Errors, Severity.Error, row, $"Unknown action '{row[ActionColumn]}' (expected Add, Update or Delete).");
                    break;
            }
        }

        result.CanSynchronize = result.Errors.Count == 0
            && result.AddedEntities.Count + result.UpdatedEntities.Count + result.DeletedEntities.Count > 0;
        return Task.FromResult(result);
    }

    private static void Add(DelimitedAssetFileRow row, IConfigurationRepository repository, AssetProviderSynchronizationResult result, SampleAssetAdditionalFieldsProvider fields)
    {
        var entity = CreateEntity(row[TypeColumn]);
        if (entity is null)
        {
            Log(result.Errors, Severity.Error, row, $"Unknown type '{row[TypeColumn]}' (expected Site or Station).");
            return;
        }

        if (!TryReadGuid(row, IdColumn, result, out var id) || !TryReadGuid(row, ParentIdColumn, result, out var parentId))
        {
            return;
        }

        var name = row[NameColumn];
        if (name is null)
        {
            Log(result.Errors, Severity.Error, row, "An added entity needs a name.", id);
            return;
        }

        if (id is not null && repository.Get(id.Value) is { } existing)
        {
            Log(result.Errors, Severity.Error, row, $"An entity with id {id} exists already ('{existing.Name}'); use Update.", id, existing.Name);
            return;
        }

        entity.Id = id ?? Guid.NewGuid();
        entity.Name = name;
        entity.ParentId = parentId;
        if (!TryApplyValues(entity, row, result))
        {
            return;
        }

        result.AddedEntities.Add(entity);
        fields.Register(entity.Id, row.LineNumber);
        Log(result.Informations, Severity.Information, row, $"Add {entity.GetType().Name} '{entity.Name}'.", entity.Id, entity.Name);

        if (entity is SampleSite site)
        {
            // A site's flow is a required reference: the series is proposed with the site, as its child.
            var flow = new ScalarTimeSeries { Id = Guid.NewGuid(), Name = $"{site.Name} flow", ParentId = site.Id };
            site.Flow = flow;
            result.AddedEntities.Add(flow);
            fields.Register(flow.Id, row.LineNumber);
            Log(result.Informations, Severity.Information, row, $"Add the flow series of '{site.Name}'.", flow.Id, flow.Name);
        }
    }

    private static void Update(DelimitedAssetFileRow row, IConfigurationRepository repository, AssetProviderSynchronizationResult result, SampleAssetAdditionalFieldsProvider fields)
    {
        if (!TryReadGuid(row, IdColumn, result, out var id) || !TryReadGuid(row, ParentIdColumn, result, out var parentId))
        {
            return;
        }

        if (id is null)
        {
            Log(result.Errors, Severity.Error, row, "An update needs the id of the entity.");
            return;
        }

        // The repository hands out its own copy, so changing it proposes values without touching the store.
        if (repository.Get(id.Value) is not EntityBase entity)
        {
            Log(result.Warnings, Severity.Warning, row, $"There is no entity with id {id}; the row is skipped.", id);
            return;
        }

        if (row[TypeColumn] is { } typeName && CreateEntity(typeName)?.GetType() != entity.GetType())
        {
            Log(result.Errors, Severity.Error, row, $"The entity {id} is a {entity.GetType().Name}, not a '{typeName}'.", id, entity.Name);
            return;
        }

        entity.Name = row[NameColumn] ?? entity.Name;
        entity.ParentId = parentId ?? entity.ParentId;
        if (!TryApplyValues(entity, row, result))
        {
            return;
        }

        result.UpdatedEntities.Add(entity);
        fields.Register(entity.Id, row.LineNumber);
        Log(result.Informations, Severity.Information, row, $"Update {entity.GetType().Name} '{entity.Name}'.", entity.Id, entity.Name);
    }

    private static void Delete(DelimitedAssetFileRow row, IConfigurationRepository repository, AssetProviderSynchronizationResult result, SampleAssetAdditionalFieldsProvider fields)
    {
        if (!TryReadGuid(row, IdColumn, result, out var id))
        {
            return;
        }

        if (id is null)
        {
            Log(result.Errors, Severity.Error, row, "A deletion needs the id of the entity.");
            return;
        }

        var entity = repository.Get(id.Value);
        if (entity is null)
        {
            Log(result.Warnings, Severity.Warning, row, $"There is no entity with id {id}; the row is skipped.", id);
            return;
        }

        result.DeletedEntities.Add(id.Value);
        fields.Register(id.Value, row.LineNumber);
        Log(result.Informations, Severity.Information, row, $"Delete '{entity.Name ?? id.ToString()}'.", id, entity.Name);
    }

    private static EntityBase? CreateEntity(string? typeName) => typeName?.ToUpperInvariant() switch
    {
        "SITE" => new SampleSite(),
        "STATION" => new SampleStation(),
        _ => null,
    };

    /// <summary>
    /// Applies the type's own cells (site code, station coordinates and operator); logs and returns false on an unreadable cell.
    /// </summary>
    private static bool TryApplyValues(EntityBase entity, DelimitedAssetFileRow row, AssetProviderSynchronizationResult result)
    {
        switch (entity)
        {
            case SampleSite site:
                site.Code = row[CodeColumn] ?? site.Code;
                return true;

            case SampleStation station:
                if (row[OperatorColumn] is { } operatorName)
                {
                    // The operator is attached to the station: an existing attachment is changed in place.
                    if (station.TryGetAttachedProperty(typeof(SampleStationOperator), out var attached))
                    {
                        ((SampleStationOperator)attached!).Operator = operatorName;
                    }
                    else
                    {
                        station.AttachedProperties.Add(new SampleStationOperator { Operator = operatorName });
                    }
                }

                var latitude = row[LatitudeColumn];
                var longitude = row[LongitudeColumn];
                if (latitude is null && longitude is null)
                {
                    return true;
                }

                if (!double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                    || !double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                {
                    Log(result.Errors, Severity.Error, row, $"Unreadable coordinates '{latitude}', '{longitude}' ('.' decimals).", station.Id, station.Name);
                    return false;
                }

                station.Location = new Location(lat, lon);
                return true;

            default:
                return true;
        }
    }

    private static bool TryReadGuid(DelimitedAssetFileRow row, string column, AssetProviderSynchronizationResult result, out Guid? value)
    {
        value = null;
        var text = row[column];
        if (text is null)
        {
            return true;
        }

        if (Guid.TryParse(text, out var guid))
        {
            value = guid;
            return true;
        }

        Log(result.Errors, Severity.Error, row, $"The {column} '{text}' is not a GUID.");
        return false;
    }

    private static void Log(List<AssetSynchronizationLog> logs, Severity severity, DelimitedAssetFileRow row, string message, Guid? entityId = null, string? entityName = null)
    {
        logs.Add(new AssetSynchronizationLog(
            severity,
            FormattableString.Invariant($"Line {row.LineNumber}: {message}"),
            entityId,
            entityName,
            SampleAssetAdditionalFieldsProvider.ForLine(row.LineNumber)));
    }
}
