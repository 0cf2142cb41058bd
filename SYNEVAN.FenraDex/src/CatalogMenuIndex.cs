/*
 * Holds one catalog menu constant whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex
{
    public static class CatalogMenuIndex
    {
        public const string 操作此文件 = "操作此文件";
    }
}
