/*
 * Holds check-point table column names, listed in string-sort order rather than numeric order, so
 * Field15 comes before Field2. Every value equals its constant's name, and the numbering has gaps.
 * Field5 has the same value as CheckPointHistoryFilterType.Field5.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class CheckPointTableFieldName
    {
        public const string Field1 = "Field1";
        public const string Field15 = "Field15";
        public const string Field16 = "Field16";
        public const string Field17 = "Field17";
        public const string Field2 = "Field2";
        public const string Field3 = "Field3";
        public const string Field37 = "Field37";
        public const string Field38 = "Field38";
        public const string Field39 = "Field39";
        public const string Field4 = "Field4";
        public const string Field40 = "Field40";
        public const string Field5 = "Field5";
        public const string Field52 = "Field52";
        public const string Field53 = "Field53";
        public const string Field54 = "Field54";
        public const string Field55 = "Field55";
        public const string Field59 = "Field59";
        public const string Field6 = "Field6";
        public const string Field60 = "Field60";
        public const string Field61 = "Field61";
        public const string Field7 = "Field7";
        public const string Field8 = "Field8";
    }
}
