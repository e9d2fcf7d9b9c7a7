/*
 * Records allowed child types into a HierarchyMetadata object handed in by the caller, who reads
 * the collected rules from that same object afterwards. Both overrides return the builder so calls
 * can be chained.
 */
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services
{
    internal class CustomHierarchyMetadataBuilder<T> : HierarchyMetadataBuilder<T>
       where T : class
    {
        public CustomHierarchyMetadataBuilder(HierarchyMetadata hierarchyMetadata)
        {
            this.HierarchyMetadata = hierarchyMetadata;
        }

        internal HierarchyMetadata HierarchyMetadata { get; set; }

        /// <summary>
        /// A plain child is stored as a folder entry with no display name.
        /// </summary>
        public override HierarchyMetadataBuilder<T> AddChildInHierarchy(Type t)
        {
            this.AddChildInHierarchyAsFolder(
       t,
#pragma warning disable S1168,SA1114
       folderDisplayName: null);
#pragma warning restore S1168,SA1114
            return this;
        }

        public override HierarchyMetadataBuilder<T> AddChildInHierarchyAsFolder(Type t, LocalizableString? folderDisplayName)
        {
            ValidationHelper.IsNotNull(t, "t");
            // A type already present is skipped, so the first registration and its folder name
            // win; for example, adding type X twice keeps one entry.
            if (!this.HierarchyMetadata.Items.Any(i => i.Type.Equals(t)))
            {
                this.HierarchyMetadata.Items.Add(new HierarchyMetadata.ChildTypeHierarchyMetadata
                    {
                        Type = t,
                        FolderDisplayName = folderDisplayName,
                    });
            }

            return this;
        }
    }
}
