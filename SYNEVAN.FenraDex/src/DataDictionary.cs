/*
 * Nests file-field names; FileFields.FileAbstract holds "FileAbstract".
 */
namespace SYNEVAN.FenraDex
{
    public static class DataDictionary
    {
        public static class FileFields
        {
            public const string FileAbstract = "FileAbstract";
        }
    }
}
