/*
 * Builds two empty, schema-only DataSets for drawing data: one holds a single table of per-entity
 * line and curve attributes, and the other holds a single table of entity sign fields. The two ref
 * parameters are overwritten with new DataSets, so anything the caller passed in is dropped from
 * its variables rather than cleared or reused. No rows are added here, and the column names, types
 * and order set here are the layout that later code filling these tables must match.
 */
using System;
using System.Data;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;


namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// CADЙЄОпРр
    /// </summary>
    public static partial class CadUtility
    {
        /// <summary>
        /// ДДНЈЭМаЮМЏКЯЃЌЭМЛяМЏКЯ
        /// </summary>
        /// <param name="getSignValue"></param>
        /// <param name="dsDrawingInfo"></param>
        /// <param name="dsPropertys"></param>
        public static void CreateEmptyDrawingSet(bool getSignValue,
            ref DataSet dsDrawingInfo, ref DataSet dsPropertys)
        {
            // Both sets are created first, so the caller always gets new, non-null objects back.
            dsDrawingInfo = new DataSet();
            dsPropertys = new DataSet();

            // The table is attached to the set before its columns exist; columns added afterwards
            // still shape the same table object the set holds.
            DataTable dtLines = new DataTable();
            dsDrawingInfo.Tables.Add(dtLines);

            // 33 columns follow. Each column's declared type is enforced when a row value is set,
            // so StartWidth takes a double while EndWidth takes a string, and a value that cannot
            // convert to the declared type makes the assignment throw.
            dtLines.Columns.Add("bIsCurve", typeof(bool));
            dtLines.Columns.Add("bWallLine", typeof(bool));
            dtLines.Columns.Add("bIsColumnLine", typeof(bool));
            dtLines.Columns.Add("Handle", typeof(string));
            dtLines.Columns.Add("Type", typeof(string));
            dtLines.Columns.Add("ColorIndex", typeof(string));
            dtLines.Columns.Add("Layer", typeof(string));
            dtLines.Columns.Add("Linetype", typeof(string));
            dtLines.Columns.Add("LinetypeScale", typeof(double));
            dtLines.Columns.Add("LineWeight", typeof(string));
            dtLines.Columns.Add("Visible", typeof(string));
            dtLines.Columns.Add("Thickness", typeof(double));
            dtLines.Columns.Add("StartWidth", typeof(double));
            dtLines.Columns.Add("EndWidth", typeof(string));
            dtLines.Columns.Add("bClosed", typeof(string));
            dtLines.Columns.Add("StartPt", typeof(string));
            dtLines.Columns.Add("EndPt", typeof(string));
            dtLines.Columns.Add("Length", typeof(string));
            dtLines.Columns.Add("Coord", typeof(string));
            dtLines.Columns.Add("Width2", typeof(double));
            dtLines.Columns.Add("DistSeg1", typeof(double));
            dtLines.Columns.Add("DistSeg1sub3id", typeof(string));
            // Columns typed double[] hold a whole array in a single cell rather than one number
            // per column.
            dtLines.Columns.Add("BulgeSeg1", typeof(double[]));
            dtLines.Columns.Add("DataInfoMask", typeof(double[]));
            dtLines.Columns.Add("DataInfoCover", typeof(string));
            dtLines.Columns.Add("BlockDefName", typeof(string));
            dtLines.Columns.Add("BlockDefLayer", typeof(string));
            dtLines.Columns.Add("BlockInstanceID", typeof(bool));
            dtLines.Columns.Add("Info_RecordID", typeof(string));
            dtLines.Columns.Add("Info_SegPackWxD", typeof(bool));
            dtLines.Columns.Add("Info_SegPackWyD", typeof(string));
            dtLines.Columns.Add("Column32", typeof(double));
            dtLines.Columns.Add("Column33", typeof(double));

            // Sign table with 14 base columns that are always present. It is built separately from
            // dtLines, so no relation or constraint links the two tables, even though
            // BlockDefName, BlockDefLayer and Info_RecordID appear in both.
            DataTable dtEntSigns = new DataTable();
            dtEntSigns.Columns.Add("bIsLine", typeof(bool));
            dtEntSigns.Columns.Add("IsSegPackage", typeof(string));
            dtEntSigns.Columns.Add("BlockDefName", typeof(string));
            dtEntSigns.Columns.Add("BlockDefLayer", typeof(string));
            dtEntSigns.Columns.Add("Info_RecordID", typeof(string));
            dtEntSigns.Columns.Add("Info_SegPackWx", typeof(double));
            dtEntSigns.Columns.Add("Info_SegPackDistWx", typeof(double));
            dtEntSigns.Columns.Add("Info_SegPackWy", typeof(double));
            dtEntSigns.Columns.Add("Info_SegPackDistWy", typeof(double));
            dtEntSigns.Columns.Add("RoomID", typeof(double[]));
            dtEntSigns.Columns.Add("Column11", typeof(double[]));
            dtEntSigns.Columns.Add("Column12", typeof(string));
            dtEntSigns.Columns.Add("Column13", typeof(int));
            dtEntSigns.Columns.Add("Column14", typeof(string));

            // With getSignValue true the sign table has 24 columns; with false it stays at 14.
            // Code that reads Column15 through Column24 must have been given a set built with the
            // flag set.
            if (getSignValue)
            {
                dtEntSigns.Columns.Add("Column15", typeof(double));
                dtEntSigns.Columns.Add("Column16", typeof(double));
                dtEntSigns.Columns.Add("Column17", typeof(double[]));
                dtEntSigns.Columns.Add("Column18", typeof(double[]));
                dtEntSigns.Columns.Add("Column19", typeof(string));
                dtEntSigns.Columns.Add("Column20", typeof(double));
                dtEntSigns.Columns.Add("Column21", typeof(double));
                dtEntSigns.Columns.Add("Column22", typeof(double[]));
                dtEntSigns.Columns.Add("Column23", typeof(double[]));
                dtEntSigns.Columns.Add("Column24", typeof(string));
            }

            // Added last, so the set receives the table with whichever column count the flag
            // produced; each DataSet ends up with exactly one table and no rows.
            dsPropertys.Tables.Add(dtEntSigns);
        }
    }

}
