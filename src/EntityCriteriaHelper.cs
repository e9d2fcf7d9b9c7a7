/*
 * Turns entity criteria, which name types by data contract, into ObjectCriteria over CLR types,
 * using the model metadata to resolve the names. ConvertToObjectCriteria throws on the first
 * unknown type and relies on Single for property lookups. CheckEntityCriterias instead reports
 * every unknown property in one ArgumentException and rejects Contains on non-string properties.
 * Both methods take the same model and criteria.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Metadata;
using System.Text;

namespace Lordetro.Em2s.Configuration.Services;

internal static class EntityCriteriaHelper
{
	public static ObjectCriteria ConvertToObjectCriteria(IModelMetadata model, EntityCriteria entityCriteria)
	{
		ArgumentValidation.IsNotNull(model, nameof(model));

		// Every converted criteria ignores mapping entities.
		var objectCriteria = new ObjectCriteria
		{
			IgnoreMappingEntities = true
		};

		// Declared outside the loop so it keeps the last resolved type. Property criteria are
		// looked up only on that type: with Types ["A","B"], properties resolve against B. With no
		// types it stays null and all property criteria are dropped.
		TypeMetadataBase typeMetadata = null;
		foreach (string dataContractName in entityCriteria.Types)
		{
			typeMetadata = model.GetTypeMetadata(dataContractName);

			if (typeMetadata == null)
				throw new ArgumentException($"{dataContractName} type metadata not found.");

			// Only concrete TypeMetadata adds its own CLR type. Other TypeMetadataBase kinds
			// contribute only their derived concrete types.
			if (typeMetadata is TypeMetadata)
			{
				objectCriteria.Types.Add(typeMetadata.ClrType);
			}

			objectCriteria.Types.AddRange(typeMetadata.GetAllDerivedTypes().OfType<TypeMetadata>().Select(t => t.ClrType));
		}

		if (entityCriteria.EntityId.HasValue)
		{
			objectCriteria.ObjectIds.Add(entityCriteria.EntityId.Value);
		}

		objectCriteria.ReferenceId = entityCriteria.ReferenceId;

		if (entityCriteria.ParentCriteria != null)
		{
			objectCriteria.WithParent(entityCriteria.ParentCriteria.ParentId);
		}

        if (typeMetadata != null)
        {
            foreach (EntityPropertyCriteria entityPropertyCriteria in entityCriteria.Properties)
            {
                // Single throws if no property, or more than one, has the data member name. The
                // criteria is keyed by PropertyMetadata.Name, which maps the contract name to the
                // CLR property name.
                PropertyMetadata propertyMetadata =
                    typeMetadata.Properties.Single(p => p.DataMemberName == entityPropertyCriteria.Name);
                objectCriteria.Properties.Add(new ObjectPropertyCriteria(propertyMetadata.Name,
                    entityPropertyCriteria.Operator, entityPropertyCriteria.Value));
            }
        }

        return objectCriteria;
	}

	public static void CheckEntityCriterias(IModelMetadata model, EntityCriteria entityCriteria, string argumentName)
	{
		ArgumentValidation.IsNotNull(model, nameof(model));
		ArgumentValidation.IsNotNull(entityCriteria, nameof(entityCriteria));

		if (entityCriteria.Types.Count > 0)
        {
            foreach (string dataContractName in entityCriteria.Types)
			{
                if (model.GetTypeMetadata(dataContractName) == null)
					throw new ArgumentException("No type exists with the specified full DataContract '" + dataContractName + "'", argumentName);
			}
        }

        if (entityCriteria.Properties.Count > 0)
        {
            // Property filters need at least one type, because property names are resolved against
            // type metadata.
            if (entityCriteria.Types.Count == 0)
            {
                throw new ArgumentException(ConfigurationResourcesUI.DataContractOneTypeSpecified, argumentName);
            }
            else
            {
                // Missing properties are collected over every type and property pair so that one
                // exception lists them all. A Contains on a non-string property throws at once.
                StringBuilder errorMessage = new StringBuilder();
                foreach (var dataContractName in entityCriteria.Types)
                {
                    TypeMetadataBase typeMetadata = model.GetTypeMetadata(dataContractName);
                    ValidationHelper.IsNotNull(typeMetadata, nameof(typeMetadata));

                    foreach (EntityPropertyCriteria propertyCriteria in entityCriteria.Properties)
                    {
                        PropertyMetadata propertyMetadata =
                            typeMetadata.Properties.SingleOrDefault(p => p.DataMemberName == propertyCriteria.Name);

                        if (propertyMetadata == null)
                        {
                            // Each missing property gets one line, for example "- Code (Object
                            // type searched: X)".
                            errorMessage.AppendLine("- {0} (Object type searched: {1})",
                                propertyCriteria.Name, typeMetadata.FullName);
                        }
                        else if (propertyCriteria.Operator == EntityPropertyOperatorCriteria.Contains &&
                                 propertyMetadata.Type.ClrType != typeof(string))
                        {
                            throw new ArgumentException($"The '{propertyCriteria.Operator}' operator is not supported to query '{propertyMetadata.Type.ClrType}' types for the '{propertyCriteria.Name}' property.",
                                argumentName);
                        }
                    }
                }
                if (errorMessage.Length > 0)
                {
                    // The heading is prepended only after collection, once it is known that errors
                    // exist.
                    errorMessage.Insert(0, "Some criteria properties does not exists in some object type. The criteria properties invalid are:");
                    throw new ArgumentException(errorMessage.ToString(), argumentName);
                }
            }
        }
	}
}
