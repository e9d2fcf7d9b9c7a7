/*
 * Converts configuration tree nodes to flat TreeNodeDto objects and back, recursing through their
 * children. ToDto copies the common fields, then switches on the concrete node class to set Kind
 * and the fields for that kind. ToPoco switches on Kind to choose a builder, fills the common
 * fields through Fill, adds the fields for that kind, builds the node and then attaches the
 * converted children. An entity container's type is sent as a string and resolved by ResolveType.
 * Unknown kinds throw ArgumentException in both directions.
 */
namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree.Serialization;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree.Abstraction;

/// <summary>
/// Traduit les noeuds d'arbre en <see cref="TreeNodeDto"/> et inversement.
/// </summary>
public static class TreeNodeTranslator
{
    /// <summary>
    /// Traduit des noeuds, enfants compris.
    /// </summary>
    /// <param name="nodes">noeuds.</param>
    /// <returns>les DTO, dans le même ordre.</returns>
    public static TreeNodeDto[] ToDto(IEnumerable<TreeNode> nodes)
    {
        ValidationHelper.IsNotNull(nodes, "nodes");
        // Each node is converted recursively, so the result keeps the input order and holds whole
        // subtrees.
        return nodes.Select(n => ToDto(n)).ToArray();
    }

    /// <summary>
    /// Traduit un noeud, enfants compris.
    /// </summary>
    /// <param name="node">noeud.</param>
    /// <returns>le DTO.</returns>
    public static TreeNodeDto ToDto(TreeNode node)
    {
        ValidationHelper.IsNotNull(node, "node");
        // DisplayName falls back to Name when the node has none. Children are converted before the
        // kind is known. The role and command lists are copied into new arrays.
        var dto = new TreeNodeDto
        {
            Id = node.Id,
            Name = node.Name,
            DisplayName = node.DisplayName is null ? node.Name : (string)node.DisplayName,
            Description = node.Description,
            IconCssClass = node.IconCssClass,
            LoadOnDemandChildren = node.LoadOnDemandChildren,
            IsDraggable = node.IsDraggable,
            CanBeDeleted = node.CanBeDeleted,
            AccessRequiredRoles = node.AccessRequiredRoles.ToArray(),
            CommandIdentifiers = node.CommandIdentifiers.ToArray(),
            Children = ToDto(node.Children),
        };

        // Child command identifiers exist only on ContainerTreeNode classes. ToPoco restores them
        // for the EntityContainer and NodeContainer kinds and turns a missing array into an empty
        // one.
        if (node is ContainerTreeNode container)
        {
            dto.ChildrenCommandIdentifiers = container.ChildrenCommandIdentifiers.ToArray();
        }

        // The first matching case sets Kind. A node class not listed here throws instead of
        // producing a DTO with no Kind.
        switch (node)
        {
            case EntityNode entityNode:
                dto.Kind = TreeNodeKind.Entity;
                dto.TypeName = entityNode.TypeName;
                dto.FullName = entityNode.FullName;
                dto.Mnemonic = entityNode.Mnemonic;
                dto.OwnerId = entityNode.OwnerId;
                dto.AllowEntityCreation = entityNode.AllowEntityCreation;
                dto.AllowEntityDeletion = entityNode.AllowEntityDeletion;
                break;
            // A container without an entity type keeps EntityType null, and ResolveType turns null
            // back into no type, so the value survives a round trip.
            case EntityContainerNode entityContainerNode:
                dto.Kind = TreeNodeKind.EntityContainer;
                // A type that is no data contract is named by its CLR full name, which ToPoco also resolves.
                dto.EntityType = entityContainerNode.EntityType is null
                    ? null
                    : MetadataHelper.GetDataContractFullName(entityContainerNode.EntityType) ?? entityContainerNode.EntityType.FullName;
                break;
            case NodeContainerNode:
                dto.Kind = TreeNodeKind.NodeContainer;
                break;
            default:
                throw new ArgumentException("Unknown tree node kind: " + node.GetType().FullName, nameof(node));
        }

        return dto;
    }

    /// <summary>
    /// Reconstruit des noeuds, enfants compris. Un tableau null donne aucun noeud.
    /// </summary>
    /// <param name="dtos">DTO.</param>
    /// <returns>les noeuds, dans le même ordre.</returns>
    public static TreeNode[] ToPoco(IEnumerable<TreeNodeDto>? dtos)
    {
        // A null collection yields an empty array, and null elements are skipped. For example, [a,
        // null, b] gives two nodes, a and b, so positions can shift.
        return dtos?.Where(d => d is not null).Select(d => ToPoco(d)).ToArray() ?? [];
    }

