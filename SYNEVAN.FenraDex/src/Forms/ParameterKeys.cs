/*
 * Holds one string constant whose value is its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class ParameterKeys
    {
        public const string TASKID = "TASKID";
    }
}
