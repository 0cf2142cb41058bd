/*
 * Finds the main CAD file for a drawing, whether the input is the CAD file itself or a .zip
 * package extracted beside it with a marker file naming the main file. Also sorts drawing
 * DataTables, either by the trailing number of the drawing number or by layout position, and
 * renumbers any "序号" column. It then gathers barcode, signature and seal image files into a
 * property DataSet for printing. UnZip must run before GetZipDwgFilePath can read a marker inside
 * the extracted folder. SortByDisplayPosition relies on setHorizontalGroup and setVerticalGroup to
 * fill the temporary minY and minX columns it adds. Downloaded signature files are cached in
 * TempDirectory.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex
{
    public partial class BIMHelper
    {
        #region 文件处理

        /// <summary>
        /// 文件处理(CAD文件 ， BIM打包文件) 有图签信息
        /// </summary>
        /// <param name="zipFilePath"></param>
        public static void UnZip(string zipFilePath, ref string mainFile)
        {
            // A missing input returns without touching mainFile, so the caller's value is kept.
            if (!File.Exists(zipFilePath)) {
                return;
            }
            string extension = Path.GetExtension(zipFilePath);
            string workFlowName = BIMProjectPanel.s_WorkflowPanelName;

            // Any extension other than .zip, in any letter case, is treated as the CAD file
            // itself.
            if (!extension.Equals(".zip", StringComparison.OrdinalIgnoreCase)) {
                //说明是 CAD文件 
                mainFile = zipFilePath;
                return;
            }
            // The extraction folder is named after the package with ".zip" and a trailing ".BIM"
            // removed. For example, "D:\x\Plan.BIM.zip" gives "Plan.BIM" and then "Plan", so the
            // folder is "D:\x\Plan"; "D:\x\Plan.zip" gives the same folder.
            string fileName = Path.GetFileNameWithoutExtension(zipFilePath);
            if (fileName.EndsWith(".BIM", StringComparison.OrdinalIgnoreCase)) {
                fileName = Path.GetFileNameWithoutExtension(fileName);
            }
            string path = Path.Combine(Path.GetDirectoryName(zipFilePath), fileName);
            // An existing folder counts as already extracted and is reused as it is, so its
            // contents are not refreshed from the zip.
            if (!Directory.Exists(path)) {
                //说明没解压过，则进行解压
                ZipUtility.UnZip(zipFilePath, path);
            }
            // The marker file holds the main file name relative to the extraction folder.
            string mainFileIns = Path.Combine(path, "ZfMainFileName.dat");
            if (File.Exists(mainFileIns)) {
                string text = File.ReadAllText(mainFileIns);


                // The rename branch runs only for folders under ".pc\BIM\BIM_<workflow>_" whose
                // marker name does not yet carry the "BIM_<workflow>_" prefix, either at its start
                // or after a backslash. With workflow "W" and marker "a.dwg", the file becomes
                // "BIM_W_a.dwg" and the marker is rewritten, so the next call takes the else
                // branch.
                if (path.Contains(@".pc\BIM\BIM_" + workFlowName + "_") && !text.StartsWith(@"BIM_" + workFlowName + "_") && !text.Contains(@"\BIM_" + workFlowName + "_")) {
                    string srcFile = Path.Combine(path, text);
                    string newFileName = @"BIM_" + workFlowName + "_" + text;
                    string newMainFile = Path.Combine(path, newFileName);
                    // Both names must resolve inside the folder. Otherwise the method returns
                    // before copying, and mainFile keeps the caller's value.
                    if (!IsInsideFolder(path, srcFile) || !IsInsideFolder(path, newMainFile)) {
                        return;
                    }
                    mainFile = newMainFile;
                    // Copy, then rewrite the marker, then delete. If the delete fails, the failure
                    // is swallowed and both files remain, but the marker already names the new
                    // file.
                    FileService.CopyFile(srcFile, mainFile, true);
                    File.WriteAllText(mainFileIns, newFileName);
                    try {
                        FileService.DeleteFile(srcFile);
                    }
                    catch {
                    }
                }
                else {
                    // A marker name that resolves outside the folder leaves mainFile unchanged.
                    string candidate = Path.Combine(path, text);
                    if (IsInsideFolder(path, candidate)) {
                        mainFile = candidate;
                    }
                }
            }
        }

        /// <summary>
        /// Compares normalized absolute paths without regard to case. The trailing separator keeps
        /// "C:\a\Plan\" from matching "C:\a\Plan2\x.dwg", and it also means the folder path itself
        /// does not count as inside.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string filePath)
        {
            string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 根据BIM文件，获取最终的CAD文件
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <returns></returns>
        public static string GetZipDwgFilePath(string zipFilePath)
        {
            // Returns null for a missing file, where UnZip returns nothing and leaves its ref
            // value alone.
            if (!File.Exists(zipFilePath)) {
                return null;
            }
            string mainFile = null;
            string extension = Path.GetExtension(zipFilePath);
            if (!extension.Equals(".zip", StringComparison.OrdinalIgnoreCase)) {
                //说明是 CAD文件 
                mainFile = zipFilePath;
            }
            else {
                // Here the marker is looked for in the zip's own directory, not in the extraction
                // folder. UnZip runs only when no marker is there.
                string path = Path.GetDirectoryName(zipFilePath);
                string mainFileIns = Path.Combine(path, "ZfMainFileName.dat");
                if (!File.Exists(mainFileIns)) {
                    // The main file UnZip picks is written into mainFile.
                    UnZip(zipFilePath, ref mainFile);
                }
                // The marker next to the zip is read only when UnZip gave no main file.
                if (mainFile == null && File.Exists(mainFileIns)) {
                    // The marker text is resolved against the zip's directory, and a name that
                    // escapes that directory yields null.
                    mainFile = File.ReadAllText(mainFileIns);
                    mainFile = Path.Combine(path, mainFile);
                    if (!IsInsideFolder(path, mainFile)) {
                        mainFile = null;
                    }
                }
            }
            // The result is null when neither UnZip nor a marker beside the zip produced a name
            // inside its folder.
            return mainFile;
        }

        /// <summary>
        /// 根据角度值，获取CAD的Rotation值
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static double GetRotatePI(int angle)
        {
            // Only exactly 90, 180 and 270 map to π/2, π and 3π/2 radians; every other value,
            // including 0, 360 and negatives, gives 0.
            double rotation = 0;
            switch (angle) {
                case 90:
                    rotation = Math.PI / 2;
                    break;
                case 180:
                    rotation = Math.PI;
                    break;
                case 270:
                    rotation = Math.PI * 3 / 2;
                    break;
                default:
                    break;
            }
            return rotation;
        }
        #endregion 

        #region 设备文档归档处理

        /// <summary>
        /// 文档替换非法字符(替换成 _ )
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string ResetFileName(string fileName)
        {
            // Null or empty input gives null rather than an empty string.
            if (string.IsNullOrEmpty(fileName))
                return null;

            string newFileName = fileName.Trim();
            // Each character in s_InvalidChars becomes '_'. Any CR and LF still present are then
            // removed, and the result is trimmed again because removing them can expose spaces at
            // the ends.
            foreach (char invalid in s_InvalidChars)
            {
                newFileName = newFileName.Replace(invalid, '_');
            }
            return newFileName.Replace("\r", "").Replace("\n", "").Trim();
        }

        /// <summary>
        /// 按图号排序
        /// </summary>
        /// <param name="dtDwgInfo"></param>
        /// <param name="DrawingNoField"></param>
        public static void SortByDrawingNo(DataTable dtDwgInfo, string DrawingNoField)
        {
            // Without the drawing-number column the table is left entirely as it is, and "序号" is
            // not renumbered either.
            if (!dtDwgInfo.Columns.Contains(DrawingNoField)) {
                return;
            }

            // The temporary column uses a fixed name, so the table must not already contain
            // "tmpOrderField", or Columns.Add throws.
            string tmpField = "tmpOrderField";
            dtDwgInfo.Columns.Add(tmpField, typeof(long));
            string drawingNo = null;
            foreach (DataRow row in dtDwgInfo.Rows)
            {
                drawingNo = row[DrawingNoField].ToString().Trim();
                // Each row gets the numeric tail of its drawing number, or DBNull when it has
                // none.
                row[tmpField] = getNum(drawingNo);
            }
            if (dtDwgInfo.Rows.Count > 1) {
                // The DataView sorts ascending by the numeric tail, and rows holding DBNull sort
                // before rows with numbers.
                dtDwgInfo.DefaultView.Sort = tmpField;
                DataTable copyTable = dtDwgInfo.DefaultView.ToTable();

                dtDwgInfo.DefaultView.Sort = null;
                // The original rows are removed and the sorted copies merged back in order. Any
                // DataRow references held elsewhere point to detached rows afterwards.
                dtDwgInfo.Rows.Clear();
                dtDwgInfo.Merge(copyTable, false, MissingSchemaAction.Ignore);

                copyTable.Clear();
                copyTable.Dispose();
            }
            // The temporary column is dropped before renumbering, so callers never see it.
            dtDwgInfo.Columns.Remove(tmpField);


            // "序号" is rewritten 1-based in the new row order.
            if (dtDwgInfo.Columns.Contains("序号")) {
                for (int i = 0; i < dtDwgInfo.Rows.Count; i++) {
                    dtDwgInfo.Rows[i]["序号"] = i + 1;
                }
            }
        }

        /// <summary>
        /// Collects the run of ASCII digits at the end of the string by scanning backwards to the
        /// first non-digit. For example, "A-12-034" gives "034", which is 34, and "12A" gives
        /// DBNull. A digit run too large for a long makes Convert.ToInt64 throw OverflowException.
        /// </summary>
        private static object getNum(string drawingNo)
        {
            if (string.IsNullOrEmpty(drawingNo)) {
                return DBNull.Value;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = drawingNo.Length - 1; i > -1; i--) {
                if (drawingNo[i] >= '0' && drawingNo[i] <= '9') {
                    sb.Insert(0, drawingNo[i]);
                }
                else {
                    break;
                }
            }
            if (sb.Length == 0) {
                return DBNull.Value;
            }
            return Convert.ToInt64(sb.ToString());
        }

        /// <summary>
        /// 按X轴2 等分  按 Y 轴 2 等分
        /// </summary>
        /// <param name="all_rows"></param>
        private static void setHorizontalGroup(List<DataRow> all_rows)
        {
            // Splits rows into a top group and a bottom group around the mean start Y, and writes
            // that mean (rounded to a long) into minY. It then recurses into both halves only when
            // both are non-empty, so deeper levels overwrite minY with a narrower mean. A row
            // whose end Y lies within half the smallest vertical extent of the mean joins neither
            // half and keeps the current minY. The rows passed in need at least one row with both
            // points, otherwise the mean is NaN.
            if (all_rows.Count <= 1)
                return;
            double middle_y = 0;
            double minDistance = double.MaxValue;
            List<DataRow> all_valid_rows = new List<DataRow>();
            foreach (DataRow row in all_rows)
            {
                double[] startPoint = row["startPoint"] as double[];
                double[] endPoint = row["endPoint"] as double[];
                if (startPoint != null && endPoint != null) {
                    middle_y += startPoint[1];
                    all_valid_rows.Add(row);
                    minDistance = Math.Min(Math.Abs(endPoint[1] - startPoint[1]), minDistance);
                }
            }
            // For example, start Y values of 0, 100 and 200 give a mean of 100. With a smallest
            // extent of 50, end Y values above 125 go to the top group and those below 75 go to
            // the bottom group.
            long middle = Convert.ToInt64(middle_y / all_valid_rows.Count);

            List<DataRow> group_top = new List<DataRow>();
            List<DataRow> group_bottom = new List<DataRow>();
            foreach (DataRow r in all_valid_rows)
            {
                r["minY"] = middle;
                double[] ep = r["endPoint"] as double[];
                //大于的认为下一组的数据
                if (Convert.ToInt64(ep[1]) > middle + minDistance / 2) {
                    group_top.Add(r);
                }
                //小于的认为上一组数据
                else if (Convert.ToInt64(ep[1]) < middle - minDistance / 2) {
                    group_bottom.Add(r);
                }
            }
            if (group_top.Count > 0 && group_bottom.Count > 0) {
                setHorizontalGroup(group_top);
                setHorizontalGroup(group_bottom);
            }
        }

        /// <summary>
        /// Does the same split along X, writing minX. Rows whose end X is below the mean minus half
        /// the smallest horizontal extent go left, and rows above the mean plus that half go right.
        /// Rows without both points are never written, so their minX stays DBNull.
        /// </summary>
        private static void setVerticalGroup(List<DataRow> all_cols)
        {
            if (all_cols.Count <= 1)
                return;
            double middle_x = 0;
            double minDistance = double.MaxValue;
            List<DataRow> all_valid_cols = new List<DataRow>();
            foreach (DataRow row in all_cols)
            {
                double[] startPoint = row["startPoint"] as double[];
                double[] endPoint = row["endPoint"] as double[];
                if (startPoint != null && endPoint != null) {
                    middle_x += startPoint[0];
                    all_valid_cols.Add(row);
                    minDistance = Math.Min(Math.Abs(endPoint[0] - startPoint[0]), minDistance);
                }
            }
            long middle = Convert.ToInt64(middle_x / all_valid_cols.Count);
            List<DataRow> group_left = new List<DataRow>();
            List<DataRow> group_right = new List<DataRow>();
            foreach (DataRow r in all_valid_cols)
            {
                r["minX"] = middle;
                double[] ep = r["endPoint"] as double[];
                if (Convert.ToInt64(ep[0]) < middle - minDistance / 2) {
                    group_left.Add(r);
                }
                else if (Convert.ToInt64(ep[0]) > middle + minDistance / 2) {
                    group_right.Add(r);
                }
            }
            if (group_left.Count > 0 && group_right.Count > 0) {
                setVerticalGroup(group_left);
                setVerticalGroup(group_right);
            }
        }
        /// <summary>
        /// 按物理排版位置排序 (tblLine有 startPoint .endPoint) ,或者 （tblLine 有 Major）
        /// </summary>
        /// <param name="dtDwgInfo"></param>
        public static void SortByDisplayPosition(DataTable dtDwgInfo, bool byLine, bool ascOrder)
        {
            // A table with one row or none skips sorting and is only renumbered.
            if (dtDwgInfo.Rows.Count > 1) {
                // The minX and minY columns are removed after sorting even when they already
                // existed before the call, so any previous contents of those columns are lost.
                if (!dtDwgInfo.Columns.Contains("minX")) {
                    dtDwgInfo.Columns.Add("minX", typeof(long));
                }
                if (!dtDwgInfo.Columns.Contains("minY")) {
                    dtDwgInfo.Columns.Add("minY", typeof(long));
                }
                // The sort expression starts with "Major" when present, then with the first of
                // LName, minName or lengthAsString that exists. The grouping key below tries these
                // in a different order, with minName first.
                StringBuilder sbSortExp = new StringBuilder();
                if (dtDwgInfo.Columns.Contains("Major")) {
                    sbSortExp.Append("Major,");
                }
                if (dtDwgInfo.Columns.Contains("LName")) {
                    sbSortExp.Append("LName,");
                }
                else if (dtDwgInfo.Columns.Contains("minName")) {
                    sbSortExp.Append("minName,");
                }
                else if (dtDwgInfo.Columns.Contains("lengthAsString")) {
                    sbSortExp.Append("lengthAsString,");
                }
                // Rows are grouped by their name value, so positions are compared only within a
                // group. When none of the three columns exists, every row shares the empty key.
                Dictionary<string, List<DataRow>> dictRows = new Dictionary<string, List<DataRow>>();
                foreach (DataRow row in dtDwgInfo.Rows)
                {
                    string key = string.Empty;
                    if (dtDwgInfo.Columns.Contains("minName")) {
                        key = row["minName"].ToString();
                    }
                    else if (dtDwgInfo.Columns.Contains("LName")) {
                        key = row["LName"].ToString();
                    }
                    else if (dtDwgInfo.Columns.Contains("lengthAsString")) {
                        key = row["lengthAsString"].ToString();
                    }
                    if (dictRows.ContainsKey(key)) {
                        dictRows[key].Add(row);
                    }
                    else {
                        dictRows[key] = new List<DataRow>();
                        dictRows[key].Add(row);
                    }
                }
                // Each group is split by Y first and then by X, and the resulting values feed the
                // minY and minX sort keys.
                foreach (string key in dictRows.Keys)
                {
                    setHorizontalGroup(dictRows[key]);
                    setVerticalGroup(dictRows[key]);
                }
                // "angle" is added only after another key, so the table must then have an "angle"
                // column or the sort expression is rejected.
                if (sbSortExp.Length > 0) {
                    sbSortExp.Append("angle,");
                }

                // byLine puts minX before minY. For example, a table with Major and LName, sorted
                // in ascending order, gets "Major,LName,angle,minX asc,minY asc".
                if (byLine) {
                    if (ascOrder)
                        sbSortExp.Append("minX asc,minY asc");
                    else
                        sbSortExp.Append("minX desc,minY desc");
                }
                else {
                    if (ascOrder)
                        sbSortExp.Append("minY asc,minX asc");
                    else
                        sbSortExp.Append("minY desc,minX desc");
                }

                // The sorted rows are copied out, cleared and merged back in the same way as in
                // SortByDrawingNo, so existing DataRow references are detached.
                dtDwgInfo.DefaultView.Sort = sbSortExp.ToString();
                DataTable copyTable = dtDwgInfo.DefaultView.ToTable();


                dtDwgInfo.DefaultView.Sort = null;
                dtDwgInfo.Rows.Clear();
                dtDwgInfo.Merge(copyTable, false, MissingSchemaAction.Ignore);
                dtDwgInfo.Columns.Remove("minX");
                dtDwgInfo.Columns.Remove("minY");

                copyTable.Clear();
                copyTable.Dispose();
            }
            // "序号" is renumbered 1-based even when no sort was done.
            int count = dtDwgInfo.Rows.Count;
            if (dtDwgInfo.Columns.Contains("序号")) {
                for (int i = 0; i < count; i++) {
                    dtDwgInfo.Rows[i]["序号"] = i + 1;
                }
            }
        }
        #endregion

        //格式： drawinginfo: tblDrawingInfo   tblSealInfo  tblProperties
        // tblProperties 属性表。一定有
        internal static DataSet GetSignAndBarCodeFiles(bool isPdfSignType, bool isBarCode, int fileid, int catalogid, string unplotlayer, DataSet dsDrawingInfo, DataSet propertyValues, string[] sealids, string specName, out string barCode, out string errorMessage)

        {
            // Builds the property DataSet used for printing. When a barcode is requested, it keeps
            // only the "签名" rows and the "图章-<sealid>" rows in a copy with added BarCode and Sign
            // columns. It then either stores a new barcode (PDF) or fills signature,
            // normalized-signature and seal files for each row. Otherwise it works on
            // propertyValues directly. For each drawing it then appends the server's file
            // information as extra property rows. Any failure while fetching a barcode or files
            // returns null with errorMessage set.
            barCode = null;
            bool isNew = false;
            string tmpBarCode = null;
            string fileGuid = null;
            string[] userids = null;
            DataSet newPropertyValue = null;
            List<string> allPlotLayers = new List<string>();
            errorMessage = null;
            if (!string.IsNullOrEmpty(unplotlayer)) {
                // The layers are uppercased and split on commas without trimming, so "a, b" yields
                // "A" and " B".
                allPlotLayers.AddRange(unplotlayer.ToUpper().Split(','));
            }
            if (isBarCode) {
                //先设置规范号筛选.
                //获取默认的规范号
                string specValue = null;
                // When the "规范号" property has a value, it replaces the specName argument used for
                // normalized signatures.
                DataRow[] drSpecs = propertyValues.Tables[0].Select("propertyName ='规范号'");
                if (drSpecs.Length > 0) {
                    specValue = drSpecs[0]["propertyValue"].ToString();
                }
                if (!string.IsNullOrEmpty(specValue)) {
                    specName = specValue;
                }
                // With sealids {"S1"} the filter becomes "propertyName ='签名' or propertyName
                // ='图章-S1'".
                StringBuilder sbExpression = new StringBuilder("propertyName ='签名'");
                List<string> sealNames = new List<string>();
                if (sealids != null) {
                    foreach (string sealid in sealids)
                    {
                        sealNames.Add(sealid.ToUpper());
                        sbExpression.Append(" or propertyName ='图章-" + sealid + "'");
                    }
                }
                // Clone copies only the schema, and ImportRow then copies in the matching rows.
                newPropertyValue = propertyValues.Clone();
                DataRow[] validRows = propertyValues.Tables[0].Select(sbExpression.ToString());
                foreach (DataRow row in validRows)
                {
                    newPropertyValue.Tables[0].ImportRow(row);
                }
                // Both new columns hold string arrays, so a row can carry several file paths.
                newPropertyValue.Tables[0].Columns.Add("BarCode", typeof(string[]));
                newPropertyValue.Tables[0].Columns.Add("Sign", typeof(string[]));
                int count = newPropertyValue.Tables[0].Rows.Count;

                if (count > 0) {
                    // The view is ordered by sortNumber, and that is the order in which rows are
                    // processed and the progress advances.
                    newPropertyValue.Tables[0].DefaultView.Sort = "sortNumber asc";
                    if (isPdfSignType) {
                        //生成条码.如果是 PDF文件。则只有一个图纸。所以后面其他使用到BarCode 的值。都直接取第一个即可。
                        DataRow[] drBarcode = newPropertyValue.Tables[0].Select("propertyName ='条码'");
                        if (drBarcode.Length > 0) {
                            // The new barcode is written into the first "条码" row. A failure only
                            // sets errorMessage, and the method carries on.
                            barCode = DataUtility.GetNewBarCode(catalogid, fileid, ref errorMessage);
                            //保存到属性中...
                            drBarcode[0]["propertyValue"] = barCode;

                        }
                    }
                    else {
                        // The progress total is the row count, and Next runs before the skip
                        // check, so skipped rows still advance it.
                        using (Progress progress = new Progress(count, "正在打印盖图章......")) {
                            foreach (DataRowView rowView in newPropertyValue.Tables[0].DefaultView)
                            {
                                progress.Next();
                                tmpBarCode = rowView["propertyName"].ToString();
                                string tmpUpper = tmpBarCode.ToUpper();
                                string plucalstr = rowView["plucal"].ToString().ToUpper();

                                // A row whose plucal value appears in the comma-separated layer
                                // list is skipped.
                                if (!string.IsNullOrEmpty(plucalstr) && allPlotLayers.Contains(plucalstr)) {
                                    //不需要打印，
                                    continue;
                                }

                                if (tmpBarCode.Equals("条码", StringComparison.OrdinalIgnoreCase)) {
                                    // When no barcode is created the method returns null at once,
                                    // and rows already processed keep whatever was written to
                                    // them.
                                    isNew = BIMHelper.CreateNewBarCode(fileid, catalogid, ref barCode, ref fileGuid, ref errorMessage);
                                    if (!isNew) {
                                        return null;
                                    }
                                    //保存到属性中...
                                    rowView.Row["BarCode"] = new string[] { barCode };
                                    rowView.Row["Sign"] = new string[] { fileGuid };
                                }
                                else {
                                    //签名设置
                                    userids = rowView["propertyValue"].ToString().Split(',');
                                    if (userids.Length > 0) {
                                        string[] signs = BIMHelper.GetSignFiles(userids, "BIM", ref errorMessage);
                                        // Any download failure for any listed user fails the whole
                                        // call, even when other signatures were found.
                                        if (string.IsNullOrEmpty(errorMessage)) {
                                            rowView.Row["Sign"] = signs;
                                        }
                                        else {
                                            return null;
                                        }
                                    }
                                    //规范化签名
                                    userids = rowView["SpecValue"].ToString().Split(',');
                                    if (userids.Length > 0) {
                                        string[] signs1 = BIMHelper.GetSignFiles(userids, specName, "规范化签名", ref errorMessage);
                                        if (string.IsNullOrEmpty(errorMessage)) {
                                            rowView.Row["规范化签名"] = signs1;
                                        }
                                        else {
                                            return null;
                                        }
                                    }
                                    //需要设置为规范图章
                                    if (sealNames.Contains(tmpUpper)) {
                                        // The seal row's "userid" and "signaffixid" values select
                                        // the image, and the image path is stored in the "图章URL"
                                        // column.
                                        DataRow dataRow = CadUtility.GetSealRow(tmpUpper);
                                        if (dataRow != null) {
                                            string sealid = dataRow["userid"].ToString();
                                            if (!string.IsNullOrEmpty(sealid)) {
                                                string downLoadedFile = downLoadSealFile(sealid, dataRow["signaffixid"].ToString(), tmpBarCode, ref errorMessage);
                                                if (string.IsNullOrEmpty(errorMessage)) {
                                                    rowView.Row["图章URL"] = new string[] { downLoadedFile };
                                                }
                                                else {
                                                    return null;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else {
                // Here the result is propertyValues itself, so the reference check below is false
                // and each file-information row is added only once.
                newPropertyValue = propertyValues;
            }
            // For every drawing, each column of the first GetFileInfo row becomes a property row
            // named after that column and tagged with the drawing's DrawingNo. For example,
            // columns FileName and Version give two rows.
            foreach (DataRow row in dsDrawingInfo.Tables[0].Rows)
            {
                ParameterBuilder pb = new ParameterBuilder();
                pb.AddParameter("fileid", row["FileID"].ToString());
                DataSet dsInfo = WebService.CallDataSet(DataService.DataServiceUrl, "GetFileInfo", pb);
                if (dsInfo.Tables[0].Rows.Count > 0) {
                    DataRow dataRow = dsInfo.Tables[0].Rows[0];
                    foreach (DataColumn c in dsInfo.Tables[0].Columns)
                    {
                        DataRow r = newPropertyValue.Tables[0].NewRow();
                        r["propertyName"] = c.ColumnName;
                        r["propertyValue"] = dataRow[c.ColumnName];
                        r["DrawingNo"] = row["DrawingNo"];
                        newPropertyValue.Tables[0].Rows.Add(r);
                        // When the result is a separate copy, the same rows are mirrored into
                        // propertyValues so the caller's set also gains them.
                        if (!newPropertyValue.Equals(propertyValues)) {
                            DataRow nr = propertyValues.Tables[0].NewRow();
                            nr["propertyName"] = c.ColumnName;
                            nr["propertyValue"] = dataRow[c.ColumnName];
                            nr["DrawingNo"] = row["DrawingNo"];
                            propertyValues.Tables[0].Rows.Add(nr);
                        }
                    }
                }
            }
            return newPropertyValue;

        }

        //string userids .需要是二维码格式.  
        public static string[] GetSignFiles(string[] userids, string signName, ref string errorMessage)
        {
            List<string> signs = new List<string>();
            foreach (string userid in userids)
            {
                if (string.IsNullOrEmpty(userid)) {
                    continue;
                }
                string signAffixID = DataUtility.GetUserSignAffixID(userid);
                // 通过条码读取签名图片。
                string sign = downLoadSealFile(userid, signAffixID, signName, ref errorMessage);
                if (!string.IsNullOrEmpty(sign) && !signs.Contains(sign)) {
                    signs.Add(sign);
                }
            }
            return signs.ToArray();
        }

        /// <summary>
        /// Looks up each user's signature through specName. Unlike the other overload, it keeps
        /// repeated paths.
        /// </summary>
        public static string[] GetSignFiles(string[] userids, string specName, string signName, ref string errorMessage)
        {
            List<string> signs = new List<string>();
            foreach (string userid in userids)
            {
                if (string.IsNullOrEmpty(userid)) {
                    continue;
                }
                string signAffixID = DataUtility.GetUserSignAffixID(userid, specName);
                // 通过条码读取签名图片。
                string sign = downLoadSealFile(userid, signAffixID, signName, ref errorMessage);
                if (!string.IsNullOrEmpty(sign)) {
                    signs.Add(sign);
                }
            }
            return signs.ToArray();
        }

        private static string downLoadSealFile(string userid, string signAffixID, string signName, ref string errorMessage)
        {
            // With no affix id this returns null and leaves errorMessage untouched.
            string downLoadedFile = null;
            string message = signName + "-";
            if (!string.IsNullOrEmpty(signAffixID)) {
                string fileName = FileService.GetFileName(signAffixID);
                string extension = Path.GetExtension(fileName);
                // Files are cached as "<userid>-<affixid><extension>", where the extension comes
                // from the stored file name. For example, user "u1", affix "42" and name "s.png"
                // give "u1-42.png" in TempDirectory, and an existing file is reused without
                // downloading.
                downLoadedFile = Path.Combine(TempDirectory, string.Format("{0}-{1}{2}", userid, signAffixID, extension));
                if (!File.Exists(downLoadedFile)) {
                    BIMFile file = new BIMFile("" + signName);
                    bool b = file.Download(null, signAffixID, downLoadedFile, ref errorMessage);
                    if (!b) {
                        downLoadedFile = null;
                        // For "规范化签名" and "BIM" the message is prefixed with the user's name,
                        // giving "<name>-BIM-"; other kinds give "<signName>-".
                        if (signName == "规范化签名" || signName == "BIM") {
                            errorMessage = DataUtility.GetUserName(userid) + "-" + message;
                        }
                        else {
                            errorMessage = message;
                        }
                    }
                }

            }
            return downLoadedFile;

        }
        public static bool ShowUnplotlayerConfirm(string unplotlayer)
        {
            // Returns true for every input without reading unplotlayer.
            return true;


        }
        public static bool DoPrintFile(int fileid, int catalogid, string dwgFilePath, bool isBarCode, string unplotlayer, string deviceName, string mediaName, string styleSheet, bool toFile, bool extent, double[] minPoint, double[] maxPoint, string[] sealids, out string barCode, out string pltFile, out string errorMessage)
        {
            // Forwards every argument to the longer overload, filling its extra positions with
            // null, -1L and 1.
            return DoPrintFile(fileid, catalogid, dwgFilePath, isBarCode, unplotlayer, deviceName, mediaName, styleSheet, toFile, extent, null, minPoint, maxPoint, -1L, 1, sealids, out barCode, out pltFile, out errorMessage);
        }
    }
}
