/*
 * Holds two string constants whose values equal their own names.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class EZDSTypes
    {
        public const string DataNotification = "DataNotification";
        public const string DataRecord = "DataRecord";
    }
}
