namespace ProcessMemory
{
    /// <summary>
    /// The program's hidden-string table. The table itself is not part of the source, so nothing is decoded:
    /// each string is returned as its key, as text.
    /// </summary>
    internal static class ProcessMemoryPatcher
    {
        internal static string DecodeResourceString(int id)
        {
            return id.ToString();
        }
    }
}
