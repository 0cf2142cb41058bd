/*
 * Holds schema key names in a nested class.
 */
namespace SYNEVAN.FenraDex.Model
{
    public static class DFCadModules
    {
        public static class Schema
        {
            public const string DataId = "DataId";
        }
    }
}
