// Stand-in for the platform: string formatting helpers.
using System.Globalization;
using System.Text;

namespace FendaVia.Em2s;

/// <summary>
/// String helpers (formatting in a given culture, camel case).
/// </summary>
public static class StringHelper
{
    /// <summary>
    /// Formats with the current culture.
    /// </summary>
    public static string FormatCurrentCulture(this string format, params object?[] args)
        => string.Format(CultureInfo.CurrentCulture, format ?? string.Empty, args);

    /// <summary>
    /// Lower-cases the first letter ("DataMember" gives "dataMember"); null stays null.
    /// </summary>
    public static string ToCamelCase(this string value)
    {
        if (string.IsNullOrEmpty(value) || char.IsLower(value[0]))
        {
            return value;
        }

        return char.ToLowerInvariant(value[0]) + value[1..];
    }

    /// <summary>
    /// Appends a line formatted with the current culture.
    /// </summary>
    public static StringBuilder AppendLine(this StringBuilder builder, string format, params object?[] args)
    {
        ArgumentNullException.ThrowIfNull(builder);
        return builder.AppendLine(FormatCurrentCulture(format, args));
    }
}
