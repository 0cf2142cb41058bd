/*
 * Holds key-name constants for catalog maps, entities, projects and tasks. Each of the seven
 * values is the same text as its constant's name.
 */
namespace SYNEVAN.FenraDex.Commands
{
    public static class Name
    {
        public const string CATALOG_MAP_ID_KEY = "CATALOG_MAP_ID_KEY";
        public const string CATALOG_MAP_NAME_FIELD = "CATALOG_MAP_NAME_FIELD";
        public const string ENTITY_FILE_TITLE = "ENTITY_FILE_TITLE";
        public const string ENTITY_ID = "ENTITY_ID";
        public const string ENTITY_ID_LIST_KEY = "ENTITY_ID_LIST_KEY";
        public const string PROJECT_ID_KEY = "PROJECT_ID_KEY";
        public const string TASK_ID_KEY = "TASK_ID_KEY";
    }
}
