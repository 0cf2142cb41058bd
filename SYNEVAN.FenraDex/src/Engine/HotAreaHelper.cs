/*
 * Holds a layer-name constant whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex.Engine
{
    public static class HotAreaHelper
    {
        public const string c_BLayerName_HotPlot = "c_BLayerName_HotPlot";
    }
}
