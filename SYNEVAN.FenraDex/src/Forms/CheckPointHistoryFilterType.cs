/*
 * Holds one filter column name; the same value also appears in CheckPointTableFieldName.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class CheckPointHistoryFilterType
    {
        public const string Field5 = "Field5";
    }
}
