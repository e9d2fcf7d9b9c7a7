namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

using System;

/// <summary>
/// Noeud qui regroupe des entités d'un type: dossier issu d'une règle de hiérarchie, ou point d'entrée vers
/// les entités de premier niveau de ce type.
/// </summary>
public class EntityContainerNode : ContainerTreeNode
{
    /// <summary>
    /// Type des entités regroupées.
    /// </summary>
    public Type? EntityType { get; internal set; }

    /// <summary>
    /// Copie le noeud dans un constructeur: les enfants restent les mêmes instances.
    /// </summary>
    /// <returns>constructeur de la copie.</returns>
    public EntityContainerNodeBuilder Clone()
    {
        return new EntityContainerNodeBuilder((EntityContainerNode)this.CloneNode());
    }
}
