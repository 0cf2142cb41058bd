/*
 * Two value keys, each string equal to its constant name.
 */
namespace SYNEVAN.FenraDex
{
    public static class BIMValueString
    {
        public const string QrCode = "QrCode";
        public const string Version2 = "Version2";
    }
}
