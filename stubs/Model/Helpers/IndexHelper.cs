// Stand-in for the platform: index arithmetic helpers.
namespace FendaVia.Em2s;

/// <summary>
/// Index helpers.
/// </summary>
public static class IndexHelper
{
    /// <summary>
    /// Clamps an index into [min, max].
    /// </summary>
    public static int KeepInBounds(int index, int min, int max) => max < min ? min : Math.Clamp(index, min, max);
}
