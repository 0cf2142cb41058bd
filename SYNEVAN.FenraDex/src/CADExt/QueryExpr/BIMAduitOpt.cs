/*
 * Defines one string constant whose value equals its own name.
 */
namespace SYNEVAN.FenraDex.CADExt.QueryExpr
{
    public static class BIMAduitOpt
    {
        public const string LAYOUTLAYERNAME = "LAYOUTLAYERNAME";
    }
}
