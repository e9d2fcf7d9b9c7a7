/*
 * Holds everything the configurator client reads in one response: type, form, hierarchy and
 * mass-edit metadata, drop-down list types, and the read-only and multi-user flags.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    public class ConfigurationSettings
    {
        public ClientObjectType[] MetaData { get; set; }
        public IReadOnlyList<ClientFormMetadata> FormMetada { get; set; }
        public IReadOnlyList<ClientFormHierarchyRules> FormHierarchyMetadata { get; set; }
        public MassEditConfiguration MassEditionConfiguration { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// The internal setter limits assignment to this assembly.
        /// </summary>
        public IReadOnlyList<string> DropDownListTypes { get; internal set; }
        public bool IsMultiUserEnabled { get; set; }
    }
}
