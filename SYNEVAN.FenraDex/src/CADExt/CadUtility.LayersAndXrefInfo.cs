/*
 * Reads and writes layer, property-text and external-reference data for drawings opened through
 * the AutoCAD database API, exchanging it with callers as DataSets. Each public entry point takes
 * the per-path global lock from DwgLocker first, so calls on the same drawing run one at a time,
 * and then opens a document lock and a DwgTransaction. Every transaction is committed in a finally
 * block, so edits made before an exception are kept. Layer matching goes from SetLayers through
 * GetLayerConfigRow to SelectLayers, and xref lookups are cached per lower-cased path in
 * s_file_refs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.AutoCAD.DatabaseServices;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// cad应用程序实用类。
    /// </summary>
    public static partial class CadUtility
    {
        /// <summary>
        /// Writes property values as MText next to block references. For each drawing-info row, it
        /// selects the property rows whose G_ID equals that row's BlockEntityID. Any exception,
        /// including a DBNull in either id column, ends in the outer catch and is only logged; the
        /// inner finally has already committed and restored the view by then.
        /// </summary>
        public static void UpdateDwgProperty(string dwgFilePath, string signLayer, string loadingText, DataSet dsDwgInfo, DataSet dsProperty)
        {
            try
            {
                Cancel();
                object objLocker = CADExt.DwgLocker.GetGlobalLocker(dwgFilePath);
                lock (objLocker)
                {
                    // These checks run after the lock has been taken, so a null or empty path
                    // still reaches GetGlobalLocker first.
                    if (string.IsNullOrEmpty(dwgFilePath))
                        return;
                    if (dsDwgInfo == null)
                        return;
                    if (dsProperty == null)
                        return;

                    var doc = DwgHelper.GetAcadDocument(dwgFilePath);
                    if (doc == null)
                        return;
                    var arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
                    if (arxDoc == null)
                        return;
                    using (var locker = new CADExt.DwgLocker(arxDoc))
                    {
                        //数据库
                        var db = arxDoc.Database;
                        //事务
                        using (var trans = new CADExt.DwgTransaction(db, locker))
                        {
                            try
                            {
                                SaveCurrentView(dwgFilePath);
                                // Layers for every property in dsProperty are created before the
                                // loop, so CreateMText can place text on any of them.
                                DwgHelper.CreateLayers(db, trans, null, dsProperty); //注：会将多个属性所属图层全部建出来
                                // The sign layer is forced on while text is written; the finally
                                // block sets its final state.
                                DwgHelper.SetSignLayerIsOff(db, trans, false);

                                // An empty loadingText shows no progress; otherwise the bar gets
                                // one step per drawing-info row.
                                using (var pro = string.IsNullOrEmpty(loadingText) ? null : new Progress(dsDwgInfo.Tables[0].Rows.Count, loadingText))
                                {
                                    foreach (DataRow r in dsDwgInfo.Tables[0].Rows)
                                    {
                                        if (pro != null)
                                            pro.Next();

                                        long g_id = Convert.ToInt64(r["G_ID"]);
                                        long entid = Convert.ToInt64(r["BlockEntityID"]);
                                        // Clone copies only the schema, so dsTmp ends up holding
                                        // just the rows for this block. Example: entid 42 imports
                                        // every property row with G_ID = 42, and a block with no
                                        // such rows is skipped.
                                        DataSet dsTmp = dsProperty.Clone();
                                        DataRow[] newRows = dsProperty.Tables[0].Select(string.Format("G_ID = {0}", entid));
                                        foreach (DataRow newRow in newRows)
                                            dsTmp.Tables[0].ImportRow(newRow);
                                        if (dsTmp.Tables[0].Rows.Count <= 0)
                                            continue;

                                        var entBlock = CADExt.BlockHelper.GetBlockReference(db, trans, entid);
                                        using (var selMText = DwgHelper.GetMTextSelectionSet(arxDoc.Database, entBlock))
                                            DwgHelper.CreateMText(arxDoc, doc, entBlock, db, trans, dwgFilePath, dsTmp, entBlock.Layer, entBlock.ScaleFactors.X, true, selMText.SelectionSet);
                                    }
                                }
                            }
                            finally
                            {
                                // Runs even after a failure, so the sign layer is always put back
                                // to the configured visibility before the commit.
                                DwgHelper.SetSignLayerIsOff(db, trans, !BIMHelper.ShowSignValueLayerAlways);
                                trans.Commit();
                                RestoreCurrentView(dwgFilePath);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CADExt.CadApp.WriteLog("属性写入图纸时出现异常：", ex);
            }
        }

        /// <summary>
        /// 获取图层集合。
        /// </summary>
        /// <param name="dwgFilePath">dwg 文件路径。</param>
        /// <returns></returns>
        public static DataSet GetLayers(string dwgFilePath)
        {
            // Default form: layer "0" left out, xref layers included.
            return GetLayers(dwgFilePath, false, true);
        }
        /// <summary>
        /// 获取图层集合。
        /// </summary>
        /// <param name="dwgFilePath">dwg 文件路径。</param>
        /// <param name="layer0">layer0 图层。</param>
        /// <returns></returns>
        public static DataSet GetLayers(string dwgFilePath, bool layer0)
        {
            return GetLayers(dwgFilePath, layer0, true);
        }
        /// <summary>
        /// 获取图层集合。
        /// </summary>
        /// <param name="dwgFilePath">dwg 文件路径。</param>
        /// <param name="layer0">layer0 图层。</param>
        /// <param name="layerExtRef">外部参照图层。</param>
        /// <returns></returns>
        public static DataSet GetLayers(string dwgFilePath, bool layer0, bool layerExtRef)
        {
            // Reads every layer of the drawing into one table of the returned DataSet. Returns
            // null when no database is obtained, when the helper reports the drawing as already
            // opened, or when it has no layer table. As a side effect, if xref layers are listed
            // but the drawing has no xrefs left, those layers are purged and their rows removed.
            DoCancel();
            object objLocker = CADExt.DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (objLocker)
            {
                bool needDispose = false, isOpened = false;
                var db = DwgHelper.GetDatabase(dwgFilePath, out needDispose, false, out isOpened);
                // This check runs before the try block, so the disposal in the finally below does
                // not apply to these early returns.
                if (db == null || isOpened || db.LayerTableId.IsNull)
                    return null;

                var ds = new DataSet();
                try
                {
                    var dt = new DataTable();
                    dt.Columns.Add("id", typeof(long));
                    dt.Columns.Add("name", typeof(string));
                    dt.Columns.Add("isoff", typeof(bool));
                    dt.Columns.Add("isfrozen", typeof(bool));
                    dt.Columns.Add("islocked", typeof(bool));
                    dt.Columns.Add("color", typeof(Autodesk.AutoCAD.Colors.Color));
                    dt.Columns.Add("desc", typeof(string));
                    // Stored as 1/0 rather than bool so the "isXref = 1" Select filter below can
                    // match it.
                    dt.Columns.Add("isXref", typeof(int));
                    ds.Tables.Add(dt);

                    using (var locker = new CADExt.DwgLocker(dwgFilePath))
                    {
                        var purgeList = new ObjectIdCollection();
                        using (var trans = new CADExt.DwgTransaction(db, locker))
                        {
                            try
                            {
                                // The table is opened for write because the same transaction may
                                // purge layers further down.
                                LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);
                                foreach (ObjectId id in lt)
                                {
                                    LayerTableRecord r = (LayerTableRecord)trans.GetObject(id, OpenMode.ForWrite);
                                    if (!layer0 && r.Name == "0")
                                        continue;

                                    bool isXref = DwgHelper.CheckIsXrefLayer(r);
                                    if (!layerExtRef && isXref)
                                        continue;

                                    DataRow dr = dt.NewRow();
                                    // The id column holds the layer's handle value, not its
                                    // ObjectId.
                                    dr["id"] = r.Handle.Value;
                                    dr["name"] = r.Name;
                                    dr["isoff"] = r.IsOff;
                                    dr["isfrozen"] = r.IsFrozen;
                                    dr["islocked"] = r.IsLocked;
                                    dr["color"] = r.Color;
                                    dr["desc"] = r.Description;
                                    dr["isXref"] = isXref ? 1 : 0;
                                    dt.Rows.Add(dr);

                                    // Only xref layers are collected, and the purge runs only
                                    // when xref layers exist and the drawing has no xrefs left. In
                                    // that case the stale xref layer rows are dropped and those
                                    // layers are purged.
                                    if (isXref)
                                        purgeList.Add(r.ObjectId);
                                }

                                // With layerExtRef false, xref layers are skipped before they are
                                // added, so this finds nothing and no purge happens.
                                DataRow[] xrefLayerRows = dt.Select("isXref = 1");
                                if (xrefLayerRows.Length > 0)
                                {
                                    int xrefCount = DwgHelper.GetXRefCount(db);
                                    if (xrefCount == 0)
                                    {
                                        foreach (var r in xrefLayerRows)
                                            r.Delete();
                                        // AcceptChanges removes the rows marked as deleted, so the
                                        // returned table does not keep them in a pending state.
                                        dt.AcceptChanges();

                                        DwgHelper.PurgeDwgData(db, purgeList, trans);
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
                finally
                {
                    // The database is disposed only when GetDatabase reports it as created for
                    // this call; any error from disposal is swallowed so that the DataSet is still
                    // returned.
                    try
                    {
                        if (needDispose && db != null)
                            db.Dispose();
                    }
                    catch { }
                }

                return ds;
            }
        }
        /// <summary>
        /// 设置图层集合。
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="namePrefix">名称前缀。</param>
        /// <param name="layers">格式为{名称前缀}|{图层名}。如DOORCD|门</param>
        /// <param name="isAutoRegen">自动重绘。</param>
        public static bool SetLayers(string dwgFilePath, string namePrefix, DataSet layers, bool isAutoRegen)
        {
            // Applies the on/off, frozen, locked and colour settings from the layer configuration
            // to matching layers of the open document. Returns true if any setting was assigned.
            // Failed property changes are collected and shown in one message after the commit.
            bool hasChgLayers = false;

            DoCancel();
            object objLocker = CADExt.DwgLocker.GetGlobalLocker(dwgFilePath);
            lock (objLocker)
            {
                var arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
                if (arxDoc == null)
                    return false;

                using (var locker = new CADExt.DwgLocker(arxDoc))
                {
                    var db = arxDoc.Database;
                    if (db == null)
                        return false;

                    var errList = new List<string>();

                    using (var trans = new CADExt.DwgTransaction(db, locker))
                    {
                        try
                        {
                            LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);
                            foreach (ObjectId id in lt)
                            {
                                LayerTableRecord lr = (LayerTableRecord)trans.GetObject(id, OpenMode.ForWrite);
                                // Layer "0" and layers with empty names are never changed.
                                if (lr.Name != "0" && !string.IsNullOrEmpty(lr.Name))
                                {
                                    DataRow layerRow = GetLayerConfigRow(namePrefix, layers, lr.Name);
                                    if (layerRow != null)
                                    {
                                        // The cast gives null when the color value is missing or
                                        // of another type, and no colour is then applied.
                                        Autodesk.AutoCAD.Colors.Color layerColor = (layerRow["color"] as Autodesk.AutoCAD.Colors.Color);

                                        List<string> errLayerNames = new List<string>();

                                        // Each setting is applied only when its column exists and
                                        // differs from the current value. Each is wrapped in its
                                        // own try block, so a failure in one, such as freezing a
                                        // layer that cannot be frozen, does not stop the others.
                                        if (layerRow.Table.Columns.Contains("isoff") && lr.IsOff != Convert.ToBoolean(layerRow["isoff"]))
                                        {
                                            try
                                            {
                                                lr.IsOff = Convert.ToBoolean(layerRow["isoff"]);
                                                hasChgLayers = true;
                                            }
                                            catch (Exception ex)
                                            {
                                                errLayerNames.Add("开/关");
                                                Log.Write(ex);
                                            }
                                        }
                                        if (layerRow.Table.Columns.Contains("isfrozen") && lr.IsFrozen != Convert.ToBoolean(layerRow["isfrozen"]))
                                        {
                                            try
                                            {
                                                lr.IsFrozen = Convert.ToBoolean(layerRow["isfrozen"]);
                                                hasChgLayers = true;
                                            }
                                            catch (Exception ex)
                                            {
                                                errLayerNames.Add("解冻/冻结");
                                                Log.Write(ex);
                                            }
                                        }
                                        if (layerRow.Table.Columns.Contains("islocked") && lr.IsLocked != Convert.ToBoolean(layerRow["islocked"]))
                                        {
                                            try
                                            {
                                                lr.IsLocked = Convert.ToBoolean(layerRow["islocked"]);
                                                hasChgLayers = true;
                                            }
                                            catch (Exception ex)
                                            {
                                                errLayerNames.Add("开锁/锁定");
                                                Log.Write(ex);
                                            }
                                        }

                                        if (errLayerNames.Count > 0)
                                            errList.Add(string.Format("{0}图层的{1}属性修改失败。", lr.Name, DataUtility.Join(errLayerNames, "、")));

                                        if (layerColor != null)
                                        {
                                            // The colour is assigned whenever one is configured,
                                            // even if it equals the current one, so hasChgLayers
                                            // becomes true in that case too.
                                            lr.Color = layerColor;
                                            hasChgLayers = true;
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            trans.Commit();

                            // Regeneration and the error message come after the commit, so the
                            // user sees the committed state.
                            if (isAutoRegen)
                                arxDoc.Editor.Regen();

                            if (errList.Count > 0)
                                BIMHelper.ShowMessage(DataUtility.Join(errList, "\r\n"));
                        }
                    }
                }
            }

            return hasChgLayers;
        }
        /// <summary>
        /// 选择图层集合中的记录。
        /// </summary>
        /// <param name="layers">图层集合。</param>
        /// <param name="currLayerName">当前图层名。</param>
        /// <returns></returns>
        public static DataRow[] SelectLayers(DataSet layers, string currLayerName)
        {
            // The name match ignores case, and every matching row is returned in table order. The
            // layer table must be the first table of the DataSet.
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow dr in layers.Tables[0].Rows)
                if (dr["name"].ToString().Equals(currLayerName, StringComparison.OrdinalIgnoreCase))
                    rows.Add(dr);

            return rows.ToArray();
        }
        /// <summary>
        /// 获取图层集合中匹配的记录。
        /// </summary>
        /// <param name="namePrefix">名称前缀。</param>
        /// <param name="layers">图层集合。</param>
        /// <param name="currLayerName">当前图层名。</param>
        /// <returns></returns>
        public static DataRow GetLayerConfigRow(string namePrefix, DataSet layers, string currLayerName)
        {
            // An exact name match comes first. Only when that fails is the xref-style
            // "prefix|name" form tried. Example: prefix "DOORCD" and layer "DOORCD|门" look up "门".
            // A name with more than one '|' or a different prefix gets no fallback, and only the
            // first match is used.
            var rows = SelectLayers(layers, currLayerName);
            if (rows.Length == 0)
            {
                string[] names = currLayerName.Split('|');
                if (names.Length == 2 && names[0].Equals(namePrefix, StringComparison.OrdinalIgnoreCase))
                    rows = SelectLayers(layers, names[1]);
            }

            return rows.Length > 0 ? rows[0] : null;
        }
        public static string GetXrefStatusText(int xrefStatus)
        {
            // Maps the five named XrefStatus values to display text; any other value gives null.
            switch ((XrefStatus)xrefStatus)
            {
                case XrefStatus.Unloaded: return "孤儿参照";
                case XrefStatus.FileNotFound: return "文件打开失败";
                case XrefStatus.Unreferenced: return "未被引用";
                case XrefStatus.Unresolved: return "未解析状态";
                case XrefStatus.Resolved: return "解析状态";
            }
            return null;
        }
        /// <summary>
        /// 获取 dwg 引用的集合（模型、内部附着块、外部引用）。
        /// </summary>
        /// <param name="prjNameDirectory">工程根目录（如A00008）。</param>
        /// <param name="dwgFilePath">dwg 文件路径。</param>
        /// <returns></returns>
        public static DataSet GetXrefReferences(int fileid, string prjNameDirectory, string dwgFilePath, bool useRefsCache)
        {
            // Results are cached under the lower-cased path, so paths that differ only in case
            // share one entry. The caller always receives a copy, so changes to it do not alter
            // the cached DataSet. A null result is not cached and is looked up again on the next
            // call. Any exception gives null.
            try
            {
                object objLocker = CADExt.DwgLocker.GetGlobalLocker(dwgFilePath);
                lock (objLocker)
                {
                    if (string.IsNullOrEmpty(dwgFilePath))
                        return null;

                    DataSet ds = null;
                    if (useRefsCache && s_file_refs.ContainsKey(dwgFilePath.ToLower()))
                    {
                        ds = s_file_refs[dwgFilePath.ToLower()];
                        return ds == null ? null : ds.Copy();
                    }

                    ds = getXrefReferenceInfo(fileid, prjNameDirectory, dwgFilePath);

                    if (ds != null)
                        s_file_refs[dwgFilePath.ToLower()] = ds;
                    return ds == null ? null : ds.Copy();
                }
            }
            catch
            {
            }
            return null;
        }
        public static bool CheckIsLJExtRef_Old(string refPath)
        {
            // Returns true only when the path contains this tag and contains none of the design
            // panel's root-node texts.
            string zgjzTagName = @"_inner_施工基座";
            if (!refPath.Contains(zgjzTagName))
                return false;

            var nodes = FenraDex.Forms.BIMDesignPanel.Instance.GetRootNodes();
            foreach (var node in nodes)
            {
                if (refPath.Contains(node.Text))
                    return false;
            }

            return true;
        }
        public static string GetXrefRelativePath(string dwgFilePath, ref string xrefFullPath, string prjNameDirectory)
        {
            // Turns an xref path into one relative to the drawing's project path. It returns the
            // input unchanged when there is no project directory or when the project path is not
            // under it. xrefFullPath can also be rewritten through the ref parameter when the xref
            // is found in another copy of the project folder.
            var refPath0 = xrefFullPath;
            if (string.IsNullOrEmpty(prjNameDirectory))
                return xrefFullPath;

            prjNameDirectory = BIMHelper.CheckPrjNameDirectory(dwgFilePath, prjNameDirectory);
            string prjPath = BIMHelper.CheckAndResetToPrjNameDirectoryPath(dwgFilePath, prjNameDirectory);
            if (!prjPath.ToLower().StartsWith(prjNameDirectory.ToLower()))
                return xrefFullPath;

            // Paths containing the "Document\MODEL\" segment lose it and are re-rooted under the
            // project directory. Example: "Document\MODEL\Arch\a.dwg" becomes "<project
            // dir>\Arch\a.dwg".
            if (refPath0.Contains(@"Document\MODEL\"))
            {
                refPath0 = refPath0.Replace(@"Document\MODEL\", "");
                refPath0 = System.IO.Path.Combine(prjNameDirectory, refPath0);
            }
            else if (!refPath0.ToLower().StartsWith(prjNameDirectory.ToLower()))
            {
                #region 2018-03-31 修复外部参照目标路径问题
                // The project folder's own name is looked for inside the xref path. Example: with
                // project dir "D:\Proj\A00008\", sepIndex is 7 and prefix is "\A00008\". For
                // "E:\Other\A00008\Arch\x.dwg", prefixIndex is 8, Substring(16) gives
                // "Arch\x.dwg", and the result is "D:\Proj\A00008\Arch\x.dwg".
                int sepIndex = prjNameDirectory.TrimEnd('\\').LastIndexOf('\\');
                if (sepIndex > 0)
                {
                    string prefix = "\\" + prjNameDirectory.TrimEnd('\\').Substring(sepIndex + 1) + "\\";
                    int prefixIndex = xrefFullPath.ToLower().IndexOf(prefix.ToLower());
                    if (prefixIndex > 0)
                    {
                        refPath0 = System.IO.Path.Combine(prjNameDirectory, xrefFullPath.Substring(prefixIndex + prefix.Length));
                        xrefFullPath = refPath0;
                    }
                    else
                    {
                        return xrefFullPath;
                    }
                }
                else
                {
                    return xrefFullPath;
                }
                #endregion
            }
            //2019-01-24 为解决双10米，而采取的方案：把drawings部分设置为__inner__type，并在显示的时候把__inner__type文件夹替换为drawings。
            var nodes = FenraDex.Forms.BIMDesignPanel.Instance == null ? null : FenraDex.Forms.BIMDesignPanel.Instance.GetRootNodes();
            // Only the first root-node folder found in both paths is replaced, and only in
            // prjPath, before the relative path is computed.
            if (nodes != null)
            {
                foreach (var node in nodes)
                {
                    var temp = @"\" + node.Text + @"\";
                    if (prjPath.Contains(temp) && refPath0.Contains(temp))
                    {
                        prjPath = prjPath.Replace(temp, @"\__inner__type\");
                        break;
                    }
                }
            }

            return BIMHelper.GetRelativePath(prjPath, refPath0);
        }
        public static string GetXrefName2(DataSet dsEF, string pid, string name2, int level)
        {
            // Starts the parent walk with an empty visited list.
            return GetXrefName2(dsEF, pid, name2, level, new List<string>());
        }
        /// <summary>
        /// Builds a dotted name by walking up the pid chain and putting each parent's name_2 in
        /// front. Example: row 5 has name_2 "A" and pid 3, row 3 has name_2 "B" and an empty pid.
        /// Then pid "5" with name2 "C" gives "A.C" and then "B.A.C". The walk stops at an empty
        /// pid, a pid already visited, a missing parent, or a parent whose name is already the
        /// prefix.
        /// </summary>
        static string GetXrefName2(DataSet ds, string pid, string name2, int level, List<string> existsIds/*防死循环*/) 
        {
            if (string.IsNullOrEmpty(pid) || existsIds.Contains(pid))
                return name2;

            existsIds.Add(pid);

            // pid is put straight into the filter expression, so it must be a value the "id"
            // column can compare with. Rows with status -1 are treated as absent.
            var rows = ds.Tables[0].Select("id = " + pid + " and status <> -1");
            if (rows.Length == 0)
                return name2;

            var name = rows[0]["name_2"] == null ? null : rows[0]["name_2"].ToString();
            string parName = name + ".";
            if (!name2.StartsWith(parName))
            {
                name2 = parName + name2;
                name2 = GetXrefName2(ds, rows[0]["pid"].ToString(), name2, level, existsIds);
            }
            return name2;
        }
    }
}
