/*
 * Holds setting keys, each equal to its own name.
 */
namespace SYNEVAN.FenraDex.Forms.RNRule
{
    public static class SettingCode
    {
        public const string BIM_USE_FILE_SERVER = "BIM_USE_FILE_SERVER";
        public const string Setting_Active = "Setting_Active";
    }
}
