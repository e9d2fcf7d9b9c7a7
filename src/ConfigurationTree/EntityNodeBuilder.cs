namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree;

using System;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

/// <summary>
/// Constructeur fluide d'un <see cref="EntityNode"/>.
/// </summary>
public class EntityNodeBuilder : TreeNodeBuilder<EntityNode, EntityNodeBuilder>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EntityNodeBuilder"/> class for a new node.
    /// </summary>
    public EntityNodeBuilder()
        : base(new EntityNode())
    {
    }

    /// <summary>Fixe le nom complet du type de l'entité.</summary>
    /// <param name="typeName">nom complet du type (contrat de données).</param>
    /// <returns>le constructeur.</returns>
    public EntityNodeBuilder WithTypeName(string? typeName)
    {
        this.Node.TypeName = typeName;
        return this;
    }

    /// <summary>Fixe le nom complet de l'entité.</summary>
    /// <param name="fullName">nom complet.</param>
    /// <returns>le constructeur.</returns>
    public EntityNodeBuilder WithFullName(string? fullName)
    {
        this.Node.FullName = fullName;
        return this;
    }

    /// <summary>Fixe le mnémonique de l'entité.</summary>
    /// <param name="mnemonic">mnémonique.</param>
    /// <returns>le constructeur.</returns>
    public EntityNodeBuilder WithMnemonic(string? mnemonic)
    {
        this.Node.Mnemonic = mnemonic;
        return this;
    }

    /// <summary>Fixe l'entité propriétaire d'une entité incorporée.</summary>
    /// <param name="ownerId">identifiant du propriétaire.</param>
    /// <returns>le constructeur.</returns>
    public EntityNodeBuilder WithOwnerId(Guid? ownerId)
    {
        this.Node.OwnerId = ownerId;
        return this;
    }

    /// <summary>Autorise ou non la création d'entités sous ce noeud.</summary>
    /// <param name="allow">vrai pour autoriser.</param>
    /// <returns>le constructeur.</returns>
    public EntityNodeBuilder AllowEntityCreation(bool allow)
    {
        this.Node.AllowEntityCreation = allow;
        return this;
    }

    /// <summary>Autorise ou non la suppression des entités sous ce noeud.</summary>
    /// <param name="allow">vrai pour autoriser.</param>
    /// <returns>le constructeur.</returns>
    public EntityNodeBuilder AllowEntityDeletion(bool allow)
    {
        this.Node.AllowEntityDeletion = allow;
        return this;
    }
}
