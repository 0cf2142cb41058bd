/*
 * Holds key constants for affix path, data file suffix and shop-drawing column, each equal to its
 * name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BIMProjectHelper
    {
        public const string AffixFilePath = "AffixFilePath";
        public const string DataFileSuffix = "DataFileSuffix";
        public const string ShopDrawColumn = "ShopDrawColumn";
    }
}
