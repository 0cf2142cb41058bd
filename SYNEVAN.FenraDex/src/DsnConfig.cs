/*
 * Holds one compile-time flag, DSNBIMConfig, which is fixed at false.
 */
namespace SYNEVAN.FenraDex
{
    public static class DsnConfig
    {
        public const bool DSNBIMConfig = false;
    }
}
