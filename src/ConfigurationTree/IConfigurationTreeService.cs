namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree;

using System;
using System.Collections.Generic;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

/// <summary>
/// Service de l'arbre de configuration: noeuds racines configurés, noeuds d'entités, recherche, règles de
/// hiérarchie et icônes des types d'entités.
/// </summary>
public interface IConfigurationTreeService
{
    /// <summary>
    /// Ajoute un noeud conteneur à la racine ou sous un conteneur déjà ajouté.
    /// </summary>
    /// <param name="node">noeud à ajouter.</param>
    /// <param name="parentNodeId">identifiant du conteneur parent; null pour la racine.</param>
    /// <param name="insertIndex">position d'insertion; null pour la fin.</param>
    void AddNode(ContainerTreeNode node, Guid? parentNodeId = null, int? insertIndex = null);

    /// <summary>
    /// Renvoie les noeuds des entités demandées (enfants d'un parent avec dossiers, incorporées, attachées et
    /// séries temporelles référencées; ou entités de premier niveau).
    /// </summary>
    /// <param name="query">requête.</param>
    /// <returns>les noeuds.</returns>
    IReadOnlyList<TreeNode> GetEntityNodes(EntityNodeQuery query);

    /// <summary>
    /// Renvoie les noeuds des entités trouvées par identifiant, nom, description ou mnémonique.
    /// </summary>
    /// <param name="query">requête.</param>
    /// <returns>les noeuds.</returns>
    IReadOnlyList<TreeNode> FindEntityNodes(FindEntityQuery query);

    /// <summary>
    /// Renvoie les noeuds racines accessibles à l'un des rôles donnés.
    /// </summary>
    /// <param name="userRoles">rôles de l'utilisateur.</param>
    /// <returns>les noeuds racines.</returns>
    IReadOnlyList<TreeNode> GetRootNodes(params string[] userRoles);

    /// <summary>
    /// Exporte les règles de hiérarchie pour le client.
    /// </summary>
    /// <returns>les règles.</returns>
    List<ClientFormHierarchyRules> ExportHierarchyRules();

    /// <summary>
    /// Renvoie le constructeur des règles de hiérarchie d'un type parent.
    /// </summary>
    /// <typeparam name="T">type parent.</typeparam>
    /// <returns>le constructeur.</returns>
    HierarchyMetadataBuilder<T> HierarchyForType<T>()
        where T : class;

    /// <summary>
    /// Renvoie les types enfants autorisés sous un type parent, types dérivés compris.
    /// </summary>
    /// <param name="parentType">type parent.</param>
    /// <returns>les types autorisés.</returns>
    IReadOnlyCollection<Type> GetAllowedChildrenTypes(Type parentType);

    /// <summary>
    /// Enregistre la classe CSS de l'icône d'un type d'entités.
    /// </summary>
    /// <param name="entityType">type d'entité.</param>
    /// <param name="cssClass">classe CSS.</param>
    void RegisterIconCssClass(Type entityType, string cssClass);
}
