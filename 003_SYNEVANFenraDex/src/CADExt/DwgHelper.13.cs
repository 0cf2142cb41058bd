using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class DwgHelper
    {
        /// <summary>
        /// Callback for each entity visited, given the transaction, block table, owning record and
        /// space name; CancelEventArgs lets the handler signal a stop.
        /// </summary>
        public delegate void AfterGetEntityRecord(DwgTransaction trans, BlockTable bt, BlockTableRecord br, DBObject dbObject, string spaceName, CancelEventArgs e);
    }
}
