/*
 * Shared string constants: file extensions, path and list separators, and keys grouped in nested
 * classes by area. The two nested Chinese strings are user-facing text: a delete-shortcut
 * confirmation and a shortcut label.
 */
namespace SYNEVAN.FenraDex
{
    public static class BIMConst
    {
        /// <summary>
        /// Each extension keeps its leading dot, matching the form that Path.GetExtension returns,
        /// so the two can be compared directly.
        /// </summary>
        public const string DwgFileExt = ".dwg";
        public const string DwgXrefFileName = "DwgXrefFileName";
        public const string DwgZipExt = ".zip";
        /// <summary>
        /// Despite the name, this is a single semicolon and not a regex pattern.
        /// </summary>
        public const string GENERAL_SPLIT_REG_EXP = ";";
        /// <summary>
        /// This and Seperator_Backslash both hold one backslash; the doubled character in the
        /// source is the C# escape.
        /// </summary>
        public const string PathSeperatorStr = "\\";
        public const string Seperator_Backslash = "\\";
        public const string TempWFX = ".wfx";
        public static class CatalogNodeType
        {
            public const string Phase = "Phase";
            public const string Spec = "Spec";
        }
        public static class Confirm
        {
            public const string DeleteShortcut = "确定要删除该快捷方式吗？";
        }
        public static class FileDataColumns
        {
            public const string proj_code = "proj_code";
            public const string proj_name = "proj_name";
        }
        public static class FileHandleTxt
        {
            public const string Download = "Download";
            public const string LockMineFile = "LockMineFile";
        }
        public static class ImageIndex
        {
            public const string Folder = "Folder";
            public const string OpenFolder = "OpenFolder";
        }
        public static class TableCatalogKeys
        {
            public const string CATALOG_ID = "CATALOG_ID";
        }
        public static class WorkAreaList
        {
            public const string Shortcut = "快捷方式";
        }
    }
}
