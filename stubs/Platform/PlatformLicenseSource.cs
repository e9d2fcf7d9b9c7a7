// Stand-in for the platform: the licence source; no licence can be installed here, so it always refuses.
namespace Lordetro.Em2s.Application.BuildingBlocks;

/// <summary>
/// The source of the platform licence. This stand-in holds no licence: every check is refused.
/// </summary>
public sealed class PlatformLicenseSource
{
    /// <summary>
    /// Checks the licence; always refused here, with the reason.
    /// </summary>
    public bool IsLicensed(out string reason)
    {
        reason = "No licence is installed: this build runs on the stand-in platform, whose licence source refuses every check.";
        return false;
    }
}
