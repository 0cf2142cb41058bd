/*
 * Holds one compile-time flag, PreVersion6, which is fixed at false.
 */
namespace SYNEVAN.FenraDex.Commands
{
    public static class Global
    {
        public const bool PreVersion6 = false;
    }
}
