/*
 * Two string constants, each with a value equal to its name.
 */
namespace SYNEVAN.FenraDex.CADExt.QueryExpr
{
    public static class PrintDoc
    {
        public const string PRINT = "PRINT";
        public const string PRINTINFO = "PRINTINFO";
    }
}
