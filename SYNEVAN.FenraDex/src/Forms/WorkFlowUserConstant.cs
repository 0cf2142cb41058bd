/*
 * Holds one field-name constant equal to its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class WorkFlowUserConstant
    {
        public const string ShowSetFrameTypeValueField = "ShowSetFrameTypeValueField";
    }
}
