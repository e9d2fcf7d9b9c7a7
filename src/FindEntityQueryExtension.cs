/*
 * Builds entity search criteria from a FindEntityQuery, either for one entity id or for keyword
 * matches on a named property. Both paths start from a base criteria holding the query's version
 * and type filter.
 */
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services
{
    internal static class FindEntityQueryExtension
    {
        public static EntityCriteria? ToCriteriaByEntityId(this FindEntityQuery findEntityQuery, Guid entityId)
        {
            var criteria = InitializeBaseCriteria(findEntityQuery);
            criteria.EntityId = entityId;
            return criteria;
        }

        public static EntityCriteria? ToCriteriaByProperty(this FindEntityQuery findEntityQuery, string propertyName)
        {
            EntityCriteria? criteria = InitializeBaseCriteria(findEntityQuery);

            AddCriteriaForProperty(criteria, propertyName, findEntityQuery.Keywords);
            return criteria;
        }

        /// <summary>
        /// Each keyword adds its own Contains criterion on the same property.
        /// </summary>
        private static void AddCriteriaForProperty(EntityCriteria criteria, string propertyName, string keywords)
        {
            // Without keywords, the criteria filter only by version and types.
            if (string.IsNullOrWhiteSpace(keywords))
            {
                return;
            }

            // The invariant culture's list separator is a comma, so "pump, valve,," yields the
            // trimmed keywords "pump" and "valve". Empty pieces between separators are dropped.
            foreach (string keyword in keywords.Split(new[] { System.Globalization.CultureInfo.InvariantCulture.TextInfo.ListSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                criteria.Properties.Add(new EntityPropertyCriteria(
                    propertyName,
                    EntityPropertyOperatorCriteria.Contains,
                    keyword.Trim()));
            }
        }

        private static EntityCriteria? InitializeBaseCriteria(FindEntityQuery? findEntityQuery)
        {
            if (findEntityQuery == null)
            {
                return null;
            }

            var criteria = new EntityCriteria { VersionId = findEntityQuery.VersionId };
            // A null or empty Types array falls back to EntityBase, the broadest entity type.
            if (findEntityQuery.Types is { Length: > 0 })
            {
                criteria.Types.AddRange(findEntityQuery.Types);
            }
            else
            {
                criteria.Types.Add(typeof(EntityBase));
            }

            return criteria;
        }
    }
}
