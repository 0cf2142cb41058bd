/*
 * Holds the REVISE constant, whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BIMCommon
    {
        public const string REVISE = "REVISE";
    }
}
