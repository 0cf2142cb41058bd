/// <summary>
/// The build's string table, looked up by number. Its texts are not part of this source: nothing
/// is decoded and the number itself is given back as the text.
/// </summary>
internal static class eRZaCXgxlW5rtmzd6Q
{
    public static string exnQp0R5l(int id)
    {
        return id.ToString();
    }
}
