/*
 * Resolves the xref paths stored in a drawing to full file paths, records each xref and, for the
 * top-level drawing, each raster image definition as a row in a one-table DataSet, and detaches
 * top-level xrefs when asked. In getXrefReferenceInfo, a per-path global lock is taken and an
 * empty table is built by CreateEmptyXrefDataSet. Then updateXrefsPathAndExtractXrefInfo opens the
 * database under DwgLocker and DwgTransaction, walks the xref graph, and resolves each node
 * through GetXrefFullPath. It also rewrites direct xref paths to relative form, fills rows,
 * commits, and copies server states onto rows by full path. Block records whose path was rewritten
 * are then reloaded, and DeleteExtRefs detaches and erases direct xrefs through
 * EraseXrefBlockRecord.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using SYNEVAN.FenraDex.Forms;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class CadUtility
    {
        /// <summary>
        /// Normalises the stored path in two stages, then resolves it to a full path. First, a
        /// mapped-path prefix is stripped. Otherwise, for a BIM360-style path while the project tab
        /// is shown, one of three known prefixes is replaced by the mapped flag plus a tree node's
        /// text. Second, the path is joined to the project directory or resolved against the
        /// drawing's folder. xrefPath must not be null, since StartsWith is called on it first.
        /// </summary>
        public static string GetXrefFullPath(string dwgFilePath, string xrefPath, string prjNameDirectory)
        {
            BIMDesignPanel main = BIMDesignPanel.Instance;
            // A path that already carries the mapped flag only loses the flag; the BIM360
            // rewriting below is skipped for it.
            if (xrefPath.StartsWith(CadHelper.MappedPathFlag))
            {
                xrefPath = xrefPath.Substring(CadHelper.MappedPathFlag.Length);
            }
            else if (xrefPath.Contains(CadHelper.BIM360PathFlag))
            {
                if (BIMHelper.ShowProjectTab)
                {
                    TreeNode prjRootNode = main.GetXRefRootNode();
                    TreeNode workAreaRootNode = main.GetWorkAreaRootNode(dwgFilePath);
                    // Both tree nodes are needed, because each prefix pattern is built from one or
                    // both node texts; if either is missing, the BIM360 path is left unchanged.
                    if (prjRootNode != null && workAreaRootNode != null)
                    {
                        // With project node P and work area W, the three patterns are
                        // BIM360ProjectPath + ":P\xrefs", BIM360ProjectPath + ":W\P\xrefs" and
                        // BIM360ProjectPath + ":W\W\". The first two map to the mapped flag +
                        // "P\", the third to the mapped flag + "W\".
                        string exists1 = CadHelper.BIM360ProjectPath + ":" + prjRootNode.Text + "\\xrefs";
                        string exists2 = CadHelper.BIM360ProjectPath + ":" + workAreaRootNode.Text + "\\" + prjRootNode.Text + "\\xrefs";
                        string replaced = CadHelper.BIM360ProjectPath + ":" + workAreaRootNode.Text + "\\" + workAreaRootNode.Text + "\\";
                        // Only the first pattern found is replaced; the else-if order gives
                        // exists1 priority over exists2, and both over the doubled work-area form.
                        if (xrefPath.Contains(exists1))
                        {
                            xrefPath = xrefPath.Replace(exists1, CadHelper.MappedPathFlag + prjRootNode.Text + "\\");
                        }
                        else if (xrefPath.Contains(exists2))
                        {
                            xrefPath = xrefPath.Replace(exists2, CadHelper.MappedPathFlag + prjRootNode.Text + "\\");
                        }
                        else if (xrefPath.Contains(replaced))
                        {
                            xrefPath = xrefPath.Replace(replaced, CadHelper.MappedPathFlag + workAreaRootNode.Text + "\\");
                        }
                    }
                }
            }

            string xrefFullPath = null;
            // The project directory is re-checked against the drawing before use, so the caller's
            // value may be replaced here.
            prjNameDirectory = BIMHelper.CheckPrjNameDirectory(dwgFilePath, prjNameDirectory);
            // A path whose root matches a panel root node is joined to the project directory after
            // removing the "$prjroot$" token. The removal is case-sensitive, and Path.Combine
            // returns the second argument alone when it is already rooted.
            if (!string.IsNullOrEmpty(prjNameDirectory) && main != null && main.ExistsRootNode(xrefPath))
            {
                xrefFullPath = Path.Combine(prjNameDirectory, xrefPath.Replace("$prjroot$", string.Empty));
            }
            else
            {
                // When prjNameDirectory is empty, the StartsWith test below is true for any path,
                // so resolution falls to the drawing-relative branch.
                string currentDwgFilePath = BIMHelper.CheckAndResetToPrjNameDirectoryPath(dwgFilePath, prjNameDirectory);
                if (currentDwgFilePath.StartsWith(prjNameDirectory, StringComparison.OrdinalIgnoreCase))//位于项目目录
                {
                    string currentDwgDirectory = Path.GetDirectoryName(currentDwgFilePath);
                    // Relative xref paths such as "..\x.dwg" are resolved against the folder of
                    // the drawing that holds them, not against the project root.
                    xrefFullPath = BIMHelper.GetAbsolutePath(currentDwgDirectory, xrefPath, prjNameDirectory);
                }
                else
                {
                    // A drawing outside the project directory gets its path joined to the project
                    // directory after removing the "$PROJECTFOLDER$" token.
                    xrefFullPath = Path.Combine(prjNameDirectory, xrefPath.Replace("$PROJECTFOLDER$", string.Empty));
                }
            }

            // Collapses a doubled folder produced by joining: "A\Drawings-Out\Drawings-Out\b.dwg"
            // becomes "A\Drawings-Out\b.dwg". Only one doubling per occurrence is removed.
            if(xrefFullPath.Contains("Drawings") && xrefFullPath.Contains("Drawings-Out"))
            {
                xrefFullPath = xrefFullPath.Replace(@"Drawings-Out\Drawings-Out", @"Drawings-Out");
            }

            return xrefFullPath;
        }
        /// <summary>
        /// Appends one row per distinct xref of dwgFilePath to xrefDataSet.Tables[0]. It returns
        /// null if the file is missing or cannot be opened; otherwise it returns the ids of block
        /// records whose PathName was rewritten, which may be empty. exists_fullpaths is shared by
        /// the caller, so a full path seen earlier yields no new row. An empty parentXrefName marks
        /// the host level, where path rewriting and raster handling happen.
        /// </summary>
        private static ObjectIdCollection updateXrefsPathAndExtractXrefInfo(
            int fileID, DataSet xrefDataSet, string prjNameDirectory, string dwgFilePath, string parentXrefName, int xrefLevel, List<string> exists_fullpaths)
        {
            bool isHostDwg = false;
            Database xrefDatabase = null;
            ObjectIdCollection relativePathChangedIds = null;
            if (!File.Exists(dwgFilePath))
            {
                return null;
            }
            List<DataRow> childRows = new List<DataRow>();
            // Whether the drawing is open as a document is passed on to GetHostDwgXrefGraph
            // through the null check below.
            Document dwgDoc = DwgHelper.GetArxDocument(dwgFilePath);
            try
            {
                // The DwgLocker is held for the whole read, rewrite and server merge, and the
                // transaction is nested inside it.
                using (DwgLocker hostLocker = new DwgLocker(dwgFilePath))
                {
                    // isHostDwg decides, in the outer finally, whether this method disposes the
                    // database it obtained.
                    xrefDatabase = DwgHelper.GetDatabase(dwgFilePath, out isHostDwg, false);
                    if (xrefDatabase == null)
                    {
                        return null;
                    }
                    using (DwgTransaction hostTransaction = new DwgTransaction(xrefDatabase, hostLocker))
                    {
                        try
                        {
                            relativePathChangedIds = new ObjectIdCollection();
                            //根据模型的工作区域映射关系来解析路径
                            prjNameDirectory = BIMHelper.CheckPrjNameDirectory(dwgFilePath, prjNameDirectory);
                            XrefGraph hostDwgXrefGraph = DwgHelper.GetHostDwgXrefGraph(xrefDatabase, dwgDoc == null);
                            if (hostDwgXrefGraph != null)
                            {
                                // The loop starts at 1 because node 0 of an AutoCAD XrefGraph is
                                // the host drawing itself.
                                for (int i = 1; i < hostDwgXrefGraph.NumNodes; i++)//遍历外部参照图中的每个节点
                                {
                                    XrefGraphNode xrefNode = hostDwgXrefGraph.GetXrefNode(i);
                                    // The record is opened for write because its PathName may be
                                    // reassigned further down.
                                    BlockTableRecord xrefBlockRecord = (BlockTableRecord)hostTransaction.GetObject(xrefNode.BlockTableRecordId, OpenMode.ForWrite);
                                    if (DwgHelper.IsXrefBlockTableRecord(xrefBlockRecord))
                                    {
                                        //获取外部参照文件的完整路径（需要特殊处理)
                                        string xrefFullPath = GetXrefFullPath(dwgFilePath, xrefBlockRecord.PathName, prjNameDirectory);
                                        // The check uses ordinal, case-sensitive List.Contains on
                                        // the resolved path. If two block records resolve to the
                                        // same file, only the first gets a row, across this call
                                        // and any earlier calls sharing the list.
                                        if (exists_fullpaths.Contains(xrefFullPath))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            exists_fullpaths.Add(xrefFullPath);
                                        }
                                        //Xref可能被插入多次
                                        BlockReference xrefBlockReference = null;
                                        // Only direct references are asked for, and only the first
                                        // one is stored, so an xref inserted several times is
                                        // recorded with a single reference handle.
                                        ObjectIdCollection idcol = xrefBlockRecord.GetBlockReferenceIds(true, false);
                                        if (idcol.Count > 0)
                                        {
                                            xrefBlockReference = hostTransaction.GetObject(idcol[0], OpenMode.ForRead) as BlockReference;
                                        }
                                        //如果外部参照是主项目文件的直接子文件，尝试更改外部参照文件的路径表达式为相对路径，以便方便项目打包
                                        if (!xrefNode.IsNested)
                                        {
                                            // xrefFullPath is passed by ref, so the full path
                                            // written to the row below may be the one adjusted by
                                            // GetXrefRelativePath.
                                            string relativePath = GetXrefRelativePath(dwgFilePath, ref xrefFullPath, prjNameDirectory);
                                            // The path is rewritten only at host level, when a
                                            // relative form exists and it differs from the current
                                            // PathName ignoring case. This avoids recording
                                            // unchanged records for reload.
                                            if (string.IsNullOrEmpty(parentXrefName) && !string.IsNullOrEmpty(relativePath) && !relativePath.Equals(xrefBlockRecord.PathName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                xrefBlockRecord.PathName = relativePath;
                                                relativePathChangedIds.Add(xrefBlockRecord.Id);
                                            }
                                        }

                                        string xrefGuid = System.Guid.NewGuid().ToString();

                                        // Rows from every call go into the same table, so levels
                                        // and parents distinguish host entries from nested ones.
                                        DataRow newXrefRow = xrefDataSet.Tables[0].NewRow();
                                        newXrefRow[xrefTableFields.xref_guid.ToString()] = xrefGuid;
                                        newXrefRow[xrefTableFields.parent_xref_name.ToString()] = parentXrefName;
                                        newXrefRow[xrefTableFields.xref_level.ToString()] = xrefLevel;
                                        newXrefRow[xrefTableFields.XYOffsetChanged.ToString()] = 0;
                                        newXrefRow[xrefTableFields.ZOffsetChanged.ToString()] = 0;
                                        // With no block reference found, the reference handle and
                                        // object id columns stay DBNull.
                                        if (xrefBlockReference != null)
                                        {
                                            newXrefRow[xrefTableFields.HostDwg_XrefBlockReference_Handle.ToString()] = xrefBlockReference.Handle.Value;
                                            newXrefRow[xrefTableFields.refblock_object_id.ToString()] = DwgHelper.GetObjectId(xrefBlockReference.Id);
                                        }
                                        newXrefRow[xrefTableFields.fullpath.ToString()] = xrefFullPath;
                                        // relativepath and filename come from PathName after any
                                        // rewrite above, while fullpath holds the resolved
                                        // absolute path.
                                        newXrefRow[xrefTableFields.relativepath.ToString()] = xrefBlockRecord.PathName;
                                        newXrefRow[xrefTableFields.filename.ToString()] = Path.GetFileName(xrefBlockRecord.PathName);
                                        // The name is derived with the dataset passed in, so it
                                        // can depend on rows already added by earlier calls.
                                        newXrefRow[xrefTableFields.xref_name.ToString()] = GetXrefName2(xrefDataSet, parentXrefName, xrefBlockRecord.Name, xrefLevel);
                                        newXrefRow[xrefTableFields.loaded_status.ToString()] = (int)xrefBlockRecord.XrefStatus;
                                        // Both the handle column and the objectid column receive
                                        // the block record's handle value.
                                        newXrefRow[xrefTableFields.xref_blockrecord_handle.ToString()] =
                                            xrefBlockRecord.Handle.Value;
                                        newXrefRow[xrefTableFields.xref_blockrecord_objectid.ToString()] =
                                            xrefBlockRecord.Handle.Value;

                                        xrefDataSet.Tables[0].Rows.Add(newXrefRow);
                                        childRows.Add(newXrefRow);
                                    }
                                }
                            }
                            if (string.IsNullOrEmpty(parentXrefName))//嵌套的外部参照中不能附加栅格图像
                            {
                                try
                                {
                                    DBDictionary rasterImageDefs = DwgHelper.GetRasterImageDefs(xrefDatabase, hostTransaction);
                                    if (rasterImageDefs != null)
                                    {
                                        foreach (DBDictionaryEntry imageDefEntry in rasterImageDefs)
                                        {
                                            // Each image definition has its own catch, so one
                                            // failing entry is skipped without stopping the rest.
                                            // Failures reading the dictionary itself reach the
                                            // outer catch and are logged.
                                            try
                                            {
                                                string rasterFullpath = null;
                                                // rasterFullpath is filled through the ref
                                                // parameter; a null definition means the entry is
                                                // skipped with no row.
                                                RasterImageDef imgDef = DwgHelper.getRasterImageDef(hostTransaction, imageDefEntry, ref rasterFullpath, dwgFilePath, prjNameDirectory);
                                                if (imgDef == null)
                                                    continue;
                                                //如果栅格图像定义的关联图像文件的类型为外部引用（Reference），尝试更改其路径表达式为相对路径，以便方便项目打包
                                                string relativePath = GetXrefRelativePath(dwgFilePath, ref rasterFullpath, prjNameDirectory);
                                                if (!string.IsNullOrEmpty(relativePath) && !relativePath.Equals(imgDef.SourceFileName, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    imgDef.SourceFileName = relativePath;//外部栅格图像定义的表达式一定要与真实的域对象的文件路径名吻合，否则加载将无法完成
                                                    try
                                                    {
                                                        // Loading is attempted only for an existing file
                                                        // after the source path changed, and any load
                                                        // failure is ignored.
                                                        if (File.Exists(rasterFullpath))
                                                        {
                                                            imgDef.Load();
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }

                                                //把下载的栅格图像文件信息（相对路径）添加到Xref表，方便参照加载时检查
                                                string xrefGuid = System.Guid.NewGuid().ToString();

                                                DataRow newXrefRow = xrefDataSet.Tables[0].NewRow();
                                                // Despite its name, this variable holds only the
                                                // file name, and it is used for both filename and
                                                // xref_name.
                                                string fullpath = Path.GetFileName(rasterFullpath);
                                                newXrefRow[xrefTableFields.xref_guid.ToString()] = xrefGuid;
                                                newXrefRow[xrefTableFields.parent_xref_name.ToString()] = parentXrefName;
                                                newXrefRow[xrefTableFields.xref_level.ToString()] = xrefLevel;
                                                newXrefRow[xrefTableFields.XYOffsetChanged.ToString()] = 0;
                                                newXrefRow[xrefTableFields.ZOffsetChanged.ToString()] = 0;

                                                newXrefRow[xrefTableFields.fullpath.ToString()] = rasterFullpath; //待下载栅格图像原始或解析到本地的原始路径
                                                newXrefRow[xrefTableFields.relativepath.ToString()] = imgDef.SourceFileName;//XRef表中的保存的是替换为相对表达式后的路径
                                                newXrefRow[xrefTableFields.filename.ToString()] = fullpath;
                                                newXrefRow[xrefTableFields.xref_name.ToString()] = fullpath;
                                                // Image rows carry no reference handle; the
                                                // definition's handle fills both blockrecord
                                                // columns.
                                                newXrefRow[xrefTableFields.loaded_status.ToString()] = 0;
                                                newXrefRow[xrefTableFields.xref_blockrecord_handle.ToString()] = imgDef.Handle.Value;
                                                newXrefRow[xrefTableFields.xref_blockrecord_objectid.ToString()] = imgDef.Handle.Value;
                                                xrefDataSet.Tables[0].Rows.Add(newXrefRow);
                                                childRows.Add(newXrefRow);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Log.Write(e);
                                }
                            }
                        }
                        finally
                        {
                            // Commit runs in finally, so path rewrites already made are kept even
                            // if the loop throws partway.
                            hostTransaction.Commit();
                        }

                        // The count is over the whole shared table, so the server merge can run
                        // even if this call added no rows.
                        if (xrefDataSet.Tables[0].Rows.Count > 0)
                        {
                            // A missing file id is looked up by path and current project; if it is
                            // still below 1, no server states are copied.
                            if (fileID < 1)
                            {
                                fileID = DataUtility.GetFileID(dwgFilePath, WebService.s_Proj_id);
                            }
                            if (fileID > 0)
                            {
                                DataSet metaInfo = DataUtility.GetXrefReferences(fileID, dwgFilePath, prjNameDirectory);
                                foreach (DataRow refInfo in metaInfo.Tables[0].Rows)
                                {
                                    // Server state is matched by full path, case-insensitive:
                                    // guids are generated fresh per row on both sides.
                                    DataRow[] rows = DataUtility.SelectTable(xrefDataSet, xrefTableFields.fullpath.ToString(), refInfo[xrefTableFields.fullpath.ToString()].ToString());
                                    if (rows.Length > 0)
                                    {
                                        rows[0][xrefTableFields.side_id.ToString()] = refInfo[xrefTableFields.side_id.ToString()];
                                        rows[0][xrefTableFields.col_designstate_id.ToString()] = refInfo[xrefTableFields.col_designstate_id.ToString()];
                                        rows[0][xrefTableFields.col_docstate_id.ToString()] = refInfo[xrefTableFields.col_docstate_id.ToString()];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Disposal is limited to databases that GetDatabase reported through isHostDwg;
                // others are left to their owner.
                if (isHostDwg && xrefDatabase != null)
                {
                    xrefDatabase.Dispose();
                }
            }
            return relativePathChangedIds;//返回外部参照路径表达式已被修改为相对路径的引用编号，供后续步骤重新加载外部参照使用
        }
        //XRef数据表的结构
        public static DataSet CreateEmptyXrefDataSet()
        {
            // Builds the single table that the other methods reach as Tables[0]. Handle and
            // blockrecord objectid columns are strings, while refblock_object_id, levels, states
            // and offset flags are ints.
            DataSet dsExtRef = new DataSet();

            System.Data.DataTable dtExtRef = new System.Data.DataTable();
            dtExtRef.Columns.Add(xrefTableFields.xref_guid.ToString(), typeof(string));
            dtExtRef.Columns.Add(xrefTableFields.parent_xref_name.ToString(), typeof(string));
            dtExtRef.Columns.Add(xrefTableFields.xref_level.ToString(), typeof(int));
            dtExtRef.Columns.Add(xrefTableFields.col_docstate_id.ToString(), typeof(int));
            dtExtRef.Columns.Add(xrefTableFields.col_designstate_id.ToString(), typeof(int));
            dtExtRef.Columns.Add(xrefTableFields.side_id.ToString(), typeof(int));
            dtExtRef.Columns.Add(xrefTableFields.XYOffsetChanged.ToString(), typeof(int));
            dtExtRef.Columns.Add(xrefTableFields.ZOffsetChanged.ToString(), typeof(int));
            dtExtRef.Columns.Add(xrefTableFields.HostDwg_XrefBlockReference_Handle.ToString(), typeof(string));
            dtExtRef.Columns.Add(xrefTableFields.refblock_object_id.ToString(), typeof(int));
            dtExtRef.Columns.Add(xrefTableFields.fullpath.ToString(), typeof(string));
            dtExtRef.Columns.Add(xrefTableFields.relativepath.ToString(), typeof(string));
            dtExtRef.Columns.Add(xrefTableFields.filename.ToString(), typeof(string));
            dtExtRef.Columns.Add(xrefTableFields.xref_name.ToString(), typeof(string));
            dtExtRef.Columns.Add(xrefTableFields.loaded_status.ToString(), typeof(int));
            dtExtRef.Columns.Add(xrefTableFields.xref_blockrecord_handle.ToString(), typeof(string));
            dtExtRef.Columns.Add(xrefTableFields.xref_blockrecord_objectid.ToString(), typeof(string));

            dsExtRef.Tables.Add(dtExtRef);
            return dsExtRef;
        }
        /// <summary>
        /// Returns null if the file is missing; otherwise it returns a table even when extraction
        /// threw, in which case the error is logged and the rows added so far are kept. projName is
        /// used as the project directory, and extraction starts at level 1 with an empty parent
        /// name.
        /// </summary>
        private static DataSet getXrefReferenceInfo(int fileID, string projName, string dwgFilePath)
        {
            object projectLocker = DwgLocker.GetGlobalLocker(dwgFilePath);
            // The lock object comes from the same call DeleteExtRefs uses. The finally below
            // releases it on every exit, including the early null return.
            Monitor.Enter(projectLocker);
            try
            {
                if (!File.Exists(dwgFilePath))
                {
                    return null;
                }
       
                DataSet dsExtRef = CreateEmptyXrefDataSet();
                ObjectIdCollection relativePathChangedIds = null;
                List<string> exists_fullpaths = new List<string>();
                try
                {
                    relativePathChangedIds = updateXrefsPathAndExtractXrefInfo(fileID, dsExtRef, projName, dwgFilePath, string.Empty, 1, exists_fullpaths);
                }
                catch (System.Exception ex)
                {
                    Log.Write(ex);
                }
                finally
                {
                    try
                    {
                        if (relativePathChangedIds != null && relativePathChangedIds.Count > 0)
                        {
                            // Reload runs after extraction has committed and released its
                            // DwgLocker, using the ids whose PathName was rewritten. Reload errors
                            // are ignored, so the table is still returned.
                            ReloadXrefFiles(dwgFilePath, relativePathChangedIds);
                        }
                    }
                    catch
                    {
                    }
                }
                return dsExtRef;
            }
            finally
            {
                Monitor.Exit(projectLocker);
            }
        }
        /// <summary>
        /// Detaches every direct xref of the drawing and erases its references and block record.
        /// The file is saved only when at least one detach succeeded and autoSave is true. Any
        /// failure outside the per-block loop is swallowed silently.
        /// </summary>
        public static void DeleteExtRefs(string dwgFilePath, bool autoSave)
        {
            object dwgFileLocker = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(dwgFileLocker);
            try
            {
                bool isHostDwg = false;
                Database xrefDatabase = null;
                bool changed = false;
                if (!File.Exists(dwgFilePath))
                {
                    return;
                }
                try
                {
                    // Unlike extraction, the database is fetched before the DwgLocker is taken,
                    // and GetDatabase gets true as its last argument here.
                    xrefDatabase = DwgHelper.GetDatabase(dwgFilePath, out isHostDwg, true);
                    using (DwgLocker hostLocker = new DwgLocker(dwgFilePath))
                    {
                        using (DwgTransaction hostTransaction = new DwgTransaction(xrefDatabase, hostLocker))
                        {
                            try
                            {
                                // Records are gathered first and detached in a second loop, so the
                                // graph is not changed while it is still being walked.
                                List<BlockTableRecord> XrefBlocks = new List<BlockTableRecord>();
                                XrefGraph hostDwgXrefGraph = DwgHelper.GetHostDwgXrefGraph(xrefDatabase);
                                if (hostDwgXrefGraph != null)
                                {
                                    for (int i = 1; i < hostDwgXrefGraph.NumNodes; i++)
                                    {
                                        XrefGraphNode xrefNode = hostDwgXrefGraph.GetXrefNode(i);
                                        // Nested nodes are skipped, so only direct xrefs of this
                                        // drawing are detached here.
                                        if (xrefNode == null || xrefNode.IsNested)
                                            continue;
                                        BlockTableRecord xrefBlockRecord = (BlockTableRecord)hostTransaction.GetObject(xrefNode.BlockTableRecordId, OpenMode.ForWrite);
                                        if (DwgHelper.IsXrefBlockTableRecord(xrefBlockRecord))
                                        {
                                            XrefBlocks.Add(xrefBlockRecord);
                                        }
                                    }
                                }
                                foreach (BlockTableRecord btr in XrefBlocks)
                                {
                                    try
                                    {
                                        xrefDatabase.DetachXref(btr.Id);
                                        // changed is set as soon as the detach succeeds, so a
                                        // later erase failure still leads to a save when autoSave
                                        // is true.
                                        changed = true;

                                        EraseXrefBlockRecord(hostTransaction, btr);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        Log.Write(ex);
                                    }
                                }
                            }
                            finally
                            {
                                // Commit in finally keeps detaches already done even if a later
                                // step throws outside the per-block catch.
                                hostTransaction.Commit();
                            }
                        }
                        if (changed && autoSave)
                        {
                            // Saving happens after the transaction has committed but while the
                            // DwgLocker is still held.
                            DwgHelper.SaveAs(xrefDatabase, dwgFilePath);
                        }
                    }
                }
                catch { }
                finally
                {
                    try
                    {
                        // Only a database reported through isHostDwg is disposed, and any dispose
                        // error is ignored.
                        if (isHostDwg && xrefDatabase != null)
                        {
                            xrefDatabase.Dispose();
                        }
                    }
                    catch { }
                }
            }
            finally
            {
                Monitor.Exit(dwgFileLocker);
            }
        }
        /// <summary>
        /// Erases each direct reference to btr, then btr itself. Single reference erase failures
        /// and enumeration failures are ignored. The record erase sits in finally, so it is always
        /// attempted, and its exception reaches the caller; in DeleteExtRefs that exception is
        /// logged.
        /// </summary>
        public static void EraseXrefBlockRecord(DwgTransaction trans, BlockTableRecord btr) 
        {
            try
            {
                ObjectIdCollection allRefIds = btr.GetBlockReferenceIds(true, false);
                foreach (ObjectId referenceId in allRefIds)
                {
                    BlockReference blockReference = (BlockReference)trans.GetObject(referenceId, OpenMode.ForWrite);
                    try
                    {
                        blockReference.Erase(true);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            finally
            {
                btr.Erase(true);
            }
        }
        /// <summary>
        /// Deletes a sibling file named by dropping the path's last three characters and appending
        /// "pcp", so "C:\p\a.dwg" gives "C:\p\a.pcp". Errors, including a path shorter than three
        /// characters, are ignored.
        /// </summary>
        private static void retainXrefConvertedData(string dwgFilePath)
        {
            try
            {
                string pdFile = dwgFilePath.Substring(0, dwgFilePath.Length - 3) + "pcp";
                if (File.Exists(pdFile))
                {
                    FileService.DeleteFile(pdFile);
                }
            }
            catch { }
        }
    }
}
