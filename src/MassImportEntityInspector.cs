/*
 * Builds the mapping tree that a mass import starts from by walking a live entity through model
 * metadata. Scalar-like properties become input leaves. Embedded entity references, supported
 * arrays of complex items and other non-null objects become branches whose children are built by
 * the same recursion. Because the tree follows current values, a null nested object or an empty
 * array contributes no leaves.
 */
#nullable enable
namespace Lordetro.Em2s.Configuration.Services
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using FendaVia.Em2s;
    using FendaVia.Em2s.Metadata;
    using Lordetro;

    [DataContract(Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    public sealed class MassImportEntityInspector
    {
        /// <summary>
        /// Matched against CLR property names and applied only when the visited object is an
        /// entity, so nested plain objects keep properties with these names.
        /// </summary>
        private static readonly ISet<string> ExcludedEntityFields = new HashSet<string>()
        {
            nameof(IEntityBase.Id),
            nameof(IEntityBase.Parent),
            nameof(IEntityBase.VersionId),
            nameof(IEntityBase.AttachedProperties),
            nameof(IEntityBase.AttachedSettings)
        };

        private readonly IModelMetadata modelMetadata;

        /// <summary>
        /// Private: the only entry point is Inspect, which builds one inspector per call.
        /// </summary>
        private MassImportEntityInspector(IModelMetadata modelMetadata)
        {
            this.modelMetadata = modelMetadata;
        }

        public static MassImportEntityFieldMapping[] Inspect(IModelMetadata modelMetadata, IEntityBase entity)
        {
            ArgumentValidation.IsNotNull(modelMetadata, nameof(modelMetadata));
            ArgumentValidation.IsNotNull(entity, nameof(entity));
            var inspector = new MassImportEntityInspector(modelMetadata);
            // Visit is a lazy iterator; ToArray here and in each recursive call forces the whole
            // tree to be built at once.
            return inspector.Visit(entity).ToArray();
        }

        private IEnumerable<MassImportEntityFieldMapping> Visit(object value)
        {
            var type = value.GetType();
            var isEntity = typeof(IEntityBase).IsAssignableFrom(type);
            // Drops properties without a data member name, the excluded entity fields and
            // enum-typed properties, so enums are never offered as inputs.
            var properties = this.modelMetadata.GetTypeMetadata(value.GetType()).Properties
                .Where(p => !string.IsNullOrWhiteSpace(p.DataMemberName) && (!isEntity || !ExcludedEntityFields.Contains(p.Name)) && !p.Type.ClrType.IsEnum)
                .ToList();

            foreach (var property in properties)
            {
                var instance = property.GetValue(value);

                // Primitive, string, TimeSpan, decimal and DateTime properties become input leaves
                // whatever their current value.
                if (Checker.IsBindableProperty(this.ExtractTypeToCheck(property)))
                {
                    yield return new MassImportEntityFieldMapping(property)
                    {
                        IsInput = true
                    };
                }
                else if (instance is { })
                {
                    // Only embedded references with a loaded instance are expanded; other
                    // references produce no mapping at all.
                    if (property.IsEntityReference)
                    {
                        var entityReference = (IEntityReference)instance;
                        if (entityReference.Instance is { } && entityReference.IsEmbedded)
                        {
                            yield return new MassImportEntityFieldMapping(property)
                            {
                                IsInput = false,
                                Children = this.Visit(entityReference.Instance).ToArray()
                            };
                        }
                    }
                    else if (Checker.IsCollection(instance.GetType()))
                    {
                        // Collections whose element type is not supported produce no mapping.
                        if (Checker.IsSupportedArrayType(instance.GetType()))
                        {
                            var i = 0;
                            var itemMappings = new List<MassImportEntityFieldMapping>();
                            foreach (var item in (IEnumerable)instance)
                            {
                                // Null items get no mapping but still advance the counter: for [a,
                                // null, b], mappings carry indexes 0 and 2.
                                if (item is { })
                                {
                                    itemMappings.Add(new MassImportEntityFieldMapping(property, i)
                                    {
                                        IsInput = false,
                                        Children = this.Visit(item).ToArray()
                                    });
                                }
                                i++;
                            }
                            // Wraps the per-item mappings under one node for the collection
                            // property itself.
                            yield return new MassImportEntityFieldMapping(property)
                            {
                                IsInput = false,
                                Children = itemMappings.ToArray()
                            };
                        }
                    }
                    else
                    {
                        // Any other non-null object is treated as a nested object and its
                        // properties are visited.
                        yield return new MassImportEntityFieldMapping(property)
                        {
                            IsInput = false,
                            Children = this.Visit(instance).ToArray()
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Unwraps Nullable&lt;T&gt;, so an int? property is checked as int and becomes an input
        /// leaf.
        /// </summary>
        private Type ExtractTypeToCheck(PropertyMetadata property)
        {
            var propertyType = Nullable.GetUnderlyingType(property.Type.ClrType);
            return propertyType ?? property.Type.ClrType;
        }

        private static class Checker
        {
            /// <summary>
            /// Decimal and DateTime are not primitive, so they are named here.
            /// </summary>
            public static bool IsBindableProperty(Type type)
            {
                // Primitives cover bool, char and the built-in integral and floating-point types.
                if (type.IsPrimitive)
                {
                    return true;
                }
                if (type == typeof(string))
                {
                    return true;
                }
                if (type == typeof(TimeSpan) || type == typeof(decimal) || type == typeof(DateTime))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Any IEnumerable counts, arrays included; strings never reach this check because
            /// string properties are already bindable.
            /// </summary>
            public static bool IsCollection(Type type)
            {
                if (type.IsArray)
                {
                    return true;
                }
                if (typeof(IEnumerable).IsAssignableFrom(type))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// For arrays the element type decides. Complex elements are accepted, while primitive,
            /// string, enum and TimeSpan elements are rejected, so Item[] is expanded and int[] is
            /// not.
            /// </summary>
            public static bool IsSupportedArrayType(Type type)
            {
                Type? elementType = null;

                if (type.IsArray)
                {
                    elementType = type.GetElementType();
                }
                else if (typeof(IEnumerable<>).IsAssignableFrom(type))
                {
                    elementType = type.GetGenericArguments().First();
                }

                if (elementType is null)
                {
                    return false;
                }

                if (elementType.IsPrimitive)
                {
                    return false;
                }
                if (elementType == typeof(string))
                {
                    return false;
                }
                if (elementType.IsEnum)
                {
                    return false;
                }
                if (elementType == typeof(TimeSpan))
                {
                    return false;
                }
                return true;
            }
        }
    }
}
