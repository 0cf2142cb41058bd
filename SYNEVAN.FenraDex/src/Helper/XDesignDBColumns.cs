/*
 * Holds column-name constants, each equal to its own name and sharing the BCADSTANDARDDIC prefix.
 */
namespace SYNEVAN.FenraDex.Helper
{
    public static class XDesignDBColumns
    {
        public const string BCADSTANDARDDICDICCODE = "BCADSTANDARDDICDICCODE";
        public const string BCADSTANDARDDICDICDESC = "BCADSTANDARDDICDICDESC";
        public const string BCADSTANDARDDICDICNAME = "BCADSTANDARDDICDICNAME";
        public const string BCADSTANDARDDICDICTYPE = "BCADSTANDARDDICDICTYPE";
        public const string BCADSTANDARDDICTYPE = "BCADSTANDARDDICTYPE";
    }
}
