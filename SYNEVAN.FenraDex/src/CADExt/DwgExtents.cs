using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// The object coordinates of a DWG impage from CAD
    /// </summary>
    public partial class DwgExtents
    {
        /// <summary>
        /// The start point of an DWG model boundary box
        /// </summary>
        public double[] StartPoint;
        /// <summary>
        /// The end point of a DWG model boundary box.  This is the opposite corner from the Start point.
        /// </summary>
        public double[] EndPoint;

        public DwgExtents()
            : base()
        {
        }

        /// <summary>
        /// Reads one entry written by ToString(List): "x1, y1 : x2, y2".
        /// </summary>
        public DwgExtents(string str)
            : base()
        {
            string[] points = str.Split(new char[] { ':' });
            if (points.Length == 2)
            {
                StartPoint = Array.ConvertAll(points[0].Split(new char[] { ',' }), v => Convert.ToDouble(v.Trim()));
                EndPoint = Array.ConvertAll(points[1].Split(new char[] { ',' }), v => Convert.ToDouble(v.Trim()));
            }
        }

        public override string ToString()
        {
            // Writes "x1, y1 x2, y2" with a space between the points, while the list form below
            // puts " : " between them.
            return string.Format("{0}, {1} {2}, {3}", StartPoint[0], StartPoint[1], EndPoint[0], EndPoint[1]);
        }
        /// <summary>
        /// A multilple dwg entities/boundary objects could be in the extents string.  Thi Method parses the string and return a
        /// list of DwgExtents in whhich each element of the list coresponse to 1 entitty in the dwg.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static List<DwgExtents> Parse(string str)
        {
            List<DwgExtents> selExtents = new List<DwgExtents>();

            if (!string.IsNullOrEmpty(str))
            {
                // Each '|' separated part becomes one extents object, so an empty part between two
                // '|' marks is still handed to the string constructor.
                string[] items = str.Split(new char[] { '|' });
                foreach (string s in items)
                {
                    selExtents.Add(new DwgExtents(s));
                }
            }
           
            return selExtents;
        }

        /// <summary>
        /// Creates a string representation of the SelectionExtents given in the form of a list
        /// </summary>
        /// <param name="selExtents"></param>
        /// <returns></returns>
        public static string ToString(List<DwgExtents> selExtents)
        {
            List<string> strExtents = new List<string>();

            foreach (DwgExtents ext in selExtents)
            {
                // Each entry is written as "x1, y1 : x2, y2", for example "0, 0 : 10, 5". Only X
                // and Y are written, and both points must have at least two values.
                strExtents.Add(string.Format("{0}, {1} : {2}, {3}", ext.StartPoint[0], ext.StartPoint[1], ext.EndPoint[0], ext.EndPoint[1]));
            }

            // The entries are joined with '|', the same separator that Parse splits on.
            return DataUtility.Join(strExtents, "|");
        }
    }
}
