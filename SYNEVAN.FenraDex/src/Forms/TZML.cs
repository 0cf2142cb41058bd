/*
 * Holds key and column-name constants, each equal to its own name, plus two filter templates
 * composed from them. Callers fill the templates with string.Format.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class TZML
    {
        /// <summary>
        /// The BLOCK_, CONFIG_, RET_ and TITLE_BLOCK_SUFFIX_ constants are plain names; only the
        /// two FILTER_ constants are composed.
        /// </summary>
        public const string BLOCK_SHEET_COUNT = "BLOCK_SHEET_COUNT";
        public const string BLOCK_TEMPLATE = "BLOCK_TEMPLATE";
        public const string CATALOG_NO_PREFIX = "CATALOG_NO_PREFIX";
        public const string CONFIG_TYPE_COLUMN = "CONFIG_TYPE_COLUMN";
        public const string CONFIG_TYPE_TEMPLATE = "CONFIG_TYPE_TEMPLATE";
        /// <summary>
        /// Composes at compile time to RET_ATTR_NAME='{0}' AND RET_FILE_NO='{1}' AND
        /// RET_HANDLE='{2}'. string.Format fills in the attribute name, file number and handle,
        /// placing each value inside the quotes exactly as given, so any quote in a value must
        /// already be doubled.
        /// </summary>
        public const string FILTER_BLOCK_ATTR = RET_ATTR_NAME + "='{0}' AND " + RET_FILE_NO + "='{1}' AND " + RET_HANDLE + "='{2}'";
        /// <summary>
        /// The same filter without the attribute name: {0} is the file number and {1} the handle.
        /// </summary>
        public const string FILTER_BLOCK_ATTRS = RET_FILE_NO + "='{0}' AND " + RET_HANDLE + "='{1}'";
        public const string FLAG_PDF_SIGN = "FLAG_PDF_SIGN";
        /// <summary>
        /// Declared after the templates that use it; C# constants may be referenced before their
        /// declaration.
        /// </summary>
        public const string RET_ATTR_NAME = "RET_ATTR_NAME";
        public const string RET_ATTR_VALUE = "RET_ATTR_VALUE";
        public const string RET_BLOCK_NAME = "RET_BLOCK_NAME";
        public const string RET_BLOCK_TITLE = "RET_BLOCK_TITLE";
        public const string RET_BLOCK_TYPE = "RET_BLOCK_TYPE";
        public const string RET_CATALOG_URL = "RET_CATALOG_URL";
        public const string RET_CONFIG_CAPTION = "RET_CONFIG_CAPTION";
        public const string RET_CONFIG_NAME = "RET_CONFIG_NAME";
        public const string RET_CONFIG_ORDER = "RET_CONFIG_ORDER";
        public const string RET_CONFIG_ORDER_NUM = "RET_CONFIG_ORDER_NUM";
        public const string RET_CONFIG_POSITION = "RET_CONFIG_POSITION";
        public const string RET_CONFIG_TYPE = "RET_CONFIG_TYPE";
        public const string RET_CONFIG_VALUE = "RET_CONFIG_VALUE";
        public const string RET_DRAWING_NAME = "RET_DRAWING_NAME";
        public const string RET_DRAWING_NO = "RET_DRAWING_NO";
        public const string RET_FILE_GUID = "RET_FILE_GUID";
        public const string RET_FILE_INDEX = "RET_FILE_INDEX";
        public const string RET_FILE_NAME = "RET_FILE_NAME";
        public const string RET_FILE_NO = "RET_FILE_NO";
        public const string RET_FLAG_INFO = "RET_FLAG_INFO";
        public const string RET_HANDLE = "RET_HANDLE";
        public const string RET_INDEX = "RET_INDEX";
        public const string RET_INSERT_POINT = "RET_INSERT_POINT";
        public const string RET_PAGE_INFO = "RET_PAGE_INFO";
        public const string RET_SCALE = "RET_SCALE";
        public const string RET_SHEET_CONTENT = "RET_SHEET_CONTENT";
        public const string RET_SHEET_NAME = "RET_SHEET_NAME";
        public const string RET_SHEET_NAME_MULTILINE = "RET_SHEET_NAME_MULTILINE";
        public const string RET_SHEET_NAME_SUFFIX = "RET_SHEET_NAME_SUFFIX";
        public const string RET_SHEET_NO = "RET_SHEET_NO";
        public const string RET_SHEET_ORDER = "RET_SHEET_ORDER";
        public const string RET_SHEET_PAGE_INFO = "RET_SHEET_PAGE_INFO";
        public const string RET_SPEC_NAME = "RET_SPEC_NAME";
        public const string RET_TZML_ORDER = "RET_TZML_ORDER";
        public const string RET_VALUE = "RET_VALUE";
        public const string TITLE_BLOCK_SUFFIX_1 = "TITLE_BLOCK_SUFFIX_1";
        public const string TITLE_BLOCK_SUFFIX_2 = "TITLE_BLOCK_SUFFIX_2";
        public const string TITLE_BLOCK_SUFFIX_3 = "TITLE_BLOCK_SUFFIX_3";
    }
}
