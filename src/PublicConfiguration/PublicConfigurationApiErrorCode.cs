/*
 * Holds fixed string error codes, all in upper snake case, for failures involving entity types,
 * names, parents, ids and deletion.
 */
namespace Lordetro.Em2s.Configuration.Services.PublicConfiguration
{
    public static class PublicConfigurationApiErrorCode
    {
        /// <summary>
        /// Because these are const, callers compile each value into their own code, so changing a
        /// string means recompiling every assembly that uses it.
        /// </summary>
        public const string EntityTypeNameCollision = "ENTITY_TYPE_NAME_COLLISION";
        public const string EntityTypeMissing = "ENTITY_TYPE_MISSING";
        public const string EntityNameMissing = "ENTITY_NAME_MISSING";
        public const string EntityTypeNotFound = "ENTITY_TYPE_NOT_FOUND";
        public const string InvalidParent = "INVALID_PARENT";
        public const string ParentNotFound = "PARENT_NOT_FOUND";
        public const string ParentTypeNotFound = "PARENT_TYPE_NOT_FOUND";
        public const string InvalidEntityId = "INVALID_ENTITY_ID";
        public const string EntityNotFound = "ENTITY_NOT_FOUND";
        public const string DependentEntitiesPreventDeletion = "DEPENDENT_ENTITIES_PREVENT_DELETION";
    }
}
