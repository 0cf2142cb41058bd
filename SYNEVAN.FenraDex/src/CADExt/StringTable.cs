namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// The build's string table, looked up by number. Its texts are not part of this source: the
    /// table decodes nothing and gives back the number itself as the text.
    /// </summary>
    internal static class StringTable
    {
        public static string Get(int id)
        {
            return id.ToString();
        }
    }
}
