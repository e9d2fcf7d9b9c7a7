/*
 * Converts collected hierarchy metadata into client hierarchy rules. Each CLR type is translated
 * into its data-contract name through the model metadata.
 */
using System.Configuration;
using FendaVia.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Services
{
    internal static class HierarchyMetadataExtensions
    {
        internal static List<ClientFormHierarchyRules> ToClient(this IEnumerable<HierarchyMetadata>? formHierarchyMetadata, IModelMetadata modelMetadata)
        {
            List<ClientFormHierarchyRules> rules = [];
            // A null input yields an empty list rather than an error.
            if (formHierarchyMetadata == null)
            {
                return rules;
            }

            foreach (var item in formHierarchyMetadata)
            {
                List<string> allowedChildrenTypes = [];
                foreach (var allowedType in item.Items)
                {
                    // SingleOrDefault also throws if two registered types share this CLR type.
                    var allowedTypeMetadata = modelMetadata.Types.SingleOrDefault(t => t.ClrType == allowedType.Type);
                    if (allowedTypeMetadata == null)
                    {
                        // An unregistered child type fails the whole conversion, and the message
                        // names the type so it can be registered.
                        throw new ConfigurationErrorsException(allowedType.Type.FullName + " is not registered. Register it in the method `OnInitialize` in the specific module");
                    }

                    // Children keep the order in which they were added to Items.
                    allowedChildrenTypes.Add(allowedTypeMetadata.DataContractFullName);
                }

                // The parent type is looked up only after all its children resolve, with the same
                // registration rule.
                var typeMetadata = modelMetadata.Types.SingleOrDefault(t => t.ClrType == item.Type);
                if (typeMetadata == null)
                {
                    throw new ConfigurationErrorsException(item.Type.FullName + " is not registered");
                }

                rules.Add(new ClientFormHierarchyRules(allowedChildrenTypes, typeMetadata.DataContractFullName));
            }

            return rules;
        }
    }
}
