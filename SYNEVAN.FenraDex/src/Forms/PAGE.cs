/*
 * Holds one string constant whose value is its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class PAGE
    {
        public const string RET_PAGE_DR = "RET_PAGE_DR";
    }
}
