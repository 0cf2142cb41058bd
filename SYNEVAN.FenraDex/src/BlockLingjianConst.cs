/*
 * Directory keys for phase and spec, each equal to its name.
 */
namespace SYNEVAN.FenraDex
{
    public static class BlockLingjianConst
    {
        public const string PhaseDirectoryKey = "PhaseDirectoryKey";
        public const string SpecDirectoryKey = "SpecDirectoryKey";
    }
}
