namespace SYNEVAN.FenraDex.Forms
{
    public static class DesignType
    {
        public const string Wa = "Wa";
    }
}
