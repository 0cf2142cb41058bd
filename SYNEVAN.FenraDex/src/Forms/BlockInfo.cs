/*
 * Holds return-value keys for an attribute caption and block titles, each valued the same as its
 * name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BlockInfo
    {
        public const string RET_ATTR_CAPTION = "RET_ATTR_CAPTION";
        public const string RET_BLOCK_SUB_TITLE = "RET_BLOCK_SUB_TITLE";
        public const string RET_BLOCK_TITLE = "RET_BLOCK_TITLE";
    }
}
