/*
 * Holds one button-text key whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class ControlText
    {
        public const string BTN_DRAWINGSCATALOGDEFAULT_TEXT = "BTN_DRAWINGSCATALOGDEFAULT_TEXT";
    }
}
