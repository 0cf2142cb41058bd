namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// Each constant's value equals its own name.
    /// </summary>
    public static class WebRequestHelper
    {
        public const string CreateDocId = "CreateDocId";
        public const string Msg4 = "Msg4";
        public const string Msg4c = "Msg4c";
    }
}
