using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// Declares which types are allowed as children of <typeparamref name="T" /> in the configuration tree.
    /// </summary>
    /// <typeparam name="T">The parent type.</typeparam>
    public abstract class HierarchyMetadataBuilder<T>
        where T : class
    {
        /// <summary>
        /// Allows the given type as a child of <typeparamref name="T" />.
        /// </summary>
        /// <param name="t">The child type.</param>
        /// <returns>This builder.</returns>
        public abstract HierarchyMetadataBuilder<T> AddChildInHierarchy(Type t);

        /// <summary>
        /// Allows the given type as a child of <typeparamref name="T" />, shown under a folder of the given name.
        /// </summary>
        /// <param name="t">The child type.</param>
        /// <param name="folderDisplayName">The folder name, or null for no folder.</param>
        /// <returns>This builder.</returns>
        public abstract HierarchyMetadataBuilder<T> AddChildInHierarchyAsFolder(Type t, LocalizableString? folderDisplayName);

        /// <summary>
        /// Allows <typeparamref name="TChild" /> as a child of <typeparamref name="T" />.
        /// </summary>
        /// <typeparam name="TChild">The child type.</typeparam>
        /// <returns>This builder.</returns>
        public HierarchyMetadataBuilder<T> AddChildInHierarchy<TChild>()
            where TChild : class
        {
            return this.AddChildInHierarchy(typeof(TChild));
        }

        /// <summary>
        /// Allows <typeparamref name="TChild" /> as a child of <typeparamref name="T" />, under a folder.
        /// </summary>
        /// <typeparam name="TChild">The child type.</typeparam>
        /// <param name="folderDisplayName">The folder name.</param>
        /// <returns>This builder.</returns>
        public HierarchyMetadataBuilder<T> AddChildInHierarchyAsFolder<TChild>(LocalizableString? folderDisplayName)
            where TChild : class
        {
            return this.AddChildInHierarchyAsFolder(typeof(TChild), folderDisplayName);
        }
    }
}
