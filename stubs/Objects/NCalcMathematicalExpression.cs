// Stand-in for the platform: a formula parsed and evaluated by NCalc.
using NCalc;

namespace Lordetro.Em2s.MathematicalExpression;

/// <summary>
/// <see cref="IMathematicalExpression"/> over an NCalc expression: syntax, argument names and error
/// messages all come from NCalc.
/// </summary>
public sealed class NCalcMathematicalExpression : IMathematicalExpression
{
    private readonly Expression expression;
    private readonly IReadOnlyDictionary<string, double> values;

    /// <summary>
    /// Initializes a new instance of the <see cref="NCalcMathematicalExpression"/> class.
    /// </summary>
    public NCalcMathematicalExpression(string text, IReadOnlyCollection<ExpressionArgument> arguments)
    {
        this.expression = new Expression(text ?? string.Empty, System.Globalization.CultureInfo.InvariantCulture);
        var bound = new Dictionary<string, double>(StringComparer.Ordinal);
        foreach (var argument in arguments ?? Array.Empty<ExpressionArgument>())
        {
            bound[argument.Name] = argument.Value;
            this.expression.Parameters[argument.Name] = argument.Value;
        }

        this.values = bound;
    }

    /// <inheritdoc />
    public bool IsValidSyntax => !this.expression.HasErrors();

    /// <inheritdoc />
    public IEnumerable<ExpressionArgument> GetExpectedArguments()
    {
        if (!this.IsValidSyntax)
        {
            return Array.Empty<ExpressionArgument>();
        }

        return this.expression.GetParameterNames()
            .Distinct(StringComparer.Ordinal)
            .Select(name => new ExpressionArgument(name, this.values.TryGetValue(name, out var value) ? value : 0d))
            .ToArray();
    }

    /// <inheritdoc />
    public IEnumerable<MathematicalExpressionError> GetErrors()
    {
        if (this.expression.HasErrors())
        {
            return new[] { new MathematicalExpressionError(Describe(this.expression.Error)) };
        }

        var unbound = this.expression.GetParameterNames().Where(name => !this.values.ContainsKey(name)).Distinct().ToArray();
        if (unbound.Length > 0)
        {
            return unbound.Select(name => new MathematicalExpressionError($"No value is given for the argument '{name}'.")).ToArray();
        }

        try
        {
            this.expression.Evaluate();
            return Array.Empty<MathematicalExpressionError>();
        }
        catch (Exception ex) when (ex is NCalc.Exceptions.NCalcException or ArgumentException or InvalidOperationException or FormatException or InvalidCastException)
        {
            return new[] { new MathematicalExpressionError(Describe(ex)) };
        }
    }

    private static string Describe(Exception? error)
    {
        if (error is null)
        {
            return "Invalid expression.";
        }

        return error.InnerException is null ? error.Message : $"{error.Message} {error.InnerException.Message}";
    }
}
