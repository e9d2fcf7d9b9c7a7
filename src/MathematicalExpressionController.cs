/*
 * Exposes an endpoint that parses a mathematical expression. It reports the argument names the
 * expression expects, whether its syntax is valid, and any error messages. The expression factory
 * builds the expression twice: once with no arguments to discover them, then once with every
 * argument bound.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.BuildingBlocks;
using Lordetro.Em2s.MathematicalExpression;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Requests pass the license check filter and need the read-only configurator grant.
/// </summary>
[ApiController]
[Route("api/em2s.configuration/calculator")]
[ServiceFilter(typeof(LicenseCheckerFilter))]
[ApiExplorerSettings(GroupName = ConfigurationApiGroupNames.DefaultV1)]
[Grant(EmProfileGrant.AccessConfiguratorInReadOnlyMode)]
public class MathematicalExpressionCalculatorController
{
    private readonly IMathematicalExpressionFactory mathematicalExpressionFactory;

    public MathematicalExpressionCalculatorController(IMathematicalExpressionFactory mathematicalExpressionFactory)
    {
        this.mathematicalExpressionFactory = mathematicalExpressionFactory;
    }

    /// <summary>
    /// With ApiController, the [Required] Expression rule makes a body without it get an automatic
    /// 400 response before this runs.
    /// </summary>
    [HttpPost("parse")]
    public MathematicalExpressionParseResults Parse([FromBody] MathematicalExpressionParseQuery query)
    {
        // First pass : we retrieve the arguments
        var expectedArguments = mathematicalExpressionFactory.Create(query.Expression, Array.Empty<ExpressionArgument>()).GetExpectedArguments().ToList();

        // Then we try to instantiate the expression with 1 for each argument
        var argumentValues = expectedArguments.Select(arg => new ExpressionArgument(arg.Name, 1)).ToArray();
        // Binding every argument to 1 means errors reflect syntax, not unbound names; "a + b" is
        // built with a = 1 and b = 1 and reports arguments a and b.
        var expression = mathematicalExpressionFactory.Create(query.Expression, argumentValues);

        return new MathematicalExpressionParseResults
        {
            Arguments = expectedArguments.Select(arg => arg.Name).ToList(),
            IsValid = expression.IsValidSyntax,
            Errors = expression.GetErrors().Select(error => error.Message).ToList(),
        };
    }
}

public class MathematicalExpressionParseQuery
{
    [Required]
    public string Expression { get; set; }
}

/// <summary>
/// Arguments and Errors hold names and messages only, not values.
/// </summary>
public class MathematicalExpressionParseResults
{
    public bool IsValid { get; set; }

    public IReadOnlyCollection<string> Arguments { get; set; }

    public IReadOnlyCollection<string> Errors { get; set; }
}
