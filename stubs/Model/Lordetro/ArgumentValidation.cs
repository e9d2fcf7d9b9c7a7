// Stand-in for the platform: argument checks of the application layer.
using System.Runtime.CompilerServices;

namespace Lordetro;

/// <summary>
/// Argument checks that throw <see cref="ArgumentNullException"/> / <see cref="ArgumentException"/>.
/// </summary>
public static class ArgumentValidation
{
    /// <summary>
    /// Throws when the value is null.
    /// </summary>
    public static void IsNotNull<T>(T value, [CallerArgumentExpression(nameof(value))] string? paramName = null)
        => FendaVia.Em2s.ValidationHelper.IsNotNull(value, paramName);

    /// <summary>
    /// Throws when the value is null; returns it otherwise, so it can be checked inside an expression.
    /// </summary>
    public static T PassThroughNonNull<T>(T value, [CallerArgumentExpression(nameof(value))] string? paramName = null)
        => FendaVia.Em2s.ValidationHelper.IsNotNull(value, paramName);

    /// <summary>
    /// Throws when the sequence is null or holds a null item.
    /// </summary>
    public static void AllItemsAreNotNull<T>(IEnumerable<T> items, [CallerArgumentExpression(nameof(items))] string? paramName = null)
    {
        if (items is null)
        {
            throw new ArgumentNullException(paramName);
        }

        var index = 0;
        foreach (var item in items)
        {
            if (item is null)
            {
                throw new ArgumentException($"The item at index {index} is null.", paramName);
            }

            index++;
        }
    }
}
