// Stand-in for the platform's other modules: display texts of the sample model (read by LocalizableDisplayName).
namespace FendaVia.Em2s.Sample;

/// <summary>
/// Display texts of the sample model types and members.
/// </summary>
public static class SampleModelResources
{
    /// <summary>The XML namespace of the sample model's data contracts.</summary>
    public const string DataContractNamespace = "http://schemas.fendavia.com/em2s/sample/1.0.0";

    /// <summary>Display name of <see cref="SampleSite"/>.</summary>
    public static string SampleSite => "Site";

    /// <summary>Display name of <see cref="SampleStation"/>.</summary>
    public static string SampleStation => "Station";

    /// <summary>Display name of <see cref="SamplePipe"/>.</summary>
    public static string SamplePipe => "Pipe";

    /// <summary>Display name of <see cref="SampleCsvAssetProvider"/>.</summary>
    public static string SampleCsvAssetProvider => "CSV asset file";

    /// <summary>Display name of the site code.</summary>
    public static string Code => "Code";

    /// <summary>Display name of the site flow.</summary>
    public static string Flow => "Flow";

    /// <summary>Display name of the station location.</summary>
    public static string Location => "Location";

    /// <summary>Display name of the pipe line.</summary>
    public static string LineString => "Line";

    /// <summary>Display name of the pipe drawing options.</summary>
    public static string LineStringVisualOptions => "Line drawing";

    /// <summary>Display name of the entities a pipe comes from.</summary>
    public static string PreviousEntities => "Comes from";

    /// <summary>Display name of the entities a pipe feeds.</summary>
    public static string NextEntities => "Feeds";

    /// <summary>Display name of <see cref="SampleStationOperator"/>.</summary>
    public static string SampleStationOperator => "Station operator";

    /// <summary>Display name of the operator of a station.</summary>
    public static string Operator => "Operator";

    /// <summary>Display name of the rows configured on the CSV provider.</summary>
    public static string Rows => "Rows (used when no file is uploaded)";
}
