// Stand-in for the platform: argument checks that throw ArgumentException kinds.
using System.Runtime.CompilerServices;

namespace FendaVia.Em2s;

/// <summary>
/// Argument checks; each throws when the check fails (also imported with <c>using static</c>).
/// </summary>
public static class ValidationHelper
{
    /// <summary>
    /// Throws <see cref="ArgumentNullException"/> when the value is null; returns it otherwise.
    /// </summary>
    public static T IsNotNull<T>(T value, [CallerArgumentExpression(nameof(value))] string? paramName = null)
    {
        if (value is null)
        {
            throw new ArgumentNullException(paramName);
        }

        return value;
    }

    /// <summary>
    /// Throws when the text is null, empty or white space; returns it otherwise.
    /// </summary>
    public static string IsNotNullOrWhiteSpace(string? value, [CallerArgumentExpression(nameof(value))] string? paramName = null)
    {
        if (value is null)
        {
            throw new ArgumentNullException(paramName);
        }

        if (string.IsNullOrWhiteSpace(value))
        {
            throw new ArgumentException("The value cannot be empty or white space.", paramName);
        }

        return value;
    }

    /// <summary>
    /// Parses a Guid; throws <see cref="ArgumentException"/> when the text is not one.
    /// </summary>
    public static Guid IsValidGuid(string? value, [CallerArgumentExpression(nameof(value))] string? paramName = null)
    {
        if (!Guid.TryParse(value, out var guid))
        {
            throw new ArgumentException($"'{value}' is not a valid identifier.", paramName);
        }

        return guid;
    }

    /// <summary>
    /// Throws <see cref="ArgumentException"/> when the identifier is empty.
    /// </summary>
    public static Guid IsValidId(Guid id, [CallerArgumentExpression(nameof(id))] string? paramName = null)
    {
        if (id == Guid.Empty)
        {
            throw new ArgumentException("The identifier cannot be empty.", paramName);
        }

        return id;
    }

    /// <summary>
    /// Throws a <typeparamref name="TException"/> with the message when the condition is false.
    /// </summary>
    public static void IsTrue<TException>(bool condition, string? message)
        where TException : Exception
    {
        if (condition)
        {
            return;
        }

        var text = message ?? "The condition is not met.";
        var exception = Activator.CreateInstance(typeof(TException), text) as Exception ?? new ArgumentException(text);
        throw exception;
    }
}