    /// <summary>
    /// Reconstruit un noeud, enfants compris.
    /// </summary>
    /// <param name="dto">DTO.</param>
    /// <returns>le noeud.</returns>
    public static TreeNode ToPoco(TreeNodeDto dto)
    {
        ValidationHelper.IsNotNull(dto, "dto");
        // Fill runs first and returns the concrete builder, so the With calls for each kind can
        // chain after it. For an EntityContainer, an entity type name that cannot be resolved
        // throws here.
        TreeNode node = dto.Kind switch
        {
            TreeNodeKind.Entity => Fill(EntityNode.Create(), dto)
                .WithTypeName(dto.TypeName)
                .WithFullName(dto.FullName)
                .WithMnemonic(dto.Mnemonic)
                .WithOwnerId(dto.OwnerId)
                .AllowEntityCreation(dto.AllowEntityCreation)
                .AllowEntityDeletion(dto.AllowEntityDeletion)
                .Build(),
            TreeNodeKind.EntityContainer => Fill(new EntityContainerNodeBuilder(), dto)
                .WithEntityType(ResolveType(dto.EntityType))
                .WithChildrenCommandIdentifiers(dto.ChildrenCommandIdentifiers ?? [])
                .Build(),
            TreeNodeKind.NodeContainer => Fill(new NodeContainerNodeBuilder(), dto)
                .WithChildrenCommandIdentifiers(dto.ChildrenCommandIdentifiers ?? [])
                .Build(),
            _ => throw new ArgumentException("Unknown tree node kind: " + dto.Kind, nameof(dto)),
        };

        // Children are attached after Build, converted through the same null-tolerant overload, so
        // a DTO with null Children gets no children.
        node.SetChildren(ToPoco(dto.Children));
        return node;
    }

    /// <summary>
    /// Both generic parameters let Fill return the exact builder type. The cast at the end holds
    /// because each caller passes a builder of its own TBuilder type.
    /// </summary>
    private static TBuilder Fill<TNode, TBuilder>(TreeNodeBuilder<TNode, TBuilder> builder, TreeNodeDto dto)
        where TNode : TreeNode
        where TBuilder : TreeNodeBuilder<TNode, TBuilder>
    {
        // A DTO without id keeps the new id the builder gave the node.
        if (dto.Id != Guid.Empty)
        {
            builder.WithId(dto.Id);
        }

        // Name falls back to DisplayName, the reverse of ToDto's fallback. A DTO with only
        // DisplayName "Pumps" gets Name "Pumps". Null role arrays become empty.
        builder
            .WithName(dto.Name ?? dto.DisplayName)
            .WithDescription(dto.Description)
            .WithIconCssClass(dto.IconCssClass)
            .WithLoadOnDemandChildren(dto.LoadOnDemandChildren)
            .WithIsDraggable(dto.IsDraggable)
            .WithCanBeDeleted(dto.CanBeDeleted)
            .WithAccessRequiredRoles(dto.AccessRequiredRoles ?? []);
        // Because ToDto writes Name into an empty DisplayName, a node without a display name comes
        // back from a round trip with an explicit display name equal to its Name.
        if (dto.DisplayName is not null)
        {
            builder.WithDisplayName(LocalizableString.FromString(dto.DisplayName));
        }

        // Command identifiers are added one at a time in DTO order, and a null array adds none.
        foreach (var commandIdentifier in dto.CommandIdentifiers ?? [])
        {
            builder.WithCommandIdentifier(commandIdentifier);
        }

        return (TBuilder)builder;
    }

    /// <summary>
    /// Retrouve un type par nom de contrat de données, nom complet CLR ou nom qualifié d'assembly.
    /// </summary>
    private static Type? ResolveType(string? typeName)
    {
        // A null or blank name means the container has no entity type, not an error.
        if (string.IsNullOrWhiteSpace(typeName))
        {
            return null;
        }

        // Type.GetType is tried first for CLR and assembly-qualified names, and then loaded
        // assemblies are scanned. A name found by neither throws ArgumentException naming the
        // value.
        return Type.GetType(typeName, false) ?? FindLoadedType(typeName)
            ?? throw new ArgumentException("Unknown entity type: " + typeName, nameof(typeName));
    }

    private static Type? FindLoadedType(string typeName)
    {
        // Only assemblies already loaded are searched, dynamic ones excepted. The first match in
        // load order wins when two assemblies share a name.
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
        {
            Type?[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                // When some types fail to load, the exception still lists the ones that did, with
                // nulls for the failures, which the match below filters out.
                types = exception.Types;
            }

            // A type matches on its CLR full name or its data contract full name, the two forms
            // ToDto can write.
            var match = types.FirstOrDefault(t => t is not null
                && (t.FullName == typeName || MetadataHelper.GetDataContractFullName(t) == typeName));
            if (match is not null)
            {
                return match;
            }
        }

        return null;
    }
}
