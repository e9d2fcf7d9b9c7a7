// Stand-in for the platform: argument checks written as extension methods (value.IsNotNull(name)).
using System.Runtime.CompilerServices;

namespace FendaVia.Em2s;

/// <summary>
/// Extension form of the <see cref="ValidationHelper"/> checks.
/// </summary>
public static class ValidationExtensions
{
    /// <summary>
    /// Throws <see cref="ArgumentNullException"/> when the value is null; returns it otherwise.
    /// </summary>
    public static T IsNotNull<T>(this T value, [CallerArgumentExpression(nameof(value))] string? paramName = null)
        => ValidationHelper.IsNotNull(value, paramName);
}
