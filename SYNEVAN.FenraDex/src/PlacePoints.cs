/*
 * Holds two corner points as raw coordinate arrays, which are not checked for length or null, and
 * a preview entity list that starts empty; callers fill the list, and this class does not replace
 * it after construction.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 校审点的位置：两个对角点，以及预览时画出的临时图元
    /// </summary>
    public class PlacePoints
    {
        public double[] Point1 { get; set; }
        public double[] Point2 { get; set; }
        public List<Entity> TempEntities { get; private set; }

        public PlacePoints(double[] point1, double[] point2)
        {
            Point1 = point1;
            Point2 = point2;
            TempEntities = new List<Entity>();
        }
    }
}
