/// <summary>
/// The build's string and flag table, looked up by number. Its contents are not part of this
/// source: nothing is decoded, a string is the number itself and a flag is false.
/// </summary>
internal class eViSJiNx9KChZRRPBD
{
    internal static class eqXmHMg8VVPy3nYeAo
    {
        public static string ePpgcRiyL(int id)
        {
            return id.ToString();
        }

        public static bool e1gr6SXh7(int id)
        {
            return false;
        }
    }
}
