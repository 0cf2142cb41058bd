/*
 * Nests the setting key DefaultSubmitTo inside BIMConstants.Setting.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BIMConstants
    {
        public static class Setting
        {
            public const string DefaultSubmitTo = "DefaultSubmitTo";
        }
    }
}
