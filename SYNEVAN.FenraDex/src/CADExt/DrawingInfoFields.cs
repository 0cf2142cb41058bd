/*
 * Field keys for drawing info records, covering format, layer, point bounds, print id and the
 * sign-block merge rule. Every value equals its constant name.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class DrawingInfoFields
    {
        public const string FORMAT = "FORMAT";
        public const string LAYERNAME = "LAYERNAME";
        public const string MAXPOINT = "MAXPOINT";
        public const string MINPOINT = "MINPOINT";
        public const string PRINTDRAWINGINFOID = "PRINTDRAWINGINFOID";
        public const string SIGNBLOCKMERGERULE = "SIGNBLOCKMERGERULE";
        public const string WMAXPOINT = "WMAXPOINT";
        public const string WMINPOINT = "WMINPOINT";
    }
}
