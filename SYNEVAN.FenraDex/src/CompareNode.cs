/*
 * Holds node-comparison key constants, each valued the same as its name.
 */
namespace SYNEVAN.FenraDex
{
    public static class CompareNode
    {
        public const string END_PRODUCT_DWG_SUB_PATH = "END_PRODUCT_DWG_SUB_PATH";
        public const string WORK_ITEM_ID = "WORK_ITEM_ID";
    }
}
