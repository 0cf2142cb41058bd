/*
 * Passes messages straight to BIMHelper.ShowMessage for display.
 */
namespace SYNEVAN.FenraDex
{
    public static class HSMessageBox
    {
        public static void ShowMessage(string message)
        {
            BIMHelper.ShowMessage(message);
        }
    }
}
