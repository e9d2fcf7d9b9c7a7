using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services;

/// <summary>
/// Typed form builder: members are named through expressions on <typeparamref name="T" />.
/// </summary>
/// <typeparam name="T">The edited type.</typeparam>
public class FormMetadataBuilder<T> : BaseFormMetadataBuilder
    where T : class
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FormMetadataBuilder{T}" /> class.
    /// </summary>
    /// <param name="formMetadata">The form being built.</param>
    /// <param name="modelMetadata">The model metadata.</param>
    public FormMetadataBuilder(FormMetadata formMetadata, IModelMetadata modelMetadata)
        : base(formMetadata, modelMetadata)
    {
    }

    /// <summary>
    /// Returns the top-level field of the member, adding it if absent.
    /// </summary>
    /// <typeparam name="TMember">The member type.</typeparam>
    /// <param name="member">The member, as <c>p =&gt; p.Member</c>.</param>
    /// <returns>The field.</returns>
    public FormMetadataField Field<TMember>(Expression<Func<T, TMember>> member)
    {
        return this.Field(GetProperty(member));
    }

    /// <summary>
    /// Shows the member at the top level of the form.
    /// </summary>
    /// <typeparam name="TMember">The member type.</typeparam>
    /// <param name="member">The member, as <c>p =&gt; p.Member</c>.</param>
    /// <returns>This builder.</returns>
    public FormMetadataBuilder<T> Show<TMember>(Expression<Func<T, TMember>> member)
    {
        this.Field(member).IsVisible = true;
        return this;
    }

    /// <summary>
    /// Orders the top-level fields as the type declares its members (data member order first, then
    /// declaration order); tabs, sections and groups keep their places. Orders are then renumbered.
    /// </summary>
    /// <returns>This builder.</returns>
    public FormMetadataBuilder<T> OrderByIndexTypeUISummary()
    {
        var memberIndex = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Select((p, declarationIndex) => (Property: p, DeclarationIndex: declarationIndex,
                DataMemberOrder: p.GetCustomAttribute<DataMemberAttribute>(true)?.Order ?? -1))
            .OrderBy(p => p.DataMemberOrder < 0 ? int.MaxValue : p.DataMemberOrder)
            .ThenBy(p => p.DeclarationIndex)
            .Select((p, index) => (Name: GetMemberName(p.Property), Index: index))
            .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First().Index, StringComparer.OrdinalIgnoreCase);

        var items = this.FormMetadata.Items;
        var fieldSlots = Enumerable.Range(0, items.Count).Where(i => items[i] is FormMetadataField).ToList();
        var orderedFields = fieldSlots.Select(i => items[i])
            .OrderBy(f => memberIndex.TryGetValue(f.Name, out var index) ? index : int.MaxValue)
            .ToList();

        for (var i = 0; i < fieldSlots.Count; i++)
        {
            items[fieldSlots[i]] = orderedFields[i];
        }

        for (var i = 0; i < items.Count; i++)
        {
            items[i].Order = i;
        }

        return this;
    }

    private static PropertyInfo GetProperty<TMember>(Expression<Func<T, TMember>> member)
    {
        ArgumentNullException.ThrowIfNull(member);
        var body = member.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : member.Body;
        return (body as MemberExpression)?.Member as PropertyInfo
               ?? throw new ArgumentException("The expression must name a property, as p => p.Member.", nameof(member));
    }
}
