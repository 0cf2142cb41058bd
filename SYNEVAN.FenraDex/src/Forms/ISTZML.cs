/*
 * Holds one string constant whose value is its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class ISTZML
    {
        public const string RET_TZML_NAME = "RET_TZML_NAME";
    }
}
