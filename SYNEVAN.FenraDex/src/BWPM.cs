/// <summary>
/// The build's string decoder. Its key is not part of this source: nothing is decoded and the
/// encoded text is given back as it is.
/// </summary>
internal static class BWPM
{
    public static string RuQLMGGAUkH(string encoded)
    {
        return encoded;
    }
}
