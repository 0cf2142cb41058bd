/*
 * Rewrites the stored paths of a drawing's external references and raster images after the drawing
 * or the files it depends on have moved. Every public method follows the same sequence: take the
 * global lock for the path, get the database from DwgHelper.GetDatabase, open a DwgLocker and
 * DwgTransaction, and walk the top-level nodes of the host xref graph. Most of them then walk the
 * raster image definitions too, before the commit. After the commit, changed xrefs are reloaded
 * and the drawing is saved when asked. The overloads differ only in how the new path is derived:
 * converting old-prefix paths, flattening into one directory, re-basing from a copy source,
 * swapping a root directory or detaching, or looking up a from-to map. The finally blocks dispose
 * the database only when GetDatabase flagged it as owned here, and most also delete the drawing's
 * .bak file.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.IO;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;
using Exception = System.Exception;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// 对CAD文件进行编辑更新操作
    /// </summary>
    public static partial class CadUtility
    {
        /// <summary>
        /// 检查并更新文件
        /// </summary>
        /// <param name="dwgFilePath">要检查文件的绝对路径</param>
        /// <param name="prjNameDirectory">项目名称目录（解析带项目名整体导出的相对目录，如：XXXGC25-8楼/方案2/1-结构BIM/Model/方案2-xxx.dwg）</param>
        public static bool UpdateXrefReferencePaths(string dwgFilePath, string prjNameDirectory, bool autoSave)
        {
            // Result flag, set when any xref path or image source is written. If an exception is
            // thrown after some changes were made, it stays true and is still returned.
            bool modified = false;
            // The lock from DwgLocker.GetGlobalLocker for this path is held through the read, the
            // edits, the save and the cleanup in finally, so calls on the same path wait for each
            // other.
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                if (string.IsNullOrEmpty(dwgFilePath)) return false;
                // isDispose reports whether this call owns the database. The finally block uses it
                // to decide whether to dispose.
                var myDb = DwgHelper.GetDatabase(dwgFilePath, out var isDispose, true);
                if (myDb == null) return false;

                // Only xref block table record ids go in here, because ReloadXrefFiles reloads
                // them after the commit. Image definitions are not collected; they are reloaded on
                // the spot with Load.
                var modifiedFiles = new ObjectIdCollection(); //修改保存后需要重新加载的文件
                try
                {
                    // CheckPrjNameDirectory may replace the caller's value. The returned directory
                    // is used both to resolve stored paths to full paths and to build the new
                    // relative paths.
                    prjNameDirectory = BIMHelper.CheckPrjNameDirectory(dwgFilePath, prjNameDirectory);

                    using (DwgLocker myLocker = new DwgLocker(dwgFilePath))
                    {
                        using (DwgTransaction myTransaction = new DwgTransaction(myDb, myLocker))
                        {
                            // The try/finally commits the transaction even if the walk throws, so
                            // paths already changed are kept. The exception then goes to the outer
                            // catch, which logs it, and the reload and save steps are skipped.
                            try
                            {
                                var graph = DwgHelper.GetHostDwgXrefGraph(myDb);
                                if (graph != null)
                                {
                                    // The index starts at 1 because node 0 of an XrefGraph is the
                                    // host drawing itself, not an attached reference.
                                    for (int i = 1; i < graph.NumNodes; i++)
                                    {
                                        var node = graph.GetXrefNode(i);
                                        // Nested references are skipped. Their paths are stored in
                                        // the drawings that attach them, not in this database, so
                                        // only direct attachments are rewritten here.
                                        if (node == null || node.IsNested) continue;

                                        // The record is opened for write because PathName may be
                                        // assigned below.
                                        var xbtr = (BlockTableRecord)myTransaction.GetObject(node.BlockTableRecordId, OpenMode.ForWrite);
                                        if (DwgHelper.IsXrefBlockTableRecord(xbtr))
                                        {
                                            // Only stored paths that contain the old prefix are
                                            // converted; every other reference is left as it is.
                                            if (xbtr.PathName.Contains(BIMHelper.REF_PATH_OLD_PREFIX))
                                            {
                                                // The stored path is first resolved against the host
                                                // file and the project directory, then turned back
                                                // into a path relative to the same host.
                                                // xrefFullPath is passed by ref, so
                                                // GetXrefRelativePath may adjust it. The result is
                                                // not compared with the old value, so every matching
                                                // xref counts as modified.
                                                var xrefFullPath = GetXrefFullPath(dwgFilePath, xbtr.PathName, prjNameDirectory);
                                                xbtr.PathName = GetXrefRelativePath(dwgFilePath, ref xrefFullPath, prjNameDirectory);
                                                modified = true;
                                                modifiedFiles.Add(xbtr.Id);
                                            }
                                        }
                                    }
                                }
                                // Images get their own try so that a failure while listing them is
                                // only logged and the xref changes are still committed. The
                                // per-entry empty catch lets one bad image definition be skipped
                                // without stopping the rest.
                                try
                                {
                                    var imgs = DwgHelper.GetRasterImageDefs(myDb, myTransaction);
                                    if (imgs != null)
                                    {
                                        foreach (DBDictionaryEntry entry in imgs)
                                        {
                                            try
                                            {
                                                string fileFullPath = null;
                                                // getRasterImageDef returns the definition and
                                                // writes the image's resolved full path into
                                                // fileFullPath. Entries it cannot turn into a
                                                // definition come back null and are skipped.
                                                var imgDef = DwgHelper.getRasterImageDef(myTransaction, entry, ref fileFullPath, dwgFilePath, prjNameDirectory);
                                                if (imgDef == null) continue;

                                                var refPath = GetXrefRelativePath(dwgFilePath, ref fileFullPath, prjNameDirectory);
                                                // An empty relative path leaves the image untouched.
                                                // The case-insensitive comparison avoids a rewrite
                                                // when the paths differ only in letter case.
                                                if (!string.IsNullOrEmpty(refPath) && !refPath.Equals(imgDef.SourceFileName, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    modified = true;
                                                    imgDef.SourceFileName = refPath;

                                                    // The new source path is stored even when the file
                                                    // is missing; Load is tried only when the resolved
                                                    // file exists.
                                                    if (File.Exists(fileFullPath))
                                                    {
                                                        imgDef.Load();
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Write(ex);
                                }
                            }
                            finally { myTransaction.Commit(); }
                        }

                        // This runs after the transaction block has ended, so ReloadXrefFiles and
                        // SaveAs see the committed PathName values.
                        if (modified)
                        {
                            ReloadXrefFiles(dwgFilePath, modifiedFiles);
                            // The database is saved back to its own path. Saving can leave a .bak
                            // file beside the drawing, which the finally block removes.
                            if (autoSave) DwgHelper.SaveAs(myDb, dwgFilePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and not rethrown; the caller only gets the modified
                    // flag.
                    CadApp.WriteLog("UpdateXrefReferencePaths", ex);
                }
                finally
                {
                    try
                    {
                        // An owned database is disposed through CadApp.SetTimeout with a 1000 ms
                        // delay. The callback runs after the lock has been released. The .bak
                        // cleanup runs whether or not anything was saved.
                        if (isDispose) CadApp.SetTimeout(1000, new MethodInvoker(() => { myDb.Dispose(); }));
                        TryDeleteBakFiles(dwgFilePath);
                    }
                    catch { }
                }
            }
            // True whenever a path changed, even if autoSave was false and nothing was written to
            // disk.
            return modified;
        }



        /// <summary>
        /// 导出/拆图后更新块的文件引用路径(只转换设置为相对引用的范围内的路径)
        /// </summary>
        /// <param name="dwgFilePath">文件绝对路径</param>
        /// <param name="toRefDir">设置相对引用的目录</param>
        /// <param name="autoSave">检查修改后是否自动保存</param>
        public static bool UpdateXrefPathsAfterExport(string dwgFilePath, string toRefDir, bool autoSave)
        {
            DoCancel();
            bool modified = false;

            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                bool isDispose = false;
                if (string.IsNullOrEmpty(dwgFilePath)) return false;

                // The document is only used to decide whether xrefs are reloaded below. A null
                // result skips ReloadXrefFiles, but the save still happens.
                var doc = DwgHelper.GetArxDocument(dwgFilePath);
                var myDb = DwgHelper.GetDatabase(dwgFilePath, out isDispose, true);
                if (myDb == null) return false;

                var modifiedFiles = new ObjectIdCollection(); //修改保存后需要重新加载的文件
                try
                {
                    using (DwgLocker myLocker = new DwgLocker(dwgFilePath))
                    {
                        using (DwgTransaction myTransaction = new DwgTransaction(myDb, myLocker))
                        {
                            try
                            {
                                // Unlike the other overloads, this one does not call
                                // CheckPrjNameDirectory and does not resolve full paths. Only file
                                // names are kept.
                                var graph = DwgHelper.GetHostDwgXrefGraph(myDb);
                                if (graph != null)
                                {
                                    for (int i = 1; i < graph.NumNodes; i++)
                                    {
                                        var node = graph.GetXrefNode(i);
                                        if (node == null || node.IsNested) continue;

                                        var xbtr = (BlockTableRecord)myTransaction.GetObject(node.BlockTableRecordId, OpenMode.ForWrite);
                                        if (DwgHelper.IsXrefBlockTableRecord(xbtr))
                                        {
                                            // Every top-level xref gets its folder part replaced.
                                            // For example, a stored path "..\Model\A.dwg" with
                                            // toRefDir "Refs" becomes "Refs\A.dwg", and with an
                                            // empty toRefDir it becomes "A.dwg". No comparison
                                            // with the old value is made, so having any xref sets
                                            // modified.
                                            var pathName = Path.GetFileName(xbtr.PathName);
                                            xbtr.PathName = string.IsNullOrEmpty(toRefDir) ? pathName : $@"{toRefDir}\{pathName}";
                                            modified = true;
                                            modifiedFiles.Add(xbtr.Id);
                                        }
                                    }
                                }
                                try
                                {
                                    var imgs = DwgHelper.GetRasterImageDefs(myDb, myTransaction);
                                    if (imgs != null)
                                    {
                                        foreach (DBDictionaryEntry entry in imgs)
                                        {
                                            try
                                            {
                                                string fileFullPath = null;
                                                // Null host path and project directory are passed,
                                                // so the full path comes back without host context.
                                                // Only its file name is used below.
                                                var imgDef = DwgHelper.getRasterImageDef(myTransaction, entry, ref fileFullPath, null, null);
                                                if (imgDef == null) continue;

                                                // Images follow the same rule as xrefs. For example,
                                                // "C:\img\p.png" with toRefDir "Img" gives
                                                // "Img\p.png". Every image that is found counts as a
                                                // change.
                                                var pathName = Path.GetFileName(fileFullPath);
                                                imgDef.SourceFileName = string.IsNullOrEmpty(toRefDir) ? pathName : $@"{toRefDir}\{pathName}";
                                                modified = true;

                                                if (File.Exists(fileFullPath))
                                                {
                                                    imgDef.Load();
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Write(ex);
                                }
                            }
                            finally { myTransaction.Commit(); }
                        }

                        if (modified)
                        {
                            if (modified)
                            {
                                // Reload needs an open document for this drawing. When the drawing
                                // was only loaded as a side database, the reload is skipped.
                                if (doc != null)
                                {
                                    ReloadXrefFiles(dwgFilePath, modifiedFiles);
                                }
                                if (autoSave) DwgHelper.SaveAs(myDb, dwgFilePath);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CadApp.WriteLog("UpdateXrefPathsAfterExport", ex);
                }
                finally
                {
                    try
                    {
                        // This overload disposes an owned database at once, inside the lock,
                        // instead of through a delayed callback.
                        if (isDispose && myDb != null)
                        {
                            myDb.Dispose();
                        }
                        TryDeleteBakFiles(dwgFilePath);
                    }
                    catch { }
                }
            }
            return modified;
        }

        /// <summary>
        /// 复制文件时，被依赖文件基本路径和被依赖文件文件名保持不变时, 用来更新依赖路径
        /// </summary>
        /// <param name="currDwgFilePath">当前文件路径</param>
        /// <param name="fromDwgFilePath">复制的来源文件</param>
        /// <param name="prjNameDirectory">项目名称目录（解析带项目名整体导出的相对目录，如：XXXGC25-8楼/方案2/1-结构BIM/Model/方案2-xxx.dwg）</param>
        /// <param name="autoSave">保存结果到文件</param>
        /// <param name="checkReloadXrefs">检查并重载外部依赖，在执行命令中避免重复加载</param>
        /// <returns>是否修改过路径</returns>
        public static bool UpdateExtRefPathAfterCopy(string currDwgFilePath, string fromDwgFilePath, string prjNameDirectory, bool autoSave, bool checkReloadXrefs)
        {
            DoCancel();
            bool modified = false;

            lock (DwgLocker.GetGlobalLocker(currDwgFilePath))
            {
                // Only currDwgFilePath is opened and changed. fromDwgFilePath is used just as the
                // base for resolving the paths stored in the copy.
                var myDb = DwgHelper.GetDatabase(currDwgFilePath, out var isDispose, true);
                if (myDb == null) return false;

                var modifiedFiles = new ObjectIdCollection(); //修改保存后需要重新加载的文件

                try
                {
                    using (DwgLocker myLocker = new DwgLocker(currDwgFilePath))
                    {
                        using (DwgTransaction myTransaction = new DwgTransaction(myDb, myLocker))
                        {
                            try
                            {
                                var graph = DwgHelper.GetHostDwgXrefGraph(myDb);
                                if (graph != null)
                                {
                                    for (int i = 1; i < graph.NumNodes; i++)
                                    {
                                        var node = graph.GetXrefNode(i);
                                        if (node == null || node.IsNested) continue;

                                        var xbtr = (BlockTableRecord)myTransaction.GetObject(node.BlockTableRecordId, OpenMode.ForWrite);
                                        if (DwgHelper.IsXrefBlockTableRecord(xbtr))
                                        {
                                            // The stored path is resolved as if it still belonged
                                            // to the source file, then made relative to the copy.
                                            // This way the copy points at the same full file the
                                            // source pointed at.
                                            var xrefFullPath = GetXrefFullPath(fromDwgFilePath, xbtr.PathName, prjNameDirectory);
                                            var newPath = GetXrefRelativePath(currDwgFilePath, ref xrefFullPath, prjNameDirectory);

                                            // Only paths that really differ, ignoring case, are
                                            // written and queued for reload, so a copy in the same
                                            // folder as its source usually changes nothing.
                                            if (!string.Equals(newPath, xbtr.PathName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                xbtr.PathName = newPath;
                                                modified = true;
                                                modifiedFiles.Add(xbtr.Id);
                                            }
                                        }
                                    }
                                }
                                try
                                {
                                    var imgs = DwgHelper.GetRasterImageDefs(myDb, myTransaction);
                                    if (imgs != null)
                                    {
                                        foreach (DBDictionaryEntry entry in imgs)
                                        {
                                            try
                                            {
                                                string fileFullPath = null;
                                                // Image paths are resolved against the copy's own
                                                // path, not the source's, before the new relative
                                                // path is built.
                                                var imgDef = DwgHelper.getRasterImageDef(myTransaction, entry, ref fileFullPath, currDwgFilePath, prjNameDirectory);
                                                if (imgDef == null) continue;

                                                var refPath = GetXrefRelativePath(currDwgFilePath, ref fileFullPath, prjNameDirectory);
                                                if (!string.Equals(refPath, imgDef.SourceFileName, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    imgDef.SourceFileName = refPath;
                                                    modified = true;

                                                    if (File.Exists(fileFullPath))
                                                    {
                                                        imgDef.Load();
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Write(ex);
                                }
                            }
                            finally { myTransaction.Commit(); }
                        }

                        if (modified)
                        {
                            // With checkReloadXrefs false, the changed xrefs are not reloaded
                            // here, but the save still happens when autoSave is set.
                            if (checkReloadXrefs) ReloadXrefFiles(currDwgFilePath, modifiedFiles);
                            if (autoSave) DwgHelper.SaveAs(myDb, currDwgFilePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CadApp.WriteLog($"UpdateExtRefPathAfterCopy", ex);
                }
                finally
                {
                    try
                    {
                        if (isDispose && myDb != null) myDb.Dispose();
                        TryDeleteBakFiles(currDwgFilePath);
                    }
                    catch { }
                }
            }
            return modified;
        }

        /// <summary>
        /// 打开文件时检查并更新外部依赖的路径
        /// </summary>
        /// <param name="dwgFilePath">待处理的文件绝对路径</param>
        /// <param name="autoSave">是否自动保存修改结果</param>
        public static void CheckAndUpdateXRefPaths(string dwgFilePath, bool autoSave)
        {
            // In debug mode the method returns before taking the lock, so nothing is checked or
            // changed.
            if (IsDebugMode) return;
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                bool isDispose = false;
                if (string.IsNullOrEmpty(dwgFilePath)) return;

                bool modified = false;
                // The project directory comes from the design panel only when the project tab is
                // shown; otherwise it starts empty. CheckPrjNameDirectory may still fill it in
                // below.
                string prjNameDirectory = BIMHelper.ShowProjectTab ? BIMDesignPanel.Instance?.PrjNameDirectory : "";
                // The method returns without any work when the design panel instance or its root
                // node list is null.
                var roots = BIMDesignPanel.Instance?.GetRootNodes();
                if (roots == null) return;

                var modifiedFiles = new ObjectIdCollection(); //修改保存后需要重新加载的文件
                // The database is fetched before the try block. The return for a null database
                // inside the try still runs the finally block, so TryDeleteBakFiles runs even
                // then.
                var myDb = DwgHelper.GetDatabase(dwgFilePath, out isDispose, true);
                try
                {
                    if (myDb == null) return;
                    prjNameDirectory = BIMHelper.CheckPrjNameDirectory(dwgFilePath, prjNameDirectory);

                    using (DwgLocker myLocker = new DwgLocker(dwgFilePath))
                    {
                        using (DwgTransaction myTransaction = new DwgTransaction(myDb, myLocker))
                        {
                            try
                            {
                                var graph = DwgHelper.GetHostDwgXrefGraph(myDb);
                                if (graph != null)
                                {
                                    for (int i = 1; i < graph.NumNodes; i++)
                                    {
                                        var node = graph.GetXrefNode(i);
                                        if (node == null || node.IsNested) continue;

                                        var xbtr = (BlockTableRecord)myTransaction.GetObject(node.BlockTableRecordId, OpenMode.ForWrite);
                                        if (DwgHelper.IsXrefBlockTableRecord(xbtr))
                                        {
                                            // The stored path is resolved against the drawing's
                                            // own location and rebuilt as a relative path. Only
                                            // references whose text changes, ignoring case, are
                                            // written and reloaded.
                                            var xrefFullPath = GetXrefFullPath(dwgFilePath, xbtr.PathName, prjNameDirectory);
                                            var newPath = GetXrefRelativePath(dwgFilePath, ref xrefFullPath, prjNameDirectory);

                                            if (!string.Equals(newPath, xbtr.PathName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                xbtr.PathName = newPath;
                                                modified = true;
                                                modifiedFiles.Add(xbtr.Id);
                                            }
                                        }
                                    }
                                }

                                try
                                {
                                    var imgs = DwgHelper.GetRasterImageDefs(myDb, myTransaction);
                                    if (imgs != null)
                                    {
                                        foreach (DBDictionaryEntry entry in imgs)
                                        {
                                            try
                                            {
                                                string fileFullPath = null;
                                                var imgDef = DwgHelper.getRasterImageDef(myTransaction, entry, ref fileFullPath, dwgFilePath, prjNameDirectory);
                                                if (imgDef == null) continue;

                                                // This is the same check for images: the relative
                                                // path is rebuilt and written only if it differs,
                                                // ignoring case, from the current source name.
                                                var refPath = GetXrefRelativePath(dwgFilePath, ref fileFullPath, prjNameDirectory);
                                                if (!string.Equals(refPath, imgDef.SourceFileName, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    imgDef.SourceFileName = refPath;
                                                    modified = true;

                                                    if (File.Exists(fileFullPath))
                                                    {
                                                        imgDef.Load();
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Write(ex);
                                }
                            }
                            finally { myTransaction.Commit(); }
                        }

                        if (modified)
                        {
                            // Reload here is unconditional once something changed; unlike the copy
                            // variant, there is no flag to skip it.
                            ReloadXrefFiles(dwgFilePath, modifiedFiles);
                            if (autoSave) DwgHelper.SaveAs(myDb, dwgFilePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CadApp.WriteLog($"CheckAndUpdateXRefPaths", ex);
                }
                finally
                {
                    try
                    {
                        if (isDispose) CadApp.SetTimeout(1000, new MethodInvoker(() => { myDb.Dispose(); }));
                        TryDeleteBakFiles(dwgFilePath);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 检查并更新文件
        /// </summary>
        /// <param name="dwgFilePath">要检查文件的绝对路径</param>
        /// <param name="prjNameDirectory">项目名称目录（解析带项目名整体导出的相对目录，如：XXXGC25-8楼/方案2/1-结构BIM/Model/方案2-xxx.dwg）</param>
        /// <param name="updateRootDir">如：..\..\</param>
        /// <param name="toRootDir">如：..\</param>
        public static bool UpdateXrefReferencePaths(string dwgFilePath, string prjNameDirectory, string updateRootDir, string toRootDir, System.Collections.Generic.List<string> eraseXrefFullPaths, bool autoSave)
        {
            bool modified = false;
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                if (string.IsNullOrEmpty(dwgFilePath)) return false;
                var myDb = DwgHelper.GetDatabase(dwgFilePath, out var isDispose, true);
                if (myDb == null) return false;

                var modifiedFiles = new ObjectIdCollection(); //修改保存后需要重新加载的文件
                try
                {
                    prjNameDirectory = BIMHelper.CheckPrjNameDirectory(dwgFilePath, prjNameDirectory);
                    // The paths to erase are lower-cased so that ToLower comparisons with the
                    // resolved full paths below ignore case.
                    var eraseXrefFullPathsTmp = new System.Collections.Generic.List<string>();
                    if (eraseXrefFullPaths != null)
                    {
                        foreach (var erase in eraseXrefFullPaths)
                            eraseXrefFullPathsTmp.Add(erase.ToLower());
                    }

                    // Both root directories are brought to one shape, with the "?\" text in front
                    // and a backslash at the end. For example, "..\..\" becomes "?\..\..\" and
                    // "..\" becomes "?\..\". Replace can then swap one whole segment for the
                    // other.
                    if (!updateRootDir.StartsWith("?\\")) updateRootDir = "?\\" + updateRootDir;
                    if (!updateRootDir.EndsWith("\\")) updateRootDir += "\\";
                    if (!toRootDir.StartsWith("?\\")) toRootDir = "?\\" + toRootDir;
                    if (!toRootDir.EndsWith("\\")) toRootDir += "\\";

                    using (DwgLocker myLocker = new DwgLocker(dwgFilePath))
                    {
                        using (DwgTransaction myTransaction = new DwgTransaction(myDb, myLocker))
                        {
                            try
                            {
                                var graph = DwgHelper.GetHostDwgXrefGraph(myDb);
                                if (graph != null)
                                {
                                    for (int i = 1; i < graph.NumNodes; i++)
                                    {
                                        var node = graph.GetXrefNode(i);
                                        if (node == null || node.IsNested) continue;

                                        var xbtr = (BlockTableRecord)myTransaction.GetObject(node.BlockTableRecordId, OpenMode.ForWrite);
                                        if (DwgHelper.IsXrefBlockTableRecord(xbtr))
                                        {
                                            var xrefFullPath = GetXrefFullPath(dwgFilePath, xbtr.PathName, prjNameDirectory);
                                            // An xref whose resolved full path is in the erase
                                            // list is detached, not rewritten. It counts as a
                                            // change but is not added to the reload list.
                                            if (eraseXrefFullPathsTmp.Contains(xrefFullPath.ToLower()))
                                            {
                                                myDb.DetachXref(xbtr.Id);
                                                modified = true;
                                            }
                                            else if (xrefFullPath.Contains(updateRootDir))
                                            {
                                                xbtr.PathName = xbtr.PathName.Replace(updateRootDir, toRootDir);
                                                modifiedFiles.Add(xbtr.Id);
                                                modified = true;
                                            }
                                        }
                                    }
                                }
                                try
                                {
                                    var imgs = DwgHelper.GetRasterImageDefs(myDb, myTransaction);
                                    if (imgs != null)
                                    {
                                        foreach (DBDictionaryEntry entry in imgs)
                                        {
                                            try
                                            {
                                                string fileFullPath = null;
                                                var imgDef = DwgHelper.getRasterImageDef(myTransaction, entry, ref fileFullPath, dwgFilePath, prjNameDirectory);
                                                if (imgDef == null) continue;

                                                // An image whose full path is in the erase list is
                                                // unloaded, not removed. A null fileFullPath throws
                                                // here, and the per-entry catch skips that image.
                                                if (eraseXrefFullPathsTmp.Contains(fileFullPath.ToLower()))
                                                {
                                                    imgDef.Unload(true);
                                                    modified = true;
                                                }
                                                else if (fileFullPath.Contains(updateRootDir))
                                                {
                                                    // The source name is rewritten with the same root
                                                    // swap as xrefs. Load is then called without
                                                    // checking that the file exists; if it fails, the
                                                    // new name has already been set and the per-entry
                                                    // catch swallows the error.
                                                    imgDef.SourceFileName = imgDef.SourceFileName.Replace(updateRootDir, toRootDir);
                                                    modified = true;

                                                    imgDef.Load();
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Write(ex);
                                }
                            }
                            finally { myTransaction.Commit(); }
                        }

                        if (modified)
                        {
                            ReloadXrefFiles(dwgFilePath, modifiedFiles);
                            if (autoSave) DwgHelper.SaveAs(myDb, dwgFilePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CadApp.WriteLog($"UpdateXrefReferencePaths", ex);
                }
                finally
                {
                    try
                    {
                        if (isDispose) CadApp.SetTimeout(1000, new MethodInvoker(() => { myDb.Dispose(); }));
                        TryDeleteBakFiles(dwgFilePath);
                    }
                    catch { }
                }
            }
            return modified;
        }

        /// <summary>
        /// 检查并更新文件路径
        /// </summary>
        public static bool UpdateXrefReferencePaths(string toDwgFilePath, string fromDwgFilePath, string prjNameDirectory, System.Collections.Generic.Dictionary<string, string> fromToFiles, bool autoSave)
        {
            bool modified = false;
            lock (DwgLocker.GetGlobalLocker(toDwgFilePath))
            {
                bool isDispose = false;
                if (string.IsNullOrEmpty(toDwgFilePath)) return false;
                var myDb = DwgHelper.GetDatabase(toDwgFilePath, out isDispose, true);
                if (myDb == null) return false;

                var modifiedFiles = new ObjectIdCollection(); //修改保存后需要重新加载的文件
                try
                {

                    // This overload handles xrefs only; raster images are not visited, and no .bak
                    // cleanup is done in its finally block.
                    prjNameDirectory = BIMHelper.CheckPrjNameDirectory(toDwgFilePath, prjNameDirectory);

                    using (DwgLocker myLocker = new DwgLocker(toDwgFilePath))
                    {
                        using (DwgTransaction myTransaction = new DwgTransaction(myDb, myLocker))
                        {
                            try
                            {
                                var graph = DwgHelper.GetHostDwgXrefGraph(myDb);
                                if (graph != null)
                                {
                                    var modelIds = new ObjectIdCollection();
                                    for (int i = 1; i < graph.NumNodes; i++)
                                    {
                                        var node = graph.GetXrefNode(i);
                                        if (node == null || node.IsNested) continue;

                                        var xbtr = (BlockTableRecord)myTransaction.GetObject(node.BlockTableRecordId, OpenMode.ForWrite);
                                        if (DwgHelper.IsXrefBlockTableRecord(xbtr))
                                        {
                                            // The stored path is resolved against the source
                                            // drawing, and that full path is the lookup key. The
                                            // lookup uses the dictionary's own comparer, which for
                                            // a default Dictionary is case-sensitive. References
                                            // whose key is not found are left alone.
                                            var fromXrefFullPath = GetXrefFullPath(fromDwgFilePath, xbtr.PathName, prjNameDirectory);
                                            if (fromToFiles.ContainsKey(fromXrefFullPath))
                                            {
                                                var toXrefFullPath = fromToFiles[fromXrefFullPath];
                                                // The mapped target full path is made relative to
                                                // the target drawing and written only if it differs,
                                                // ignoring case, from the current PathName.
                                                var toXrefNewPath = GetXrefRelativePath(toDwgFilePath, ref toXrefFullPath, prjNameDirectory);
                                                if (!string.Equals(toXrefNewPath, xbtr.PathName, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    xbtr.PathName = toXrefNewPath;
                                                    modified = true;
                                                    modifiedFiles.Add(xbtr.Id);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            finally { myTransaction.Commit(); }
                        }

                        if (modified)
                        {
                            ReloadXrefFiles(toDwgFilePath, modifiedFiles);
                            if (autoSave) DwgHelper.SaveAs(myDb, toDwgFilePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CadApp.WriteLog($"UpdateXrefReferencePaths", ex);
                }
                finally
                {
                    try
                    {
                        if (isDispose) CadApp.SetTimeout(1000, new MethodInvoker(() => { myDb.Dispose(); }));
                    }
                    catch { }
                }
            }
            return modified;
        }



    

        /// <summary>
        /// 调试模式下不检查外部引用路径
        /// </summary>
        private static bool IsDebugMode
        {
            // Read on every call, so a change to Globals.Debug takes effect on the next
            // CheckAndUpdateXRefPaths call.
            get { return Globals.Debug; }
        }

        /// <summary>
        /// 删除保存图纸时CAD生成的备份文件(.bak)，删除失败时忽略
        /// </summary>
        private static void TryDeleteBakFiles(string dwgFilePath)
        {
            try
            {
                // Only the extension is swapped: "D:\p\a.dwg" becomes "D:\p\a.bak". Any IO error
                // is swallowed, so a locked or missing backup never stops the caller.
                string bakFile = Path.ChangeExtension(dwgFilePath, ".bak");
                if (File.Exists(bakFile))
                {
                    File.Delete(bakFile);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 外部引用图层名("参照名|图层名")中的图层名
        /// </summary>
        internal static string GetLayerName(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return layerName;
            }
            // The text after the last '|' is kept. "REF|Wall" gives "Wall", "A|B|C" gives "C", and
            // a name without '|' gives LastIndexOf -1, so Substring(0) returns the whole string.
            // Null or empty input is returned unchanged.
            return layerName.Substring(layerName.LastIndexOf('|') + 1);
        }

        /// <summary>
        /// 实体所在区域(块表记录)的句柄
        /// </summary>
        internal static long GetRegionId(Entity entity)
        {
            // The result is the raw handle value of the block table record that owns the entity.
            // All entities in the same space or block definition therefore share one value. A null
            // entity throws here.
            return entity.BlockId.Handle.Value;
        }
    }
}
