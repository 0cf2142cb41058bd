/*
 * Static hooks that other classes call before their own setup; both bodies are empty.
 */
namespace Bootstrap
{
    internal class Initializer
    {
        internal static void Initialize()
        {
        }

        internal static void Configure(string value)
        {
        }

        private static bool isInitialized;
    }
}
