/*
 * Holds column-name constants, each equal to its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class View_ModelAndDrawingEcheckInfo
    {
        public const string CHECKRECORD_ID = "CHECKRECORD_ID";
        public const string CHECK_CONTENTS = "CHECK_CONTENTS";
        public const string CHECK_TITLE = "CHECK_TITLE";
        public const string DOCUMENTID = "DOCUMENTID";
        public const string PROJECTID = "PROJECTID";
    }
}
