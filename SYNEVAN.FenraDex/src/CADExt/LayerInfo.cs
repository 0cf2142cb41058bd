/*
 * Defines one constant string equal to its own identifier.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class LayerInfo
    {
        public const string BOX_SIG = "BOX_SIG";
    }
}
