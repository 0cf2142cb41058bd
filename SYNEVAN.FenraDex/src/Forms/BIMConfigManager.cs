/*
 * Holds configuration key constants for the default SOP, download directory and full DWG version,
 * each equal to its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BIMConfigManager
    {
        public const string DEFAULT_SOP_ID = "DEFAULT_SOP_ID";
        public const string DOWNLOAD_DIRECTORY = "DOWNLOAD_DIRECTORY";
        public const string SAVE_FULL_DWG_VERSION = "SAVE_FULL_DWG_VERSION";
    }
}
