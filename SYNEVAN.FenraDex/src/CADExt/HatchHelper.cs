/*
 * Holds one string constant whose value repeats its own name.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class HatchHelper
    {
        public const string c_BLayerName_HKBZ = "c_BLayerName_HKBZ";
    }
}
