/*
 * Keeps the external references of DWG drawings current and reads the plot and layer data that go
 * with them. UpdateAndReloadXrefReference applies the rows flagged for update: it detaches some
 * xref definitions and repoints others, then calls ReloadXrefFiles for the open document.
 * ReloadXrefFiles with an id list sends each id through ReloadXrefFilesEx inside one shared
 * transaction. The public entry points call DoCancel and then take a DwgLocker global lock object,
 * per file or application-wide, before they touch AutoCAD. The printer queries and
 * CreateOnlineCheckLayer go through the COM interop objects. GetRefFilesInfo fills the table built
 * by GetXrefFilesSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.CADExt.Forms.Plots;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class CadUtility
    {
        /// <summary>
        /// Rewrites the path by checking each root node of the design panel. If a node's text
        /// occurs in both the path and layername, every occurrence of that text in the path is
        /// replaced with a fixed string. Contains and Replace are both case-sensitive. If the panel
        /// is missing, has no roots, or no node matches, the path comes back unchanged.
        /// </summary>
        private static string GetLastDwgFileName(string dwgFilePath, string layername)
        {
            string fileName = dwgFilePath;

            List<TreeNode> lstNode = BIMDesignPanel.Instance == null ? null : BIMDesignPanel.Instance.GetRootNodes();
            if (lstNode != null)
            {
                foreach (TreeNode tn in lstNode)
                {
                    if (fileName.Contains(tn.Text) && layername.Contains(tn.Text))
                    {
                        fileName = fileName.Replace(tn.Text, "?????????????????????t.Text? ");
                    }
                }
            }
            return fileName;
        }
        /// <summary>
        /// Returns true once any row's OpStatus equals COMPARE_UPDATE and stops there. An empty
        /// array returns false.
        /// </summary>
        private static bool IsCheckedCheckBox(DataRow[] drs)
        {
            bool ischeck = false;
            foreach (DataRow dr in drs)
            {
                ischeck = dr["OpStatus"].ToString() == DwgHelper.DwgCpmareXrefStatus.COMPARE_UPDATE;
                if (ischeck)
                {
                    break;
                }
            }
            return ischeck;
        }
        /// <summary>
        /// Returns true both on success and when there is nothing to do: an empty path, null data,
        /// no design panel, a missing file or a non-DWG file. It returns false only when an
        /// exception escapes, and then errorMessage holds the exception text.
        /// </summary>
        public static bool UpdateAndReloadXrefReference(string dwgFilePath, DataSet dsRefs, bool autoSave, out string errorMessage)
        {
            errorMessage = null;
            DoCancel();
            // The lock object is chosen per file path, so callers working on different drawings do
            // not block each other. Monitor.Enter sits outside the try so that Exit runs only
            // after Enter has succeeded.
            object lockObj = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(lockObj);
            try
            {
                ObjectIdCollection xrefids = new ObjectIdCollection();
                if (string.IsNullOrEmpty(dwgFilePath) || dsRefs == null || BIMDesignPanel.Instance == null)
                {
                    return true;
                }
                if (!File.Exists(dwgFilePath) || !DwgHelper.IsDWGFile(dwgFilePath))
                {
                    return true;
                }
                try
                {
                    using (DwgLocker locker = new DwgLocker(dwgFilePath))
                    {
                        bool isModefied = false;
                        // Only rows whose OpStatus is COMPARE_UPDATE are processed. The other rows
                        // in table 0 are left as they are.
                        DataRow[] drs = dsRefs.Tables[0].Select("OpStatus = '" + DwgHelper.DwgCpmareXrefStatus.COMPARE_UPDATE + "'");
                        if (drs.Length > 0)
                        {
                            bool isNewCreated = false;
                            // GetDatabase reports through isNewCreated whether it created the
                            // database. That flag decides whether the finally block disposes it.
                            Database dbWork = DwgHelper.GetDatabase(dwgFilePath, out isNewCreated, true);
                            using (DwgTransaction trans = new DwgTransaction(dbWork, locker))
                            {
                                try
                                {
                                    foreach (DataRow dr in drs)
                                    {
                                        string optype = dr["DataOpType"].ToString();
                                        string dbname = dr["DbName"].ToString();
                                        // Both handle columns go through Convert.ToInt64, so a
                                        // DBNull or non-numeric value throws. The outer catch then
                                        // reports that exception and the method returns false.
                                        long moriginalHandle = Convert.ToInt64(dr["MDbHandle"]);
                                        long xrefHandle = Convert.ToInt64(dr["XrefDbHandle"]);
                                        ObjectId xrefid = DwgHelper.GetObjectId(dbWork, xrefHandle, false);
                                        // Rows whose stored handle no longer resolves to a live
                                        // block reference with an xref definition are skipped
                                        // quietly. They are neither detached nor repathed.
                                        if (xrefid.IsNull || xrefid.IsErased)
                                        {
                                            continue;
                                        }
                                        BlockReference bref = trans.GetObject(xrefid, OpenMode.ForWrite) as BlockReference;
                                        if (bref == null)
                                        {
                                            continue;
                                        }
                                        BlockTableRecord btr = trans.GetObject(bref.BlockTableRecord, OpenMode.ForWrite) as BlockTableRecord;
                                        if (!DwgHelper.IsXrefBlockTableRecord(btr))
                                        {
                                            continue;
                                        }
                                        // The operation type is matched case-insensitively against
                                        // literal tag strings. A row that matches neither tag is
                                        // passed over.
                                        if (string.Equals(optype, "//DataOpDelTag//", StringComparison.OrdinalIgnoreCase))
                                        {
                                            dbWork.DetachXref(btr.Id);
                                            isModefied = true;
                                            continue;
                                        }
                                        if (string.Equals(optype, "//DataOpModTag//", StringComparison.OrdinalIgnoreCase))
                                        {
                                            // The new path is built from the host file name, after
                                            // GetLastDwgFileName has rewritten it, and is then
                                            // made relative to the row's DbName by
                                            // BIMHelper.GetRelativePath.
                                            string fn = GetLastDwgFileName(dwgFilePath, dbname);
                                            btr.PathName = BIMHelper.GetRelativePath(fn, dbname);
                                            xrefids.Add(btr.Id);
                                            isModefied = true;
                                            continue;
                                        }
                                    }
                                }
                                finally
                                {
                                    // The commit runs even if the loop threw, so changes made
                                    // before the failure are kept. The save happens only if at
                                    // least one detach or repath took place and autoSave is set.
                                    trans.Commit();
                                    if (isModefied && autoSave)
                                    {
                                        DwgHelper.SaveAs(dbWork, dwgFilePath);
                                    }
                                    if (isNewCreated)
                                    {
                                        dbWork.Dispose();
                                    }
                                }
                            }
                        }
                        // This reload runs even when no row was flagged. It acts on the open
                        // document for this path, not on dbWork.
                        ReloadXrefFiles(dwgFilePath);
                    }
                    return true;
                }
                catch (System.Exception ex)
                {
                    errorMessage = ex.Message;
                    CADExt.CadApp.WriteLog("BfEventsSinkManager.UpdateAndReloadXrefReference() ? ", ex);
                    return false;
                }
                finally
                {
                    // The path is lowercased before use as the s_file_refs key, so entries
                    // differing only in case map to one key. The entry is removed on success and
                    // on failure alike.
                    if (s_file_refs.ContainsKey(dwgFilePath.ToLower()))
                    {
                        s_file_refs.Remove(dwgFilePath.ToLower());
                    }
                }
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }
        /// <summary>
        /// Reloads every attached xref of the drawing that is open for dwgFilePath. It does nothing
        /// if that drawing is not open. Errors are logged and not rethrown.
        /// </summary>
        public static void ReloadXrefFiles(string dwgFilePath)
        {
            #region
            try
            {
                Document dwg = DwgHelper.GetArxDocument(dwgFilePath);
                if (dwg == null)
                {
                    return;
                }
                using (DwgLocker locker = new DwgLocker(dwg))
                {
                    using (DwgTransaction trans = new DwgTransaction(dwg.Database, locker))
                    {
                        try
                        {
                            XrefGraph graph = DwgHelper.GetHostDwgXrefGraph(dwg.Database);
                            if (graph != null)
                            {
                                ObjectIdCollection xrefids = new ObjectIdCollection();
                                // In the AutoCAD XrefGraph, node 0 is the host drawing, so the
                                // loop starts at 1.
                                for (int i = 1; i < graph.NumNodes; i++)
                                {
                                    XrefGraphNode xNode = graph.GetXrefNode(i);
                                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(xNode.BlockTableRecordId, OpenMode.ForRead);
                                    // Definitions with no direct block reference are left out, so
                                    // unreferenced xrefs are not reloaded. All matching
                                    // definitions are then reloaded in a single ReloadXrefs call.
                                    if (DwgHelper.IsXrefBlockTableRecord(btr) && btr.GetBlockReferenceIds(true, false).Count > 0)
                                    {
                                        xrefids.Add(btr.Id);
                                    }
                                }
                                if (xrefids.Count > 0)
                                {
                                    dwg.Database.ReloadXrefs(xrefids);
                                }
                            }
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
            #endregion
        }
        /// <summary>
        /// brefid is read as a BlockTableRecord, not as a BlockReference. This method does not
        /// commit; the caller's transaction covers the reads.
        /// </summary>
        static void ReloadXrefFilesEx(string projectPath, Database dwgdb, DwgTransaction trans, ObjectId brefid)
        {
            try
            {
                string dwgFilePath = dwgdb.Filename;
                BlockTableRecord bref = trans.GetObject(brefid, OpenMode.ForRead, false) as BlockTableRecord;
                if ((bref != null) && !bref.IsErased)
                {
                    // The existence check runs only when a project path is known. With a null or
                    // empty projectPath, the reload goes ahead without checking the file.
                    if (!string.IsNullOrEmpty(projectPath))
                    {
                        string xrefpath = GetXrefFullPath(dwgFilePath, bref.PathName, projectPath);
                        if (!File.Exists(xrefpath))
                        {
                            return;
                        }
                    }
                    XrefGraph graph = DwgHelper.GetHostDwgXrefGraph(dwgdb);
                    if (graph != null)
                    {
                        ObjectIdCollection xrefids = new ObjectIdCollection();
                        for (int i = 1; i < graph.NumNodes; i++)
                        {
                            XrefGraphNode xNode = graph.GetXrefNode(i);
                            BlockTableRecord btr = (BlockTableRecord)trans.GetObject(xNode.BlockTableRecordId, OpenMode.ForRead);
                            // Every xref definition whose PathName matches this record's path,
                            // ignoring case, is reloaded together with it. For example, two
                            // definitions that both point to the same relative path are reloaded
                            // in one call.
                            if ((bref != null) && DwgHelper.IsXrefBlockTableRecord(btr) && btr.PathName.Equals(bref.PathName, StringComparison.OrdinalIgnoreCase))
                            {
                                xrefids.Add(btr.Id);
                            }
                        }
                        if (xrefids.Count > 0)
                        {
                            dwgdb.ReloadXrefs(xrefids);
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
        }
        /// <summary>
        /// Wraps a single id into a collection so the list overload can do the work.
        /// </summary>
        public static void ReloadXrefFile(string dwgFilePath, ObjectId xrefid)
        {
            ObjectIdCollection xrefids = new ObjectIdCollection();
            xrefids.Add(xrefid);
            ReloadXrefFiles(dwgFilePath, xrefids);
        }
        public static void ReloadXrefFiles(string dwgFilePath, ObjectIdCollection xrefids)
        {
            try
            {
                string projectPath = null;
                // An empty collection returns before the document lookup and before any lock is
                // taken.
                if (xrefids.Count == 0)
                {
                    return;
                }
                Document dwg = DwgHelper.GetArxDocument(dwgFilePath);
                if (dwg == null)
                {
                    return;
                }
                using (DwgLocker locker = new DwgLocker(dwg))
                {
                    // The project directory comes from the design panel when one exists. Otherwise
                    // it stays null, and ReloadXrefFilesEx then skips the file-existence check.
                    if (BIMDesignPanel.Instance != null)
                    {
                        projectPath = BIMDesignPanel.Instance.PrjNameDirectory;
                    }
                    using (DwgTransaction trans = new DwgTransaction(dwg.Database, locker))
                    {
                        try
                        {
                            // Each id is reloaded on its own, and ReloadXrefFilesEx catches its
                            // own exceptions. One failing id therefore does not stop the rest, and
                            // the shared transaction is still committed.
                            foreach (ObjectId objId in xrefids)
                            {
                                ReloadXrefFilesEx(projectPath, dwg.Database, trans, objId);
                            }
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
        }
        /// <summary>
        /// Lists the plot device names of the active layout through COM. It returns null when there
        /// is no application, no active document, or any exception, including a result that is not
        /// a string array.
        /// </summary>
        public static string[] GetPrinterName()
        {
            try
            {
                DoCancel();

                // With no path argument, GetGlobalLocker returns the lock shared by the
                // application-wide queries. These calls therefore serialize with one another.
                object lockObj = DwgLocker.GetGlobalLocker();
                Monitor.Enter(lockObj);
                try
                {
                    if (CADExt.CadApp.s_CadApp == null)
                    {
                        return null;
                    }
                    if (CADExt.CadApp.s_CadApp.ActiveDocument == null)
                    {
                        return null;
                    }
                    Autodesk.AutoCAD.Interop.Common.AcadLayout layout = CADExt.CadApp.s_CadApp.ActiveDocument.ActiveLayout.Block.Layout;
                    return layout.GetPlotDeviceNames() as string[];
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Lists the plot style table names of the active layout through COM. It has the same
        /// null-on-failure behaviour as GetPrinterName.
        /// </summary>
        public static string[] GetPrintStyle()
        {
            try
            {
                DoCancel();

                object lockObj = DwgLocker.GetGlobalLocker();
                Monitor.Enter(lockObj);
                try
                {
                    if (CADExt.CadApp.s_CadApp == null)
                    {
                        return null;
                    }
                    if (CADExt.CadApp.s_CadApp.ActiveDocument == null)
                    {
                        return null;
                    }
                    Autodesk.AutoCAD.Interop.Common.AcadLayout layout = CADExt.CadApp.s_CadApp.ActiveDocument.ActiveLayout.Block.Layout;
                    return layout.GetPlotStyleTableNames() as string[];
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Lists the paper sizes of a named printer. Each entry is built by
        /// PlotSettingsEx.CreateNewLocalMediaName from the localized name and the canonical name.
        /// </summary>
        public static string[] GetPrintSize(string printerName)
        {
            try
            {
                DoCancel();

                object lockObj = DwgLocker.GetGlobalLocker();
                Monitor.Enter(lockObj);
                try
                {
                    if (CADExt.CadApp.s_CadApp == null)
                    {
                        return null;
                    }
                    if (CADExt.CadApp.s_CadApp.ActiveDocument == null)
                    {
                        return null;
                    }
                    Autodesk.AutoCAD.Interop.Common.AcadLayout layout = CADExt.CadApp.s_CadApp.ActiveDocument.ActiveLayout.Block.Layout;
                    // The device has to be assigned and its info refreshed before the media names
                    // are read. Otherwise the list would describe the device that was configured
                    // before. The active layout keeps printerName as its device afterwards.
                    layout.ConfigName = printerName;
                    layout.RefreshPlotDeviceInfo();
                    string[] canonical_mediname = layout.GetCanonicalMediaNames() as string[];
                    List<string> lstResult = new List<string>();
                    // If GetCanonicalMediaNames does not yield a string array, the cast gives
                    // null. The loop then throws, and the outer catch turns that into a null
                    // result.
                    foreach (string canonical_mname in canonical_mediname)
                    {
                        string local_mname = layout.GetLocaleMediaName(canonical_mname);
                        string itemname = PlotSettingsEx.CreateNewLocalMediaName(local_mname, canonical_mname);
                        lstResult.Add(itemname);
                    }
                    return lstResult.ToArray();
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }
            }
            catch
            {
                return null;
            }
        }
        #region
        /// <summary>
        /// Splits layerNames on commas without trimming. For example, "A, B" gives "A" and " B",
        /// and an empty string gives a single empty name.
        /// </summary>
        public static void CreateOnlineCheckLayer(string fileFullPath, string layerNames, string colorName, bool activeCurrLayer, bool autoSave)
        {
            List<string> listLayer = new List<string>();
            listLayer.AddRange(layerNames.Split(','));
            CreateOnlineCheckLayer(fileFullPath, listLayer, colorName, activeCurrLayer, autoSave);
        }
        public static void CreateOnlineCheckLayer(string fileFullPath, List<string> layerNames, string colorName, bool activeCurrLayer, bool autoSave)
        {
            #region
            try
            {
                DoCancel();

                object lockObj = DwgLocker.GetGlobalLocker(fileFullPath);
                Monitor.Enter(lockObj);
                try
                {
                    // The drawing is opened first so that GetAcadDocument can find it as a COM
                    // document. If it is still not found, the method returns without changes.
                    OpenDocument(fileFullPath, false);
                    Autodesk.AutoCAD.Interop.AcadDocument doc = DwgHelper.GetAcadDocument(fileFullPath);
                    if (doc == null)
                    {
                        return;
                    }
                    for (int i = 0; i < layerNames.Count; i++)
                    {
                        string layerName = layerNames[i];
                        Autodesk.AutoCAD.Interop.Common.AcadLayer layer = DwgHelper.GetAcadLayer(doc, layerName);
                        // Only layers that are newly added get the color. Existing layers keep
                        // their own color but are still unlocked and turned on below.
                        if (layer == null)
                        {
                            layer = doc.Layers.Add(layerName);
                            layer.color = DwgHelper.GetColor(colorName);
                        }
                        layer.Lock = false;
                        layer.LayerOn = true;
                        if (activeCurrLayer)
                        {
                            // Only the first name in the list becomes the active layer. After
                            // that, the NF and TZ layers and that first layer are unlocked.
                            if (i == 0)
                            {
                                doc.ActiveLayer = layer;
                                foreach (Autodesk.AutoCAD.Interop.Common.AcadLayer auxiliarLayer in doc.Layers)
                                {
                                    if (DwgHelper.CheckIsNFLayer(auxiliarLayer.Name)
                                        || DwgHelper.CheckIsTZLayer(auxiliarLayer.Name)
                                        || (auxiliarLayer.Name.Equals(layerName, StringComparison.OrdinalIgnoreCase)))
                                    {
                                        auxiliarLayer.Lock = false;
                                    }
                                }
                            }
                        }
                    }
                    // Without autoSave, the changes stay in the open document unsaved. Any
                    // exception is logged and swallowed, and the lock is released in the inner
                    // finally.
                    if (autoSave)
                    {
                        doc.Save();
                    }
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
            #endregion
        }
        #endregion
        /// <summary>
        /// Returns null, and adds nothing, for empty text or text starting with "geopoint" in any
        /// case. Otherwise the text is normalized by DwgHelper.ResetText and a row is added to the
        /// table before it is returned. Note that text is stored under LayerName and the layerName
        /// argument under BlockName.
        /// </summary>
        static DataRow GetRow(DataTable table, string text, string layerName, Entity entity, bool edited)
        {
            DataRow row = null;
            #region
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            if (text.ToLower().StartsWith("geopoint"))
            {
                return null;
            }
            text = DwgHelper.ResetText(text);
            row = table.NewRow();
            row["IsEdited"] = edited;
            row["HandleID"] = entity.Handle.Value;
            row["LayerName"] = text;
            row["BlockName"] = layerName;
            table.Rows.Add(row);
            #endregion
            return row;
        }
        /// <summary>
        /// Only these five exact entity classes count. Polyline2d and Polyline3d are not Polyline
        /// subclasses in AutoCAD, so they return false.
        /// </summary>
        public static bool CheckIsCurveLineEntity(Entity dbEntity)
        {
            return ((dbEntity is Polyline) || (dbEntity is Arc) || (dbEntity is Autodesk.AutoCAD.DatabaseServices.Ellipse) || (dbEntity is Circle) || (dbEntity is Line));
        }
        /// <summary>
        /// True only for MText that has a non-zero id and whose block name contains the flag from
        /// FrmCheckItems.CurrBlockFlag(). Any exception during the checks gives false.
        /// </summary>
        public static bool CheckIsEZPointText(Entity dbEntity)
        {
            try
            {
                return ((dbEntity is MText) && (DwgHelper.GetObjectId(dbEntity) != 0L) && BlockHelper.GetBlockName(dbEntity).Contains(SYNEVAN.FenraDex.Forms.ECheck.FrmCheckItems.CurrBlockFlag()));
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// True for a block reference whose block name contains the same CurrBlockFlag() marker.
        /// Other entities and exceptions give false.
        /// </summary>
        public static bool CheckIsEZPointBlockReference(Entity dbEntity)
        {
            try
            {
                BlockReference bref = dbEntity as BlockReference;
                return ((bref != null) && BlockHelper.GetBlockName(bref).Contains(SYNEVAN.FenraDex.Forms.ECheck.FrmCheckItems.CurrBlockFlag()));
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Appends a row with ReferenceStatus 0 to table 0. AcceptChanges then marks every row in
        /// the set as unchanged, so none of them reads as newly added.
        /// </summary>
        static void AddXrefFileStatus(DataSet ds)
        {
            DataRow dr = ds.Tables[0].NewRow();
            dr["ReferenceStatus"] = 0;
            ds.Tables[0].Rows.Add(dr);
            ds.AcceptChanges();
        }
        /// <summary>
        /// Builds the empty one-table set that GetRefFilesInfo fills and GetRow writes into. The
        /// AddItems column holds List&lt;Entity&gt; objects in place of a scalar value.
        /// </summary>
        static DataSet GetXrefFilesSet()
        {
            DataSet ds = new DataSet();
            DataTable tableRefs = new DataTable();
            ds.Tables.Add(tableRefs);
            tableRefs.Columns.Add("IsEdited", typeof(bool));
            tableRefs.Columns.Add("HandleID", typeof(long));
            tableRefs.Columns.Add("LayerName", typeof(string));
            tableRefs.Columns.Add("BlockName", typeof(string));
            tableRefs.Columns.Add("AddItems", typeof(List<Entity>));
            return ds;
        }
        #region
        /// <summary>
        /// Returns the data set even when the file is missing, the database cannot be opened, or
        /// reading fails. In those cases it holds only the rows collected before the failure, or
        /// none.
        /// </summary>
        static DataSet GetRefFilesInfo(string dwgFilePath, string checkLayerName)
        {
            // The check layer name and the result table are attached to helper objects. Their
            // AddCheckTextRow method is passed to GetEntityRecords as the callback for each entity
            // read.
            jm getLayerForCheckNames = new jm();
            getLayerForCheckNames.eCheckLayer = checkLayerName;
            object lockObj = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(lockObj);
            try
            {
                jn getXrefsUpdateInfo = new jn();
                getXrefsUpdateInfo.checkLayer = getLayerForCheckNames;

                DataSet dsData = GetXrefFilesSet();
                getXrefsUpdateInfo.dtData = dsData.Tables[0];
                try
                {
                    if (File.Exists(dwgFilePath))
                    {
                        bool isNewCreatedRead = false;
                        Database dbWork = DwgHelper.GetDatabase(dwgFilePath, out isNewCreatedRead, false);
                        if (dbWork == null)
                        {
                            return dsData;
                        }
                        #region
                        using (DwgLocker locker = new DwgLocker(dwgFilePath))
                        {
                            jo getXrefsUpdateInfoWithTrans = new jo();
                            getXrefsUpdateInfoWithTrans.updateInfo = getXrefsUpdateInfo;
                            using (getXrefsUpdateInfoWithTrans.trans = new DwgTransaction(dbWork, locker))
                            {
                                try
                                {
                                    // Entities are opened only for reading, so the committed
                                    // transaction makes no change to the drawing.
                                    DwgHelper.GetEntityRecords(dwgFilePath, dbWork, getXrefsUpdateInfoWithTrans.trans, OpenMode.ForRead, false, true, getXrefsUpdateInfoWithTrans.AddCheckTextRow);
                                }
                                finally
                                {
                                    getXrefsUpdateInfoWithTrans.trans.Commit();
                                    try
                                    {
                                        // The database is disposed only if GetDatabase created it.
                                        // Errors during disposal are ignored so the lock can still
                                        // be released.
                                        if (isNewCreatedRead && (dbWork != null))
                                        {
                                            dbWork.Dispose();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                }
                catch
                {
                }
                return dsData;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }
        #endregion
    }
}
