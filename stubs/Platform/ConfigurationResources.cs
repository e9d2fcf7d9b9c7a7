// Stand-in for the platform: the configuration messages (plain English text).
namespace FendaVia.Em2s;

/// <summary>
/// Messages of the configuration services.
/// </summary>
public static class ConfigurationResources
{
    /// <summary>
    /// A long-running operation id that is unknown or expired.
    /// </summary>
    public static string OperationNotFound => "The operation was not found: it is unknown or has expired.";

    /// <summary>
    /// A tree node asked for as parent that does not exist.
    /// </summary>
    public static string ParentNodeNotFound => "The parent node was not found.";

    /// <summary>
    /// {0}: the data contract full name.
    /// </summary>
    public static string SpecifiedDataContractDoesNotExists0 => "The specified data contract '{0}' does not exist.";

    /// <summary>
    /// {0}: the data contract full name.
    /// </summary>
    public static string NoTypeExistWithDataContract0 => "No type exists with the data contract '{0}'.";
}
