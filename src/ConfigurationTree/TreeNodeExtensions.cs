namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree;

using System;
using System.Linq;
using FendaVia.Em2s;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

/// <summary>
/// Méthodes d'extension pour les noeuds d'arbre.
/// </summary>
public static class TreeNodeExtensions
{
    /// <summary>Indique si le noeud peut être accédé par l'un des rôles utilisateur spécifiés.</summary>
    /// <param name="node">noeud.</param>
    /// <param name="userRoles">rôles de l'utilisateur.</param>
    /// <returns>vrai si le noeud peut être accédé, faux dans le cas contraire.</returns>
    public static bool CanAccess(this ITreeNode node, params string[] userRoles)
    {
        ValidationHelper.IsNotNull(node, "node");
        // Null entries are refused. An empty role list is allowed but always yields false.
        ValidationHelper.IsTrue<ArgumentException>(userRoles.All(role => role != null), null);
        // Role names are compared ignoring case. A node with no required roles cannot be opened by
        // anyone. One shared role is enough.
        return node.AccessRequiredRoles.Intersect(userRoles, StringComparer.InvariantCultureIgnoreCase).Any();
    }
}
