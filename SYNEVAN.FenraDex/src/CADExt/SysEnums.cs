/*
 * Nests a one-member DataSourceType enum, so LayerDefault is its default value.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class SysEnums
    {
        public enum DataSourceType
        {
            LayerDefault
        }
    }
}
