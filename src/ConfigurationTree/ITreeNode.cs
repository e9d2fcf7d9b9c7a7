namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

using System.Collections.Generic;

/// <summary>
/// Noeud de l'arbre de configuration, vu par le contrôle d'accès.
/// </summary>
public interface ITreeNode
{
    /// <summary>
    /// Rôles dont l'un est requis pour accéder au noeud.
    /// </summary>
    IReadOnlyCollection<string> AccessRequiredRoles { get; }
}
