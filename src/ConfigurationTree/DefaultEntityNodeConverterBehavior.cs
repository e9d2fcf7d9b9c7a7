namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree;

using System.Diagnostics.CodeAnalysis;
using Lordetro.Em2s.Application.Configurator;
using FendaVia.Em2s;

/// <summary>
/// Comportement par défaut de conversion en noeud d'entité, sans aucune action.
/// </summary>
[ExcludeFromCodeCoverage]
public class DefaultEntityNodeConverterBehavior : IEntityNodeConverterBehavior
{
    /// <inheritdoc />
    public void OnConvertToEntityNode(IEntityBase entity, EntityNodeBuilder entityNodeBuilder)
    {
    }
}
