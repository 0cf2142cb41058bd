/*
 * Two field keys, each string the same as its name.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class DefFields
    {
        public const string EXC = "EXC";
        public const string XC = "XC";
    }
}
