/*
 * Three path-related keys for BIM360 and mapped paths; each value equals its name.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class CadHelper
    {
        public const string BIM360PathFlag = "BIM360PathFlag";
        public const string BIM360ProjectPath = "BIM360ProjectPath";
        public const string MappedPathFlag = "MappedPathFlag";
    }
}
