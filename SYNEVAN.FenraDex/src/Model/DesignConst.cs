/*
 * Collects string keys for column, dataset, data, detail, option and prefix settings, and each
 * constant's value is exactly its own name, so a key can be recognised from its text alone.
 */
namespace SYNEVAN.FenraDex.Model
{
    public static class DesignConst
    {
        /// <summary>
        /// Being const, each value is copied into calling code when that code is compiled, so a
        /// change here reaches only callers that are rebuilt.
        /// </summary>
        public const string COLUMN_MASTERCOLUMNS = "COLUMN_MASTERCOLUMNS";
        public const string DATASET_FILEPATH = "DATASET_FILEPATH";
        public const string DATASET_ICON = "DATASET_ICON";
        public const string DATASET_ISFOLDER = "DATASET_ISFOLDER";
        public const string DATASET_LOADED = "DATASET_LOADED";
        public const string DATASET_PATH = "DATASET_PATH";
        public const string DATASET_SORT = "DATASET_SORT";
        public const string DATASET_UPDATED = "DATASET_UPDATED";
        /// <summary>
        /// The DATA_ keys start here, and because DATASET_ also begins with DATA, a text search for
        /// DATA_ also finds the DATASET_ keys above.
        /// </summary>
        public const string DATA_FK = "DATA_FK";
        public const string DATA_NAME = "DATA_NAME";
        public const string DATA_NODEPERM = "DATA_NODEPERM";
        public const string DATA_OPTIONS = "DATA_OPTIONS";
        public const string DATA_PERM = "DATA_PERM";
        public const string DATA_PK = "DATA_PK";
        public const string DATA_SOURCE = "DATA_SOURCE";
        public const string DATA_SYS_DATAVIEW = "DATA_SYS_DATAVIEW";
        public const string DATA_TAG = "DATA_TAG";
        public const string DATA_TYPE = "DATA_TYPE";
        public const string DATA_URL = "DATA_URL";
        public const string DATA_VIEWPIC = "DATA_VIEWPIC";
        public const string DETAIL_PROPERTIES_ARCH_FOLDER = "DETAIL_PROPERTIES_ARCH_FOLDER";
        /// <summary>
        /// The value keeps exactly the same spelling as the name, so any lookup by text must use
        /// this spelling.
        /// </summary>
        public const string DETAIL_PROPERTIES_FORLDER = "DETAIL_PROPERTIES_FORLDER";
        /// <summary>
        /// The OPTION_ keys follow; two of them differ only by a trailing _2 and are separate keys.
        /// </summary>
        public const string OPTION_ADVSEARCHDATAID = "OPTION_ADVSEARCHDATAID";
        public const string OPTION_ARCH_BORROW_MODEL = "OPTION_ARCH_BORROW_MODEL";
        public const string OPTION_ARCH_BORROW_MODEL_2 = "OPTION_ARCH_BORROW_MODEL_2";
        public const string OPTION_FIELD_DATAID = "OPTION_FIELD_DATAID";
        public const string OPTION_FIELD_ICON = "OPTION_FIELD_ICON";
        public const string OPTION_FIELD_ID = "OPTION_FIELD_ID";
        public const string OPTION_FIELD_NAME = "OPTION_FIELD_NAME";
        public const string OPTION_FIELD_NODEPERM = "OPTION_FIELD_NODEPERM";
        public const string OPTION_FIELD_PARENTID = "OPTION_FIELD_PARENTID";
        public const string OPTION_FIELD_PERM = "OPTION_FIELD_PERM";
        public const string OPTION_SEARCHDATAID = "OPTION_SEARCHDATAID";
        public const string OPTION_UI = "OPTION_UI";
        /// <summary>
        /// PREFIX_FILE and PREFIX_LINK are keys like the rest: their values are their names, not
        /// prefix texts.
        /// </summary>
        public const string PREFIX_FILE = "PREFIX_FILE";
        public const string PREFIX_LINK = "PREFIX_LINK";
    }
}
