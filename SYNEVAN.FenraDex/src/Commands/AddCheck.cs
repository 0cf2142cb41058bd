/*
 * Nests a two-member DrawType enum with All as 0 and None as 1.
 */
namespace SYNEVAN.FenraDex.Commands
{
    public static class AddCheck
    {
        public enum DrawType
        {
            All,
            None
        }
    }
}
