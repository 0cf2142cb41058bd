/*
 * One text-entity property key, nested in CommonLib.CommonAPI and equal to its name.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class CommonLib
    {
        public static class CommonAPI
        {
            public const string TxtEntityPropertyFieldName = "TxtEntityPropertyFieldName";
        }
    }
}
