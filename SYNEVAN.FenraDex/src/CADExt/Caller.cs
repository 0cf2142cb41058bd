/*
 * IsUnified is a compile-time false, so branches on it are fixed.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class Caller
    {
        public const bool IsUnified = false;
    }
}
