/*
 * Keys for the two storage modes, net disk and share disk.
 */
namespace SYNEVAN.FenraDex
{
    public static class BIMConstant
    {
        public const string FenraDexMode_NetDisk = "FenraDexMode_NetDisk";
        public const string FenraDexMode_ShareDisk = "FenraDexMode_ShareDisk";
    }
}
