/*
 * Holds two string keys, each spelled exactly like its constant name.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class GlobalConstString
    {
        public const string SignBlockHandles = "SignBlockHandles";
        public const string SignBlockOtherHandles = "SignBlockOtherHandles";
    }
}
