// Stand-in for the platform: creates formula expressions (handed on to NCalc).
namespace Lordetro.Em2s.MathematicalExpression;

/// <summary>
/// Creates mathematical expressions from their text.
/// </summary>
public interface IMathematicalExpressionFactory
{
    /// <summary>
    /// Creates an expression with the given argument values bound to it.
    /// </summary>
    IMathematicalExpression Create(string expression, IReadOnlyCollection<ExpressionArgument> arguments);
}
