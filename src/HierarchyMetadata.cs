/*
 * Describes which child types may sit under a given type in a hierarchy, each child with an
 * optional folder display name. Items starts empty and is filled by the hierarchy builder.
 */
namespace Lordetro.Em2s.Configuration.Services
{
    internal class HierarchyMetadata
    {
        public HierarchyMetadata(Type type)
        {
            this.Type = type;
            this.Items = new System.Collections.ObjectModel.Collection<ChildTypeHierarchyMetadata>();
        }

        public Type Type { get; private set; }

        public System.Collections.ObjectModel.Collection<ChildTypeHierarchyMetadata> Items { get; }

        internal class ChildTypeHierarchyMetadata
        {
            public Type Type { get; set; }

            /// <summary>
            /// The setter is internal, limiting assignment to this assembly.
            /// </summary>
            public FendaVia.Em2s.LocalizableString? FolderDisplayName { get; internal set; }
        }
    }
}
