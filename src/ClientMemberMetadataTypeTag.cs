/*
 * Holds the string tag ids that mark traits of client members, such as being an array, nullable or
 * an entity reference.
 */
namespace Lordetro.Em2s.Configuration.Services
{
  /// <summary>
  /// Set of client metadata tag ids used in EM2S clients.
  /// </summary>
  internal static class ClientMemberMetadataTypeTag
  {
    /// <summary>
    /// nameof makes each value equal its own constant name, so IsArray holds the text "IsArray".
    /// </summary>
    public const string IsArray = nameof(IsArray);
    public const string IsEntityReference = nameof(IsEntityReference);
    public const string IsNullable = nameof(IsNullable);
    public const string IsDataConnector = nameof(IsDataConnector);
    public const string IsDataConnectorSource = nameof(IsDataConnectorSource);
    public const string IsComputeMethod = nameof(IsComputeMethod);
    public const string IsTimeSeriesSource = nameof(IsTimeSeriesSource);
  }
}
