// Stand-in for the platform: hands formulas on to NCalc.
namespace Lordetro.Em2s.MathematicalExpression;

/// <summary>
/// <see cref="IMathematicalExpressionFactory"/> creating NCalc expressions.
/// </summary>
public sealed class NCalcMathematicalExpressionFactory : IMathematicalExpressionFactory
{
    /// <inheritdoc />
    public IMathematicalExpression Create(string expression, IReadOnlyCollection<ExpressionArgument> arguments)
        => new NCalcMathematicalExpression(expression, arguments);
}
