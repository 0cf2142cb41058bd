/*
 * Stores an axis-aligned bounding rectangle as its minimum and maximum X and Y coordinates.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// 外包矩形
    /// </summary>
    public class Envelope
    {
        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
    }
}
