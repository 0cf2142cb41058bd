/*
 * Holds a compile-time audit switch; as a const, its value is built into callers when they
 * compile.
 */
namespace SYNEVAN.FenraDex
{
    public static class GeneralData
    {
        public static class GeneralSettings
        {
            public const bool AuditEnabled = true;
        }
    }
}
