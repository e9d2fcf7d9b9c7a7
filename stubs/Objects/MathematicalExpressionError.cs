// Stand-in for the platform: an error found in a formula.
namespace Lordetro.Em2s.MathematicalExpression;

/// <summary>
/// An error found parsing or evaluating a formula.
/// </summary>
/// <param name="Message">The error text.</param>
public sealed record MathematicalExpressionError(string Message);
