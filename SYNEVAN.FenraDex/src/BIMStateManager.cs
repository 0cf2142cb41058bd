/*
 * Holds one state key, its value the same as its name.
 */
namespace SYNEVAN.FenraDex
{
    public static class BIMStateManager
    {
        public const string S_CheckOuted = "S_CheckOuted";
    }
}
