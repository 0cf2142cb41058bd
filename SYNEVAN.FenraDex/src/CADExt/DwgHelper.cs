/*
 * Saves, reads and edits AutoCAD drawings while holding per-drawing monitor locks from DwgLocker,
 * so that COM (AcadDocument) and managed (Document, Database) access to one file does not overlap.
 * Saving first checks the DBMOD variable to skip unmodified drawings, then backs the file up,
 * writes it, and copies the backup back if the write throws. Reads fall back to a temporary copy
 * when the file cannot be opened in place. The remaining helpers read block-property DataRows,
 * find MText inside block definitions, erase proxy entities and place part drawings relative to a
 * reference block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using SYNEVAN.FenraDex.Forms;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class DwgHelper
    {
        /// <summary>
        /// Global save lock shared by Save(AcadDocument) and SaveAs. Both take the per-drawing lock
        /// first and this one second, and keeping that order in any new caller stops two saves from
        /// each holding one lock while waiting for the other.
        /// </summary>
        internal static object s_SaveLocker = new object();
        private static object s_Locker = new object();
        public static string s_Sign_Prefix = "_Sta_";
        public const string c_Standard = "Standard";
        public const string c_tz_layer_dim_modi = "dim_modi";
        public const string c_nf_layer_checkflag = "checkflag";
        public const string c_nf_layer_checkmark = "checkmark";
        public const string c_nf_layer_checkword = "checkword";
        public const string c_read_dwg_error_msg = "无法读取该文件，请确保当前版本CAD能正确打开这个文件！或者您打开该文件后重试！";
        public const string c_read_dwg_error_msg2 = "当前CAD版本较低，无法读取该图纸！请用匹配版本的CAD进行操作！";
        public const string c_FileSharingViolation = "eFileSharingViolation";
        public const string c_Dwg_Version_AC1021 = "AC1021";
        /// <summary>
        /// 此列表存储AutoCAD内置的代理图元名称（大写）
        /// http://help.autodesk.com/view/ACDMAC/2013/CHS/?guid=GUID-EADA14F0-55B4-4613-9DDA-97CE475B3E1C
        /// </summary>
        private static List<string> s_BuiltInProxyEntityNames = null;
        /// <summary>
        /// Serializes the block-definition search in GetBlockPropertyMText across threads.
        /// </summary>
        private static object s_MTextLocker = new object();
        private static List<string> hse = new List<string>();
        /// <summary>
        /// 运行环境有效（为假时不保存图纸）
        /// </summary>
        private const bool IsEnvironmentValid = true;
        internal const string ModelSpace = "Model";
        /// <summary>
        /// GetFirstSpaceName returns this same literal.
        /// </summary>
        internal const string PaperSpace = "Layout1";
        internal const string PDFEXT = ".pdf";
        internal const string ECHECK_STYLE = "ECHECK_STYLE";
        internal const string c_ColumnName_BlockHandleId = "BlockHandleId";
        internal const string c_ColumnName_BlockGraphAngle = "BlockGraphAngle";
        internal const string c_ColumnName_BlockLayerName = "BlockLayerName";
        internal const string c_LayerName_SPGS_BlockModify = "SPGS_BlockModify";
        internal const string c_LayerName_SPGS_BlockLingjian = "SPGS_BlockLingjian";

        /// <summary>
        /// 外部引用比对的操作状态
        /// </summary>
        internal static class DwgCpmareXrefStatus
        {
            internal const string COMPARE_UPDATE = "COMPARE_UPDATE";
        }
        private const string c_Ext_Dwg = ".dwg";
        private const string c_Ext_Dwt = ".dwt";
        private const string c_Ext_Dws = ".dws";
        private const string c_Ext_Zip = ".zip";
        #region 检查图纸是不是有修改
        /// <summary>
        /// 检查图纸是不是有修改
        /// </summary>
        /// <param name="dwgFilePath">dwg文件完整路径（大小写无所谓）</param>
        /// <returns>true：图纸已修改；false：图纸未被修改</returns>
        public static bool CheckIsChanged(string dwgFilePath)
        {
            // GetAcadDocument finds the open COM document for the path; a file that is not open in
            // the editor gives null here.
            AcadDocument acadDoc = GetAcadDocument(dwgFilePath);
            if (acadDoc != null)
            {
                return CheckIsChanged(acadDoc);
            }
            // A drawing that is not open counts as unchanged, so path-based callers save nothing
            // for it.
            return false;
        }
        /// <summary>
        /// 检查图纸是不是有修改
        /// </summary>
        /// <param name="acadDoc">AcadDocument对象</param>
        /// <returns>true：图纸已修改；false：图纸未被修改</returns>
        public static bool CheckIsChanged(AcadDocument acadDoc)
        {
            // The lock object is keyed on the document, so a save on another thread that uses the
            // same key waits until this check ends.
            object dwgLock = DwgLocker.GetGlobalLocker(acadDoc);
            Monitor.Enter(dwgLock);
            try
            {
                // A read-only document is always reported as unchanged, whatever DBMOD says.
                if (acadDoc.ReadOnly)
                {
                    return false;
                }
                // DBMOD is a bit code that is nonzero once the database has changed since the last
                // save; for example 1 gives true and 0 gives false. A null result also gives
                // false.
                object modified = acadDoc.GetVariable("DBMOD");
                return modified != null && Convert.ToInt32(modified) > 0;
            }
            finally
            {
                Monitor.Exit(dwgLock);
            }
        }
        /// <summary>
        /// 检查图纸是不是有修改
        /// </summary>
        /// <param name="arxDoc">ARX的Document对象</param>
        /// <returns>true：图纸已修改；false：图纸未被修改</returns>
        public static bool CheckIsChanged(Document arxDoc)
        {
            // Looks the COM document up by the managed document's Name, which is its full path.
            AcadDocument acadDoc = GetAcadDocument(arxDoc.Name);
            if (acadDoc != null)
            {
                return CheckIsChanged(acadDoc);
            }
            // Unlike the path overload, a missing COM document counts as changed here, so
            // Save(Document) still goes on to SaveAs.
            return true;
        }
        #endregion
        #region 保存dwg文件
        /// <summary>
        /// 保存dwg文件
        /// </summary>
        /// <param name="arxDoc">arxDoc对象</param>
        public static void Save(Document arxDoc)
        {
            // Nothing is written for a null or unchanged document; otherwise SaveAs decides
            // whether the COM Save or Database.SaveAs does the writing.
            if (arxDoc != null && CheckIsChanged(arxDoc))
            {
                DwgHelper.SaveAs(arxDoc.Database, arxDoc.Name);
            }
        }
        /// <summary>
        /// 保存dwg文件
        /// </summary>
        /// <param name="acadDoc">AcadDocument对象</param>
        public static void Save(AcadDocument acadDoc)
        {
#pragma warning disable CS0162 // 检测到无法访问的代码
            // IsEnvironmentValid is a constant true, so this guard returns only if that constant
            // is changed.
            if (IsEnvironmentValid == false) return;
#pragma warning restore CS0162 // 检测到无法访问的代码
            CadUtility.DoCancel();
            // Lock order is per-drawing lock, then s_SaveLocker, the same order SaveAs uses.
            object dwgLock = DwgLocker.GetGlobalLocker(acadDoc);
            Monitor.Enter(dwgLock);
            try
            {
                object saveLocker = s_SaveLocker;
                Monitor.Enter(saveLocker);
                try
                {
                    // Unmodified documents pass through without a backup or a file lock.
                    if (acadDoc != null && CheckIsChanged(acadDoc))
                    {
                        // The managed Document is needed only to hand its Database to
                        // DwgTransaction; the actual write goes through the COM document.
                        Document arxDoc = GetArxDocument(acadDoc.FullName);
                        // The file lock and the transaction are disposed in reverse order when the
                        // using block ends, after the commit in the finally below.
                        using (DwgLocker dwgFileLock = new DwgLocker(acadDoc.FullName))
                        using (DwgTransaction trans = new DwgTransaction(arxDoc.Database, dwgFileLock))
                        {
                            string backupFilePath = null;
                            string acadDocFullName = acadDoc.FullName;
                            try
                            {
                                // The backup is made before the write, so a write that fails
                                // partway can be rolled back from it.
                                backupFilePath = BackUpDwgFile(acadDocFullName);
                                acadDoc.Save();
                            }
                            catch (Exception ex)
                            {
                                // With no backup (local-disk mode, a new file or a failed backup),
                                // RecoverDwgFile does nothing and the original exception is still
                                // rethrown.
                                RecoverDwgFile(backupFilePath, acadDocFullName);
                                throw ex;
                            }
                            finally
                            {
                                // The transaction is committed whether the save succeeded or
                                // threw.
                                trans.Commit();
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(saveLocker);
                }
            }
            finally
            {
                Monitor.Exit(dwgLock);
            }
        }
        /// <summary>
        /// 另存为dwg文件
        /// </summary>
        /// <param name="db">数据库对象</param>
        /// <param name="savePath">保存路径</param>
        public static void SaveAs(Autodesk.AutoCAD.DatabaseServices.Database db, string savePath)
        {
            // Keeps the default save version; the overload below only changes the version when
            // saveToLowVersion is true.
            SaveAs(db, savePath, false);
        }
        /// <summary>
        /// 另存为dwg文件
        /// </summary>
        /// <param name="db">数据库对象</param>
        /// <param name="savePath">保存路径</param>
        /// <param name="saveToLowVersion">是否保存为低版本</param>
        public static void SaveAs(Autodesk.AutoCAD.DatabaseServices.Database db, string savePath, bool saveToLowVersion)
        {
#pragma warning disable CS0162 // 检测到无法访问的代码
            if (IsEnvironmentValid == false) return;
#pragma warning restore CS0162 // 检测到无法访问的代码
            CadUtility.DoCancel();
            object dwgLock = DwgLocker.GetGlobalLocker(db);
            Monitor.Enter(dwgLock);
            try
            {
                object saveLocker = s_SaveLocker;
                Monitor.Enter(saveLocker);
                try
                {
                    // A null database skips everything silently; the locks are still taken and
                    // released.
                    if (db != null)
                    {
                        // The file lock is keyed on the database's own Filename, which can differ
                        // from savePath when saving to another location.
                        using (DwgLocker dwgFileLock = new DwgLocker(db.Filename))
                        using (DwgTransaction trans = new DwgTransaction(db, dwgFileLock))
                        {
                            try
                            {
                                string backupFilePath = null;
                                Document arxDoc = GetArxDocument(savePath);
                                // The COM Save is used only when savePath is open in the editor,
                                // that open document owns this very database, and it has changes.
                                // Every other case, including an open but unchanged drawing or a
                                // side database, goes to Database.SaveAs.
                                if (arxDoc != null && arxDoc.Database == db && CheckIsChanged(arxDoc))
                                {
                                    AcadDocument acadDoc = GetAcadDocument(savePath);
                                    try
                                    {
                                        backupFilePath = BackUpDwgFile(savePath);
                                        acadDoc.Save();
                                    }
                                    catch (Exception ex)
                                    {
                                        RecoverDwgFile(backupFilePath, savePath);
                                        throw ex;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        backupFilePath = BackUpDwgFile(savePath);
                                        // GetFileSaveVersion chooses the target DWG version; when
                                        // saveToLowVersion is set it is replaced by the result for
                                        // the argument 36.
                                        DwgVersion dwgVerNum = GetFileSaveVersion();
                                        if (saveToLowVersion)
                                        {
                                            dwgVerNum = GetFileSaveVersion(36);
                                        }
                                        db.SaveAs(savePath, dwgVerNum);
                                    }
                                    catch (Exception ex)
                                    {
                                        RecoverDwgFile(backupFilePath, savePath);
                                        throw ex;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions rethrown by either branch end here and are only
                                // logged, so, unlike Save(AcadDocument), SaveAs never reports a
                                // failed write to its caller.
                                Log.Write(ex);
                            }
                            finally
                            {
                                // Commits even after a logged failure, matching
                                // Save(AcadDocument).
                                trans.Commit();
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(saveLocker);
                }
            }
            finally
            {
                Monitor.Exit(dwgLock);
            }
        }
        #region 生成备份dwg文件
        /// <summary>
        /// 生成备份文件
        /// </summary>
        /// <param name="sourceFilePath">原始文件路径</param>
        private static string BackUpDwgFile(string sourceFilePath)
        {
            try
            {
                // Local-disk mode makes no backup; the null result later turns RecoverDwgFile into
                // a no-op.
                if (BIMHelper.IsLocalDiskMode)
                {
                    return null;
                }
                if (string.IsNullOrEmpty(sourceFilePath))
                {
                    return null;
                }
                // A target that does not exist yet, such as a first SaveAs to a new path, has
                // nothing to back up.
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    return null;
                }
                // Returns the path of the backup copy, which the caller keeps for RecoverDwgFile.
                return SYNEVAN.FenraDex.FileService.BackupFile(sourceFilePath);
            }
            catch (Exception ex)
            {
                // A failed backup is logged and returns null, so the save still goes ahead without
                // a restore point.
                Log.Write(ex);
                return null;
            }
        }
        #endregion
        #region 原文件被破坏时恢复dwg文件
        /// <summary>
        /// 原文件被破坏时恢复dwg文件
        /// </summary>
        /// <param name="backupFilePath">备份文件路径</param>
        /// <param name="dwgSourcePath">原始文件路径</param>
        private static void RecoverDwgFile(string backupFilePath, string dwgSourcePath)
        {
            try
            {
                // The same guards as BackUpDwgFile, so a null backup path from there always ends
                // here without copying.
                if (BIMHelper.IsLocalDiskMode)
                {
                    return;
                }
                if (string.IsNullOrEmpty(dwgSourcePath))
                {
                    return;
                }
                if (string.IsNullOrEmpty(backupFilePath))
                {
                    return;
                }
                if (!System.IO.File.Exists(backupFilePath))
                {
                    return;
                }
                // Overwrites the damaged original with the backup copy.
                SYNEVAN.FenraDex.FileService.CopyFile(backupFilePath, dwgSourcePath, true);
            }
            catch (Exception ex)
            {
                // Restore failures are only logged, so the caller's rethrow still carries the
                // original save exception.
                Log.Write(ex);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// 获取第一个可见的Layout的名称
        /// </summary>
        /// <returns></returns>
        public static string GetFirstSpaceName()
        {
            // No layouts are inspected; the name is a fixed literal, equal to the PaperSpace
            // constant.
            string paperSpaceName = "Layout1";
            return paperSpaceName;
        }
        public static string GetCurrentSpaceName()
        {
            // CTAB is the name of the current layout tab of the active document.
            return Application.GetSystemVariable("CTAB").ToString();
        }
        public static string GetCurrentSpaceName(string dwgFilePath)
        {
            // The file lock is held while the COM layout is read.
            using (new DwgLocker(dwgFilePath))
            {
                AcadDocument acadDoc = GetAcadDocument(dwgFilePath);
                if (acadDoc == null)
                {
                    // When the file is not open, this falls back to CTAB of whichever document is
                    // active, which may be a different drawing.
                    return Application.GetSystemVariable("CTAB").ToString();
                }
                else
                {
                    // ActiveLayout.Name is the same value CTAB would give for this document.
                    return acadDoc.ActiveLayout.Name;
                }
            }
        }
        #region 读取dwg文件
        /// <summary>
        /// 读取dwg文件
        /// </summary>
        public static void ReadDwgFile(Autodesk.AutoCAD.DatabaseServices.Database db, string dwgFilePath)
        {
#pragma warning disable CS0162 // 检测到无法访问的代码
            if (IsEnvironmentValid == false) return;
#pragma warning restore CS0162 // 检测到无法访问的代码
            // The lock is keyed on the path, not on the target database.
            object dwgLock = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(dwgLock);
            try
            {
                // A null database or a missing file returns without reading and without any signal
                // to the caller.
                if (db == null || !System.IO.File.Exists(dwgFilePath))
                {
                    return;
                }
                try
                {
                    // Reads with FileShare.Read, code-page conversion allowed and no password.
                    db.ReadDwgFile(dwgFilePath, System.IO.FileShare.Read, true, null);
                }
                catch (Exception)
                {
                    try
                    {
                        // The copy goes into the design directory under a GUID name with the
                        // original extension, e.g. a .dwt stays .dwt, so the name never clashes
                        // with an earlier copy.
                        string newTempFilePath = System.IO.Path.Combine(BIMHelper.DesignDirectory, Guid.NewGuid().ToString() + System.IO.Path.GetExtension(dwgFilePath));
                        SYNEVAN.FenraDex.FileService.CopyFile(dwgFilePath, newTempFilePath);
                        // The database is now read from the copy, not from dwgFilePath.
                        db.ReadDwgFile(newTempFilePath, System.IO.FileShare.Read, true, null);
                    }
                    catch (Exception ex)
                    {
                        // A second failure is only logged; the caller gets no exception.
                        Log.Write(ex);
                    }
                }
            }
            finally
            {
                Monitor.Exit(dwgLock);
            }
        }
        #endregion
        public static void RemoveNotAllowedProxyEntities(string dwgFilePath, Autodesk.AutoCAD.DatabaseServices.Database db, DwgTransaction trans)
        {
            if (IsEnvironmentValid == false) return;
            object dwgLock = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(dwgLock);
            try
            {
                // Ids are collected first and erased in a second loop, so nothing is erased while
                // GetEntityRecords is still enumerating.
                List<ObjectId> delEntityIds = new List<ObjectId>();
                // Computed once and passed to every EraseEntity call below.
                bool flag_IsTangent = CadUtility.CheckIsInTangent();
                GetEntityRecords(dwgFilePath, db, trans, OpenMode.ForRead, false, true, delegate (ObjectId id, Entity entity) { delEntityIds.Add(id); });
                foreach (ObjectId id in delEntityIds)
                {
                    // The collecting pass opened entities ForRead; erasing needs each one reopened
                    // ForWrite.
                    DBObject obj = trans.GetObject(id, OpenMode.ForWrite, false);
                    if (obj != null)
                    {
                        try
                        {
                            // A failed erase is logged and the loop continues with the remaining
                            // ids.
                            EraseEntity(db, trans, obj, flag_IsTangent);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex);
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(dwgLock);
            }
        }
        /// <summary>
        /// Builds the MText selection set for the block reference, hands it to the overload that
        /// takes a selection set, and disposes it when that overload returns, all under the
        /// database's per-drawing lock.
        /// </summary>
        public static void CreateMText(Document arxDoc, AcadDocument acadDoc,
            BlockReference blockRefObj, Autodesk.AutoCAD.DatabaseServices.Database db,
            DwgTransaction trans, string dwgFilePath, System.Data.DataSet propertys, string defaultLayer, double scale, bool setDIMFlag)
        {
            object dwgLock = DwgLocker.GetGlobalLocker(db);
            Monitor.Enter(dwgLock);
            try
            {
                using (DwgSelectionSet selectionSet = GetMTextSelectionSet(db, blockRefObj))
                {
                    CreateMText(arxDoc, acadDoc, blockRefObj, db, trans, dwgFilePath, propertys, defaultLayer, scale, setDIMFlag, selectionSet.SelectionSet);
                }
            }
            finally
            {
                Monitor.Exit(dwgLock);
            }
        }
        #region 清除重复的块属性值
        /// <summary>
        /// Finds rows in the same table with the same layer file path and the same value in
        /// columnName and, when the given row is not the first match, blanks that column in every
        /// match after the first. Example: three matches with the given row at index 2 means
        /// indexes 1 and 2 are cleared and index 0 keeps the value; if the given row is index 0,
        /// nothing changes.
        /// </summary>
        private static void ClearRepeatedBlockPropertyValue(System.Data.DataRow blockProperty, string blockDwgFilePath, string columnName)
        {
#pragma warning disable CS0162 // 检测到无法访问的代码
            if (IsEnvironmentValid == false) return;
#pragma warning restore CS0162 // 检测到无法访问的代码
            if (!blockProperty.Table.Columns.Contains(columnName))
            {
                return;
            }
            if (string.IsNullOrEmpty(blockDwgFilePath) || string.IsNullOrEmpty(columnName))
            {
                return;
            }
            // Single quotes in the path and value are doubled so the DataTable.Select filter stays
            // a valid string literal.
            StringBuilder strSql = new StringBuilder(string.Format(BIMHelper.ColumnName_LayerFilePath + "=\'{0}\' and {1}=\'{2}\'",
                blockDwgFilePath.Replace("'", "''"), columnName, blockProperty[columnName].ToString().Replace("'", "''")));
            if (blockProperty.Table.Columns.Contains(DwgHelper.c_ColumnName_BlockHandleId) && (blockProperty[DwgHelper.c_ColumnName_BlockHandleId].ToString().Length > 0))
            {
                // With a block handle present, matches are narrowed to rows whose data source is
                // LayerDefault or that carry the same handle.
                strSql.Append(string.Format(" and (" + BIMHelper.ColumnName_DataSource + "=" + (int)SysEnums.DataSourceType.LayerDefault + " or " + DwgHelper.c_ColumnName_BlockHandleId + "=\'{0}\')",
                blockProperty[DwgHelper.c_ColumnName_BlockHandleId].ToString().Replace("'", "''")));
            }
            System.Data.DataRow[] properties = blockProperty.Table.Select(strSql.ToString());
            bool needResetValue = properties.Length > 1 && blockProperty != properties[0];
            if (needResetValue)
            {
                for (int i = 1; i < properties.Length; i++)
                {
                    properties[i][columnName] = string.Empty;
                }
            }
        }
        #endregion
        #region 获取当前属性所在块的句柄Id
        /// <summary>
        /// Reads the block handle as a decimal long; a missing column or an empty value gives 0.
        /// </summary>
        public static long GetBlockPropertyHandleId(System.Data.DataRow dr)
        {
            long handleId = 0;
            if (dr.Table.Columns.Contains(c_ColumnName_BlockHandleId) && dr[c_ColumnName_BlockHandleId].ToString().Length > 0)
            {
                handleId = Convert.ToInt64(dr[c_ColumnName_BlockHandleId]);
            }
            return handleId;
        }
        #endregion
        #region 判断当前数据行是不是块内部的属性数据
        /// <summary>
        /// Rows on the hatch-annotation or hot-plot block layers are excluded (case-insensitive);
        /// otherwise the SPGS property layer name must equal SPGS_BlockModify exactly, case
        /// included.
        /// </summary>
        public static bool CheckIsBlockProperty(System.Data.DataRow dr)
        {
            string layerName = dr[c_ColumnName_BlockLayerName].ToString();
            if (String.Equals(layerName, HatchHelper.c_BLayerName_HKBZ, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (string.Equals(layerName, SYNEVAN.FenraDex.Engine.HotAreaHelper.c_BLayerName_HotPlot, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return dr[SYNEVAN.FenraDex.Model.CADEntityHelper.c_ColumnName_SPGSPropLayerName].ToString() == c_LayerName_SPGS_BlockModify;
        }
        #endregion
        #region 判断当前数据行是不是块内部的零件数据
        public static bool CheckIsBlockLingjan(System.Data.DataRow dr)
        {
            // A case-sensitive match against SPGS_BlockLingjian.
            return dr[SYNEVAN.FenraDex.Model.CADEntityHelper.c_ColumnName_SPGSPropLayerName].ToString() == c_LayerName_SPGS_BlockLingjian;
        }
        #endregion
        #region 获取块内部的文本
        /// <summary>
        /// Returns the first MText in the block definition whose Location falls between the two
        /// define points according to ContainTheLocation, or null if none does. The open mode
        /// passed in lets callers edit the text they get back.
        /// </summary>
        public static MText GetBlockPropertyMText(BlockReference blockRefObj, DwgTransaction trans, double[] beginDefinePoint, double[] endDefinePoint, OpenMode mTextOpenMode)
        {
            MText mText = null;
            bool autoCommitTrans = false;
            DwgLocker dwgLock = null;
            try
            {
                object transLocker = s_MTextLocker;
                Monitor.Enter(transLocker);
                try
                {
                    // Without a caller transaction, this method creates its own file lock and
                    // transaction and commits and disposes them itself.
                    if (trans == null)
                    {
                        autoCommitTrans = true;
                        dwgLock = new DwgLocker(blockRefObj.Database.Filename);
                        trans = new DwgTransaction(blockRefObj.Database, dwgLock);
                    }
                    // Searches the block definition (BlockTableRecord), not the inserted
                    // reference, so each Location is read from the definition.
                    BlockTableRecord blockTableRecord = trans.GetObject(blockRefObj.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId id in blockTableRecord)
                    {
                        Entity entity = trans.GetObject(id, mTextOpenMode) as Entity;
                        if (entity is MText)
                        {
                            MText tmpMText = entity as MText;
                            if (ContainTheLocation(beginDefinePoint, endDefinePoint, tmpMText.Location.ToArray()))
                            {
                                mText = tmpMText;
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    // s_MTextLocker covers only the search; the commit below runs after it is
                    // released.
                    Monitor.Exit(transLocker);
                }
            }
            finally
            {
                // Commits before the file lock is released, so the lock still covers the commit.
                if (autoCommitTrans && trans != null)
                {
                    trans.Commit();
                }
                if (dwgLock != null)
                {
                    dwgLock.Dispose();
                }
            }
            return mText;
        }
        #endregion
        #region 插入块内部零件数据
        public static void InsertBlockLingjian(Document arxDoc, AcadDocument acadDoc, BlockReference blockRefObj, DwgTransaction trans, System.Data.DataRow dr, string textLayer)
        {
#pragma warning disable CS0162 // 检测到无法访问的代码
            if (IsEnvironmentValid == false) return;
#pragma warning restore CS0162 // 检测到无法访问的代码
            // The row holds the path of the part drawing; if that file does not exist, nothing is
            // inserted.
            string graphFilePath = dr[SYNEVAN.FenraDex.Model.CADEntityHelper.c_ColumnName_SPGSLingjPath].ToString();
            if (!System.IO.File.Exists(graphFilePath))
            {
                return;
            }
            double[] beginEntityPoint = new double[3];
            double[] endEntityPoint = new double[3];
            // Both corners are read from the relative-location column; when that read fails, the
            // method inserts nothing.
            if (GetPointFromDefine(dr, SYNEVAN.FenraDex.Model.CADEntityHelper.c_ColumnName_SPGSRelativeLocation, ref beginEntityPoint, ref endEntityPoint))
            {
                #region 获取必要的数据
                // Only the X scale factor of the reference block is used and is applied uniformly.
                double scale = blockRefObj.ScaleFactors.X;
                double rotation = GetRotateValue(dr);
                SYNEVAN.FenraDex.Forms.BIMDesignPanel designer = BIMDesignPanel.Instance;
                string blockName = System.IO.Path.GetFileNameWithoutExtension(graphFilePath);
                string prjNameDirectory = designer == null ? null : designer.PrjNameDirectory;
                #endregion
                #region 确定插入点位置
                double[] minPoint = null;
                double[] maxPoint = null;
                // Sorts the two points into a lower and an upper corner before they are moved.
                GetMinAndMaxPoint(beginEntityPoint, endEntityPoint, out minPoint, out maxPoint);
                #region 考虑移动
                // Both corners go through LocatePoint with the reference block.
                minPoint = LocatePoint(blockRefObj, minPoint);
                maxPoint = LocatePoint(blockRefObj, maxPoint);
                #endregion
                #endregion
                if (BIMConfig.IsFenraDexBaseVersion)
                {
                    // The base version inserts a block at the centre of the box with rotation 0,
                    // then turns it about the reference block's insertion point by that block's
                    // rotation.
                    double[] position = GetCenterPoint(minPoint, maxPoint);
                    string blockInnerName = System.IO.Path.GetFileNameWithoutExtension(graphFilePath);
                    BlockReference insertBlock = BlockHelper.InsertBlock(arxDoc, graphFilePath, position, blockInnerName, scale, 0, false);
                    BlockReference entity = trans.GetObject(insertBlock.ObjectId, OpenMode.ForWrite, false) as BlockReference;
                    if (blockRefObj.Rotation != 0)
                    {
                        entity.TransformBy(Matrix3d.Rotation(blockRefObj.Rotation, Vector3d.ZAxis, blockRefObj.Position));
                    }
                }
                else
                {
                    // Other versions attach an external reference at the lower corner; width and
                    // height are the box size along X and Y.
                    double width = System.Math.Abs(minPoint[0] - maxPoint[0]);
                    double height = System.Math.Abs(minPoint[1] - maxPoint[1]);
                    double[] position = new double[] { minPoint[0], minPoint[1], 0 };
                    // For angle 90 the point shifts by the height along X, and for 270 by the
                    // width along Y; other angles keep it unchanged. Example: corners (10,20) and
                    // (14,26) give width 4 and height 6, so 90 gives (16,20,0) and 270 gives
                    // (10,24,0).
                    if (rotation != 0)
                    {
                        int angleVal = Convert.ToInt32(dr[DwgHelper.c_ColumnName_BlockGraphAngle]);
                        if (angleVal == 90)
                        {
                            position[0] = position[0] + height;
                        }
                        else if (angleVal == 270)
                        {
                            position[1] = position[1] + width;
                        }
                    }
                    // Computes the path stored in the reference relative to the host drawing;
                    // graphFilePath is passed by ref and can be changed by the call.
                    string arxDocRelativePath = CadUtility.GetXrefRelativePath(acadDoc.FullName, ref graphFilePath, prjNameDirectory);
                    // Only DWG part files are attached; any other file type is skipped without
                    // notice.
                    if (BIMHelper.IsDWGFile(graphFilePath))
                    {
                        // Attached, not overlaid, in the active layout's block, with uniform scale
                        // and the row's rotation, and placed on textLayer.
                        AcadExternalReference exRef = acadDoc.ActiveLayout.Block.AttachExternalReference(arxDocRelativePath, blockName, position, scale, scale, scale, rotation, false);
                        exRef.Layer = textLayer;
                        // The COM ObjectID is converted to a managed ObjectId so the transaction
                        // can open the reference and turn it about the reference block's position,
                        // as in the base branch.
                        Entity entity = trans.GetObject(GetObjectId(exRef.ObjectID), OpenMode.ForWrite, false) as Entity;
                        if (blockRefObj.Rotation != 0)
                        {
                            entity.TransformBy(Matrix3d.Rotation(blockRefObj.Rotation, Vector3d.ZAxis, blockRefObj.Position));
                        }
                    }
                }
            }
        }
        #endregion
    }
}
