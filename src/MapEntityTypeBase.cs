/*
 * Shared shape of map entity type DTOs; the category has no setter and stays null unless a
 * subclass overrides it.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    public abstract class MapEntityTypeBase
    {
        public string DataContractFullName { get; set; }

        public string TypeName { get; set; }

        public string DisplayName { get; set; }

        public string CssIconClass { get; set; }

        public virtual string MapEntityCategory { get; }
    }
}
