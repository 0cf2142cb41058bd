/*
 * Holds one compile-time flag, CancelExport, which is fixed at false.
 */
namespace SYNEVAN.FenraDex
{
    public static class CD
    {
        public const bool CancelExport = false;
    }
}
