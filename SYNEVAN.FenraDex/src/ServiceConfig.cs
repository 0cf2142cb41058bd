/*
 * A compile-time true flag, so branches that test it are fixed when callers compile.
 */
namespace SYNEVAN.FenraDex
{
    public static class ServiceConfig
    {
        public const bool FenraDexClient = true;
    }
}
