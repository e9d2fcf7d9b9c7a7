namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

using System;
using System.Collections.Generic;
using FendaVia.Em2s;

/// <summary>
/// Noeud de l'arbre de configuration.
/// </summary>
public interface ITreeNode
{
    /// <summary>
    /// Identifiant du noeud.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Nom technique du noeud.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Nom affiché du noeud.
    /// </summary>
    LocalizableString DisplayName { get; }

    /// <summary>
    /// Rôles dont l'un est requis pour accéder au noeud.
    /// </summary>
    IReadOnlyCollection<string> AccessRequiredRoles { get; }
}
