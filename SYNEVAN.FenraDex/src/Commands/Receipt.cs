/*
 * Declares the Receipt enum, whose single member Paper has the value 0.
 */
namespace SYNEVAN.FenraDex.Commands
{
    public enum Receipt
    {
        Paper
    }
}
