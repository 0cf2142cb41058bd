/*
 * Holds the RowInDBType enum, whose only member is Save, value 0.
 */
namespace SYNEVAN.FenraDex.Model
{
    public static class FenraDexConst
    {
        public enum RowInDBType
        {
            Save
        }
    }
}
