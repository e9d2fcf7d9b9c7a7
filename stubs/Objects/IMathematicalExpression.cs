// Stand-in for the platform: a parsed formula with its arguments and errors.
namespace Lordetro.Em2s.MathematicalExpression;

/// <summary>
/// A formula as parsed, with the values bound to its arguments.
/// </summary>
public interface IMathematicalExpression
{
    /// <summary>
    /// Gets a value indicating whether the text parses.
    /// </summary>
    bool IsValidSyntax { get; }

    /// <summary>
    /// Gets the arguments the formula reads, each with the value bound to it (0 when unbound).
    /// </summary>
    IEnumerable<ExpressionArgument> GetExpectedArguments();

    /// <summary>
    /// Gets the parse errors, or, when the text parses, the error met evaluating it with the bound values.
    /// </summary>
    IEnumerable<MathematicalExpressionError> GetErrors();
}
