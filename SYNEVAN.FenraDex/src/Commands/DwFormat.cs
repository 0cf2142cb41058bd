/*
 * Declares the output format enum, whose single member Pdf has the value 0.
 */
namespace SYNEVAN.FenraDex.Commands
{
    public enum DwFormat
    {
        Pdf
    }
}
