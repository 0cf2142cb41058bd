/*
 * Places seal pictures or seal drawings inside a rectangle of a CAD drawing, and builds and reads
 * the checkbox list a user picks seals from. InsertSeal works out a rotation and a shifted
 * insertion corner from the rectangle's shape, the block's rotation and the first seal file's
 * orientation. It then inserts each seal file as a block or a raster image in its own slot. The
 * public ShowSealPropertys overloads turn tree nodes, drawing-info rows or DWG files into block
 * identifiers and pass them to the private overload. That overload uses GetSealsByDwgIds and
 * GetSealCheckFlag against the shared AllSealsDic, AllBlockList and AllBlockPropertys tables to
 * fill the panel, which GetCheckedSealids reads back. GetReplaceDwgRemark gathers text from a
 * drawing through the ReplaceDwgRemarkEntity callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Threading;
using System.Data;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class CadUtility
    {
        /// <summary>
        /// Inserts every non-empty file in sealfiles into the area between MinPoint and MaxPoint
        /// and returns true if at least one insertion succeeded. MinPoint can be shifted in place,
        /// so the caller's array changes. scaleType 1 matches the seal's orientation to the area,
        /// and scaleType 2 resizes inserted DWG blocks to their slot. blocks caches block
        /// references by id across calls.
        /// </summary>
        static bool InsertSeal(AcadDocument doc, Database database, DwgTransaction tran, Dictionary<long, BlockReference> blocks, DataRow sealRow,
          string layerName, double[] MinPoint, double[] MaxPoint, string[] sealfiles, int scaleType, double rotateAngle, DataSet ds)
        {
            // The lock is per database and is released in the finally block at the end, so every
            // return path frees it.
            object global_locker = DwgLocker.GetGlobalLocker(database);
            Monitor.Enter(global_locker);
            try
            {
                bool result = false;
                bool isCheckArea = scaleType == 1;
                // If either corner is null, nothing is inserted and the result stays false.
                if (MinPoint != null && MaxPoint != null)
                {
                    double scaleX = 1;
                    double scaleY = 1;
                    double scaleZ = 1;
                    long blockTableRecord = Convert.ToInt64(sealRow["ObjectId"]);
                    // Area size, for example MinPoint (10,20) and MaxPoint (110,320) give wd 100
                    // and hd 300.
                    double wd = Math.Abs(MaxPoint[0] - MinPoint[0]);
                    double hd = Math.Abs(MaxPoint[1] - MinPoint[1]);
                    // On a cache miss the reference is loaded and stored, so later seals for the
                    // same block skip the lookup.
                    BlockReference blockReference = blocks.ContainsKey(blockTableRecord) ? blocks[blockTableRecord] : null;
                    if (blockReference == null)
                    {
                        blockReference = BlockHelper.GetBlockReference(database, tran, blockTableRecord);
                        blocks[blockTableRecord] = blockReference;
                    }
                    object min = null;
                    object max = null;

                    DataRow[] rows;
                    // Extents come from a row of the passed dataset when it has one for this
                    // block, and are computed from the reference otherwise.
                    if (ds != null)
                    {
                        rows = ds.Tables[0].Select(TECH.FenraDex.Tools.SysConst.STR_02131 + blockTableRecord.ToString());
                        if (rows.Length != 0)
                        {
                            min = rows[0]["MinPoint"];
                            max = rows[0]["MaxPoint"];
                        }
                    }
                    if (min == null)
                    {
                        DwgHelper.GetExtents3d(blockReference, out min, out max);
                    }
                    // Every seal inserted below reuses the scale factors of the source block
                    // reference.
                    scaleX = blockReference.ScaleFactors.X;
                    scaleY = blockReference.ScaleFactors.Y;
                    scaleZ = blockReference.ScaleFactors.Z;
                    // An angle of 0 means the seal takes the block's own rotation.
                    if (rotateAngle == 0)
                    {
                        rotateAngle = blockReference.Rotation;
                    }
                    bool isPih = false;
                    bool isPi = false;
                    bool isPi3s = false;
                    // Only a positive angle enters the right-angle handling. Zero or negative
                    // angles go to the portrait check further down.
                    if (rotateAngle > 0)
                    {
                        // Angles are compared by their string form against the helper's values for
                        // 90, 180 and 270 degrees. Any other positive angle leaves all three flags
                        // false, and MinPoint and the sizes stay unchanged.
                        isPih = rotateAngle.ToString() == DwgHelper.GetRotatePI(90).ToString();
                        isPi = rotateAngle.ToString() == DwgHelper.GetRotatePI(180).ToString();
                        isPi3s = rotateAngle.ToString() == DwgHelper.GetRotatePI(270).ToString();
                        int isFlag = 0;
                        // scFlag is 1 for a wider area and 2 for a taller or square one. isFlag
                        // uses the same code for the first seal image. It stays 0 when that file
                        // has the STR_02203 extension or does not exist, so it then never matches
                        // scFlag.
                        int scFlag = wd > hd ? 1 : 2;
                        string extName = Path.GetExtension(sealfiles[0]);
                        if (!string.Equals(extName, TECH.FenraDex.Tools.SysConst.STR_02203, StringComparison.OrdinalIgnoreCase))
                        {
                            if (File.Exists(sealfiles[0]))
                            {
                                // The image is disposed right after its size is read, so the file
                                // is not held open during insertion.
                                using (System.Drawing.Image img = System.Drawing.Image.FromFile(sealfiles[0]))
                                {
                                    isFlag = img.Width > img.Height ? 1 : 2;
                                }
                            }
                        }
                        // A 180-degree turn about the insertion corner swings the content to the
                        // lower left. Moving the corner by (wd, hd) keeps the seal inside the
                        // area.
                        if (isPi)
                        {
                            if (isCheckArea)
                            {
                                // When the orientations differ, the seal turns a further 90
                                // degrees to 270 in total. Then only Y needs the shift, and width
                                // and height are swapped to match the turned seal.
                                if (scFlag == isFlag)
                                {
                                    MinPoint[0] += wd;
                                    MinPoint[1] += hd;
                                }
                                else
                                {
                                    rotateAngle += DwgHelper.GetRotatePI(90);
                                    MinPoint[1] += hd;
                                    //---交换
                                    ExchangeWidthAndHeight(ref wd, ref hd);
                                }
                            }
                            else
                            {
                                // Files with the STR_02223 extension keep the original corner when
                                // orientation is not checked.
                                if (string.Equals(extName, TECH.FenraDex.Tools.SysConst.STR_02223, StringComparison.OrdinalIgnoreCase))
                                {
                                    //Nothing
                                }
                                else
                                {
                                    MinPoint[0] += wd;
                                    MinPoint[1] += hd;
                                }
                            }
                        }
                        else if (isPih | isPi3s)
                        {

                            // At 90 or 270 degrees the seal's width runs along the area's height,
                            // so the flag is reversed. For example, a 100 by 300 area gives scFlag
                            // 1, which matches a wide image (isFlag 1) that becomes tall once
                            // turned.
                            scFlag = wd > hd ? 2 : 1;
                            if (isCheckArea)
                            {
                                if (scFlag == isFlag)
                                {
                                    // A 90-degree turn swings content toward negative X, so X
                                    // moves by wd. A 270-degree turn swings it toward negative Y,
                                    // so Y moves by hd. Width and height are then swapped to the
                                    // seal's own axes.
                                    if (isPih)
                                    {
                                        MinPoint[0] += wd;
                                    }
                                    else
                                    {
                                        MinPoint[1] += hd;
                                    }
                                    ExchangeWidthAndHeight(ref wd, ref hd);
                                }
                                else
                                {
                                    // On a mismatch one more quarter turn gives 180 or 360
                                    // degrees. Only the 180 case needs both axes shifted, and the
                                    // sizes are not swapped.
                                    rotateAngle += DwgHelper.GetRotatePI(90);
                                    if (isPih)
                                    {
                                        MinPoint[0] += wd;
                                        MinPoint[1] += hd;
                                    }
                                }
                            }
                            else
                            {
                                // The angle here is unchanged, so the 90 and 270 tests below agree
                                // with isPih and isPi3s.
                                if (string.Equals(extName, TECH.FenraDex.Tools.SysConst.STR_02469, StringComparison.OrdinalIgnoreCase))
                                {
                                    //Nothing
                                }
                                else if (rotateAngle.ToString() == DwgHelper.GetRotatePI(90).ToString())
                                {
                                    MinPoint[0] += wd;
                                }
                                else if (rotateAngle.ToString() == DwgHelper.GetRotatePI(270).ToString())
                                {
                                    MinPoint[1] += hd;
                                }
                                // In this branch the sizes are always swapped, including for the
                                // STR_02469 extension that skips the shift.
                                ExchangeWidthAndHeight(ref wd, ref hd);
                            }
                        }

                    }
                    else
                    {
                        // With no positive angle, a tall area is turned a quarter when its height
                        // exceeds its width by more than half the width. For example, wd 100 and
                        // hd 300 give 200 > 50, so X moves by 100, the angle gains 90 degrees and
                        // the sizes become 300 by 100. A 100 by 140 area gives 40 > 50 false and
                        // stays as it is.
                        if (wd > 0)
                        {
                            if (wd < hd)
                            {
                                if (Math.Abs(hd - wd) > wd / 2)
                                {
                                    MinPoint[0] += wd;//dwg的图签常用的105x297，cad是按照方向来进行自动调整大小的
                                    rotateAngle += DwgHelper.GetRotatePI(90);
                                    ExchangeWidthAndHeight(ref wd, ref hd);
                                }
                            }
                        }
                    }
                    // Several seal files share the area as equal columns. Each column is hd/n high
                    // and centred vertically. For example, wd 300, hd 90 and three files give
                    // 100-wide, 30-high slots, and file 1 spans X from Min+100 to Min+200 and Y
                    // from Min+30 to Max-30.
                    double tempWdPart = wd / sealfiles.Length;
                    double tempHdPart = hd / sealfiles.Length;
                    for (int i = 0; i < sealfiles.Length; i++)
                    {
                        double _width = wd;
                        double _height = hd;
                        // With a single file the slot is the whole area and uses the caller's
                        // arrays, including any shift made above.
                        double[] _MinPoint = MinPoint;
                        double[] _MaxPoint = MaxPoint;
                        string bmpFile = sealfiles[i];
                        // An empty entry is skipped but still keeps its column, because i advances
                        // for it.
                        if (string.IsNullOrEmpty(bmpFile))
                        {
                            continue;
                        }
                        if (sealfiles.Length > 1)
                        {
                            _MinPoint = new double[3];
                            _MaxPoint = new double[3];
                            _MinPoint[0] = MinPoint[0] + tempWdPart * i;
                            _MinPoint[1] = MinPoint[1] + (hd - tempHdPart) / 2;
                            _MaxPoint[0] = MinPoint[0] + tempWdPart * (i + 1);
                            _MaxPoint[1] = MaxPoint[1] - (hd - tempHdPart) / 2;
                            _width = Math.Abs(_MaxPoint[0] - _MinPoint[0]);
                            _height = tempHdPart;
                        }
                        // DWG seals are inserted as blocks at the slot centre. Other files become
                        // raster images anchored at the slot's lower corner.
                        if (BIMHelper.IsDWGFile(bmpFile))
                        {
                            try
                            {
                                double[] dPoint = DwgHelper.GetCenterPoint(_MinPoint, _MaxPoint);
                                AcadBlockReference acadBlock = doc.ActiveLayout.Block.InsertBlock(dPoint, bmpFile, scaleX, scaleY, scaleZ, rotateAngle);
                                acadBlock.Layer = layerName;
                                acadBlock.Rotation = rotateAngle;
                                // Any one successful insertion makes the result true. A failure is
                                // logged, and the loop goes on to the next file.
                                result = true;
                                // Auto-size takes the slot size in the seal's own axes, so for 90
                                // and 270 degrees the slot's width and height are swapped back
                                // first.
                                if (scaleType == 2)
                                {
                                    if (isPih | isPi3s)
                                    {
                                        ExchangeWidthAndHeight(ref _width, ref _height);
                                    }
                                    BlockHelper.SetBlockReferenceAutoSize(database, tran, acadBlock.ObjectID, _width, _height);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Write(ex);
                            }
                        }
                        else
                        {
                            try
                            {
                                // scaleX is passed as the raster scale, but the explicit width and
                                // height set next decide the final size.
                                AcadRasterImage imageObj = doc.ActiveLayout.Block.AddRaster(bmpFile, _MinPoint, scaleX, rotateAngle);
                                imageObj.Layer = layerName;
                                imageObj.ImageWidth = _width;
                                imageObj.ImageHeight = _height;
                                imageObj.Rotation = rotateAngle;
                                // The image gets a zero lineweight.
                                imageObj.Lineweight = ACAD_LWEIGHT.acLnWt000;
                                result = true;
                            }
                            catch (Exception ex)
                            {
                                Log.Write(ex);
                            }
                        }
                    }
                }
                return result;
            }
            finally
            {
                Monitor.Exit(global_locker);
            }

        }

        /// <summary>
        /// Returns true only when the file is a DWG, the close setting equals STR_02483, the
        /// document is open and the design panel reports it as a check-area file. In that case the
        /// document is closed.
        /// </summary>
        public static bool CheckAndCloseEPFile(string dwgFilePath)
        {
            if (string.IsNullOrEmpty(dwgFilePath))
            {
                return false;
            }
            if (BIMHelper.IsDWGFile(dwgFilePath) == false)
            {
                return false;
            }
            bool isCloseFilePage = (BIMConfig.GetBIMValue(TECH.FenraDex.Tools.SysConst.STR_02419))
                    == TECH.FenraDex.Tools.SysConst.STR_02483;
            if (isCloseFilePage && IsDocumentOpen2(dwgFilePath) &&
                SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.IsCheckAreaFile(dwgFilePath))
            {
                Close(dwgFilePath);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads a drawing's collected text and returns it as one string. It returns null when the
        /// database cannot be opened or when any exception escapes. DoCancel runs before the
        /// per-file lock is taken.
        /// </summary>
        public static string GetReplaceDwgRemark(string dwgFilePath)
        {
            try
            {
                DoCancel();
                object global_locker = DwgLocker.GetGlobalLocker(dwgFilePath);
                Monitor.Enter(global_locker);
                try
                {
                    ReplaceDwgRemarkEntity el = new ReplaceDwgRemarkEntity();
                    el.result = new StringBuilder();
                    bool isNewDb = false;
                    // isNewDb tells whether the database was opened here, and only such a database
                    // is disposed afterwards.
                    Database tmpDb = DwgHelper.GetDatabase(dwgFilePath, out isNewDb, false);
                    if (tmpDb == null)
                    {
                        return null;
                    }
                    using (DwgLocker locker = new DwgLocker(dwgFilePath))
                    {
                        using (DwgTransaction tran = new DwgTransaction(tmpDb, locker))
                        {
                            try
                            {
                                // Each entity batch is passed to DxrAsDaldaren. The callback stops
                                // collecting once text has been gathered, so only the first batch
                                // that holds text contributes.
                                DwgHelper.GetEntityRecords(dwgFilePath, tmpDb, tran, OpenMode.ForRead, false, el.DxrAsDaldaren);
                            }
                            finally
                            {
                                // Commit and dispose errors are swallowed so the gathered text is
                                // still returned.
                                try
                                {
                                    tran.Commit();
                                    if (isNewDb && tmpDb != null)
                                    {
                                        tmpDb.Dispose();
                                    }
                                }
                                catch
                                { }
                            }
                        }
                    }
                    // This is an empty string when no matching text entity was found.
                    return el.result.ToString();
                }
                finally
                {
                    Monitor.Exit(global_locker);
                }
            }
            catch
            {

            }
            return null;
        }
        public static string GetCadType()
        {
            return TECH.FenraDex.Tools.SysConst.STR_02495;
        }
        /// <summary>
        /// Cuts the version string two characters past the first STR_02553 match. For example, a
        /// match at index 2 returns the first 4 characters. With no match n is -1, so only the
        /// first character is returned.
        /// </summary>
        public static string GetCadVersion()
        {
            string version = CadApp.s_CadApp.Version;
            int n = version.IndexOf(TECH.FenraDex.Tools.SysConst.STR_02553);
            return version.Substring(0, n + 2);
        }
        public static int GetCadYear()
        {
            return UpgradeService.CadVersion;
        }
        public static string GetCadName()
        {
            // Joins the CAD type and year with the STR_02557 separator.
            return GetCadType() + TECH.FenraDex.Tools.SysConst.STR_02557 + GetCadYear().ToString();
        }
        /// <summary>
        /// Looks up the block row by name, then returns every property row whose filter matches
        /// that row's STR_02598 value.
        /// </summary>
        public static DataRow[] GetBlockPropertys(string blockName)
        {
            DataRow blockRow = AllBlockList[blockName];
            DataRow[] rows = AllBlockPropertys.Select(string.Format(TECH.FenraDex.Tools.SysConst.STR_02563, blockRow[TECH.FenraDex.Tools.SysConst.STR_02598]));
            return rows;
        }
        public static DataSet ShowSealPropertys(TreeNode[] filenodes, FlowLayoutPanel panel_seals)
        {
            // The panel is cleared even when the input is null or empty and null is returned.
            panel_seals.Controls.Clear();
            if (filenodes == null)
            {
                return null;
            }
            if (filenodes.Length == 0)
            {
                return null;
            }
            List<string> files = new List<string>();
            // Paths are only gathered when the seal dictionary has rows. Otherwise the empty list
            // makes the next overload return null.
            if (AllSealsDic != null && AllSealsDic.Tables[0].Rows.Count > 0)
            {
                foreach (TreeNode n in filenodes)
                {
                    string filepath = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.GetFilePath(n);
                    if (File.Exists(filepath))
                    {
                        files.Add(filepath);
                    }
                }
            }
            return ShowSealPropertys(files.ToArray(), panel_seals);
        }
        /// <summary>
        /// Takes one identifier per drawing-info row. currNode is passed on so the task's saved
        /// check states can be found.
        /// </summary>
        public static DataSet ShowSealPropertys(TreeNode currNode, DataSet dsDrawingInfo, FlowLayoutPanel panel_seals)
        {
            panel_seals.Controls.Clear();
            if (dsDrawingInfo == null)
            {
                return null;
            }
            if (dsDrawingInfo.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            List<string> ids = new List<string>();

            if (AllSealsDic != null && AllSealsDic.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drawRow in dsDrawingInfo.Tables[0].Rows)
                {
                    ids.Add(drawRow[TECH.FenraDex.Tools.SysConst.STR_02584].ToString());
                }
            }
            return ShowSealPropertys(currNode, ids.ToArray(), panel_seals);
        }
        public static DataSet ShowSealPropertys(string[] dwgFiles, FlowLayoutPanel panel_seals)
        {
            // The global lock is taken first, then each file's lock inside it, so other code
            // taking both locks must use the same order.
            object global_locker = DwgLocker.GetGlobalLocker();
            Monitor.Enter(global_locker);
            try
            {
                panel_seals.Controls.Clear();
                if (dwgFiles == null)
                {
                    return null;
                }
                if (dwgFiles.Length == 0)
                {
                    return null;
                }
                List<string> ids = new List<string>();

                if (AllSealsDic != null && AllSealsDic.Tables[0].Rows.Count > 0)
                {
                    foreach (string dwgFile in dwgFiles)
                    {
                        if (File.Exists(dwgFile))
                        {
                            object local_locker = DwgLocker.GetGlobalLocker(dwgFile);
                            Monitor.Enter(local_locker);
                            try
                            {
                                // The document is opened while the file lock is held. Its block
                                // names are upper-cased before they are used as identifiers.
                                OpenDocument(dwgFile);
                                DataTable dt = BlockHelper.GetBlockReference(dwgFile, true);

                                foreach (DataRow row in dt.Rows)
                                {
                                    BlockReference blockObj = row[TECH.FenraDex.Tools.SysConst.STR_02594] as BlockReference;
                                    string blockName = BlockHelper.GetBlockName(blockObj).ToUpper();
                                    ids.Add(blockName);
                                }
                            }
                            finally
                            {
                                Monitor.Exit(local_locker);
                            }
                        }
                    }
                }
                return ShowSealPropertys(null, ids.ToArray(), panel_seals);
            }
            finally
            {
                Monitor.Exit(global_locker);
            }
        }
        /// <summary>
        /// Maps block identifiers to the distinct seals they reference. For each identifier known
        /// to AllBlockList it returns the property rows whose seal id is non-empty, not seen before
        /// and present in AllSealsDic. For example, two blocks that both reference seal A yield a
        /// single row.
        /// </summary>
        static DataRow[] GetSealsByDwgIds(string[] relationIndetify)
        {
            object global_locker = DwgLocker.GetGlobalLocker();
            Monitor.Enter(global_locker);
            try
            {
                List<string> ids = new List<string>();
                List<DataRow> rows = new List<DataRow>();

                if (AllSealsDic != null && AllSealsDic.Tables[0].Rows.Count > 0)
                {
                    foreach (string relationIndetifyRow in relationIndetify)
                    {

                        if (AllBlockList.ContainsKey(relationIndetifyRow))
                        {
                            DataRow blockRow = AllBlockList[relationIndetifyRow];
                            DataRow[] blockPropRows = AllBlockPropertys.Select(string.Format(TECH.FenraDex.Tools.SysConst.STR_02609, blockRow[TECH.FenraDex.Tools.SysConst.STR_02641]));
                            foreach (DataRow blockPropRow in blockPropRows)
                            {
                                string sealId = blockPropRow[TECH.FenraDex.Tools.SysConst.STR_02665].ToString();
                                // ids holds the seal ids already returned, which keeps each seal
                                // to its first row.
                                if (ids.Contains(sealId) || string.IsNullOrEmpty(sealId))
                                {
                                    continue;
                                }
                                DataRow[] sealRows = AllSealsDic.Tables[0].Select(TECH.FenraDex.Tools.SysConst.STR_02697 + sealId + TECH.FenraDex.Tools.SysConst.STR_02717);
                                if (sealRows.Length > 0)
                                {
                                    ids.Add(sealId);
                                    rows.Add(blockPropRow);
                                }
                            }
                        }
                    }
                }
                return rows.ToArray();
            }
            finally
            {
                Monitor.Exit(global_locker);
            }
        }
        /// <summary>
        /// 获取印章图片的checkbox是否设置为选中状态
        /// </summary>
        /// <param name="sealId">印章ID</param>
        /// <param name="dsDefaultCheck">默认打印的印章列表</param>
        /// <param name="disabled">返回是否不能修改选中状态</param>
        /// <returns>返回选中状态</returns>
        public static bool GetSealCheckFlag(string sealId, DataSet dsDefaultCheck, out bool disabled)
        {
            // When a task dataset has rows it alone decides. A seal missing from it is unchecked,
            // and a missing column leaves disabled false or returns false. Only with no task rows
            // does the default flag in AllSealsDic apply, where DBNull counts as false.
            DataRow[] result = null;
            disabled = false;
            if (dsDefaultCheck != null && dsDefaultCheck.Tables.Count > 0 && dsDefaultCheck.Tables[0].Rows.Count > 0)
            {
                result = dsDefaultCheck.Tables[0].Select(TECH.FenraDex.Tools.SysConst.STR_02729 + sealId + TECH.FenraDex.Tools.SysConst.STR_02769);
                if (result.Length == 0)
                {
                    return false;
                }
                if (dsDefaultCheck.Tables[0].Columns.Contains(TECH.FenraDex.Tools.SysConst.STR_02791))
                {
                    disabled = result[0][TECH.FenraDex.Tools.SysConst.STR_02831].ToString() == TECH.FenraDex.Tools.SysConst.STR_02875;
                }
                if (dsDefaultCheck.Tables[0].Columns.Contains(TECH.FenraDex.Tools.SysConst.STR_02905))
                {
                    return result[0][TECH.FenraDex.Tools.SysConst.STR_02937].ToString() == TECH.FenraDex.Tools.SysConst.STR_02971;
                }
                return false;
            }
            DataSet ds = AllSealsDic;
            DataRow[] rows = ds.Tables[0].Select(TECH.FenraDex.Tools.SysConst.STR_03033 + sealId + TECH.FenraDex.Tools.SysConst.STR_03059);
            return rows.Length > 0 ? (rows[0][TECH.FenraDex.Tools.SysConst.STR_03073] != DBNull.Value && Convert.ToBoolean(rows[0][TECH.FenraDex.Tools.SysConst.STR_03109])) : false;

        }
        /// <summary>
        /// Adds one auto-sized checkbox per distinct seal row. Each box carries its property row in
        /// Tag, and its state comes from the task's saved checks. It returns that task dataset,
        /// which is null when the tree node gives year 0, and then the dictionary defaults apply.
        /// </summary>
        static DataSet ShowSealPropertys(TreeNode currNode, string[] relationIndetify, FlowLayoutPanel panel_seals)
        {
            panel_seals.Controls.Clear();
            DataRow[] blockPropRows = GetSealsByDwgIds(relationIndetify);
            if (blockPropRows == null)
            {
                return null;
            }
            if (blockPropRows.Length == 0)
            {
                return null;
            }
            int wd = 0;
            int count = 0;
            panel_seals.WrapContents = false;
            int year = 0;
            int taskId = 0;
            BIMHelper.GetTaskId(currNode, out year, out taskId);

            DataSet ds = year == 0 ? null : DataUtility.GetPrintDwgCheckSeals(taskId, year);

            foreach (DataRow blockPropRow in blockPropRows)
            {
                bool disabled = false;

                string sealId = blockPropRow[TECH.FenraDex.Tools.SysConst.STR_03141].ToString();
                CheckBox chk = new CheckBox();
                chk.Tag = blockPropRow;
                chk.AutoSize = true;
                chk.Text = blockPropRow[TECH.FenraDex.Tools.SysConst.STR_03173].ToString();
                chk.Checked = GetSealCheckFlag(sealId, ds, out disabled);
                chk.Enabled = !disabled;
                panel_seals.Controls.Add(chk);

                // wd adds each box's width plus a 3-pixel gap, and count adds the label lengths.
                // line is count / 40, so 130 characters give 3 and 200 give 5.
                wd += chk.Width + 3;
                count += chk.Text.Length;

            }
            int line = count / 40;
            if (wd > panel_seals.Width || line > 4)
            {//如果要增加FlowLayoutPanel的大小，需要通过父类调整大小
                // chkh is the height plus a third of it, for example 30 gives 40. The panel moves
                // down by that amount before it starts wrapping.
                int chkh = panel_seals.Height + (int)((double)panel_seals.Height / 3);
                panel_seals.AutoSize = false;

                panel_seals.WrapContents = true;
                panel_seals.Location = new Point(0, panel_seals.Location.Y + chkh);
                panel_seals.Width = panel_seals.Parent.Width;
                panel_seals.Parent.Height = panel_seals.Height * 3;//至少加一行
                // For more than four text lines the panel and its parent grow by that factor. The
                // form grows by a quarter and moves up by half of that, so an 800-high form gains
                // 200 and rises 100.
                if (line > 4)
                {
                    panel_seals.Parent.Height = panel_seals.Height * line;
                    panel_seals.Height = panel_seals.Height * line;
                    Form form = panel_seals.FindForm();
                    int max = form.Height / 4;
                    form.Height = form.Height + max;
                    form.Location = new Point(form.Location.X, form.Location.Y - max / 2);
                }
                else if (wd > panel_seals.Width)
                {
                    // When only the width overflows, the parent becomes four panel heights high
                    // and the panel doubles in height.
                    panel_seals.Parent.Height = panel_seals.Height * 4;
                    panel_seals.Height = panel_seals.Height * 2;
                }

            }
            return ds;
        }
        /// <summary>
        /// Depends on the panel holding only the checkboxes built above, each tagged with its
        /// property row. Returns the STR_03185 value of every checked box in panel order.
        /// </summary>
        public static string[] GetCheckedSealids(FlowLayoutPanel panel_seals)
        {
            List<string> ids = new List<string>();
            foreach (var checkObj in panel_seals.Controls)
            {
                CheckBox chk = checkObj as CheckBox;
                if (chk.Checked)
                {
                    DataRow blockPropRow = chk.Tag as DataRow;
                    ids.Add(blockPropRow[TECH.FenraDex.Tools.SysConst.STR_03185].ToString());

                }
            }
            return ids.ToArray();
        }
        /// <summary>
        /// Returns the first matching seal row. It returns null when the dictionary is not loaded
        /// or has no match.
        /// </summary>
        public static DataRow GetSealRow(string sealid)
        {
            DataSet ds = AllSealsDic;
            if (ds == null)
            {
                return null;
            }
            DataRow[] rows = ds.Tables[0].Select(TECH.FenraDex.Tools.SysConst.STR_03217 + sealid + TECH.FenraDex.Tools.SysConst.STR_03237);
            return rows.Length > 0 ? rows[0] : null;
        }
        /// <summary>
        /// A null or non-double[] argument gives the origin. An array must hold at least three
        /// values.
        /// </summary>
        public static Point3d GetPoint(object point)
        {

            double[] basePoint = point as double[];
            return basePoint == null ? Point3d.Origin : new Point3d(basePoint[0], basePoint[1], basePoint[2]);
        }
        /// <summary>
        /// 图签位置可能不是x，y，z都为0的
        /// </summary>
        static void ComputeTitlePosition(Entity pRep, double rotatePI, double[] start, double[] end)
        {
            // Copies the entity's real extent into start and end along one axis. That is the Y
            // range for 90 or 270 degrees and the X range for any other angle. The other axis is
            // left unchanged.
            Extents3d ext = DwgHelper.GetExtents3d(pRep);
            bool is1 = rotatePI.ToString() == DwgHelper.GetRotatePI(90).ToString();
            bool is2 = rotatePI.ToString() == DwgHelper.GetRotatePI(270).ToString();
            if (is1 | is2)
            {
                start[1] = ext.MinPoint.Y;
                end[1] = ext.MaxPoint.Y;
            }
            else
            {
                start[0] = ext.MinPoint.X;
                end[0] = ext.MaxPoint.X;
            }
        }
    }
    /// <summary>
    /// Collects text from entity batches for GetReplaceDwgRemark. result must be set before the
    /// callback runs, because the first line reads its Length.
    /// </summary>
    public class ReplaceDwgRemarkEntity
    {
        public bool DxrAsDaldaren(Database sourceDb, BlockTableRecord blockRec, Dictionary<long, Entity> entities)
        {
            if (result.Length > 0)
            {
                return false;
            }
            // Only entities on layerName, matched without regard to case, are checked. Of those,
            // only DBText is appended through the STR_03245 format, and other entity types on that
            // layer are skipped.
            foreach (KeyValuePair<long, Entity> entObj in entities)
            {
                if (string.Equals(entObj.Value.Layer, layerName, StringComparison.OrdinalIgnoreCase))
                {
                    DBText dbText = entObj.Value as DBText;
                    if (dbText == null)
                    {
                        continue;
                    }
                    result.AppendFormat(TECH.FenraDex.Tools.SysConst.STR_03245, dbText.TextString);
                }
            }
            // Returns true after a full scan, even when nothing was appended.
            return true;
        }
        public StringBuilder result { get; set; }
        public string layerName { get; set; }
    }
}
