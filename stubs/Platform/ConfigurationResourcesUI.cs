// Stand-in for the platform: the configuration messages shown to the user (plain English text).
namespace FendaVia.Em2s;

/// <summary>
/// User-facing messages of the configuration services.
/// </summary>
public static class ConfigurationResourcesUI
{
    /// <summary>
    /// {0}: the entity type name.
    /// </summary>
    public static string EntityTypeNameNotFound0 => "The entity type '{0}' was not found.";

    /// <summary>
    /// No closed configuration version to open.
    /// </summary>
    public static string NoClosedVersionFound => "No closed configuration version was found.";

    /// <summary>
    /// The last version is linked to simulations.
    /// </summary>
    public static string UnableOpenVersionWhichContainsSimulation => "A configuration version that contains simulations cannot be opened.";

    /// <summary>
    /// The version to update was never saved.
    /// </summary>
    public static string CannotUpdateVersionNotSaved => "A configuration version that has not been saved cannot be updated.";

    /// <summary>
    /// There is no current configuration version.
    /// </summary>
    public static string NoCurrentVersion => "There is no current configuration version.";

    /// <summary>
    /// {0}: the version number.
    /// </summary>
    public static string NewVersionName0 => "Version {0}";

    /// <summary>
    /// An entity criteria without type.
    /// </summary>
    public static string DataContractOneTypeSpecified => "At least one data contract type must be specified.";
}
