/*
 * Holds CSV tag names for a drawing's path, name, number and order and the execute column, each
 * equal to its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class CsvTags
    {
        public const string DrawingFilePath = "DrawingFilePath";
        public const string DrawingName_TMTC = "DrawingName_TMTC";
        public const string DrawingNumber = "DrawingNumber";
        public const string DrawingOrder = "DrawingOrder";
        public const string Execute = "Execute";
    }
}
