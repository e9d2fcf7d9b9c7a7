// Stand-in for the platform: a named value bound to a formula argument.
namespace Lordetro.Em2s.MathematicalExpression;

/// <summary>
/// A formula argument and its value.
/// </summary>
/// <param name="Name">The argument name as written in the formula.</param>
/// <param name="Value">The value bound to it.</param>
public sealed record ExpressionArgument(string Name, double Value);
