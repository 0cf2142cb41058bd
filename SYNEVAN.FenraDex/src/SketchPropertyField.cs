/*
 * Holds the FILE_ID and PROPERTY_INFO field names, each equal to its own name.
 */
namespace SYNEVAN.FenraDex
{
    public static class SketchPropertyField
    {
        public const string FILE_ID = "FILE_ID";
        public const string PROPERTY_INFO = "PROPERTY_INFO";
    }
}
