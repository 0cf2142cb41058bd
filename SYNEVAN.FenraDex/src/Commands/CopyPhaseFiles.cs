/*
 * Copies the DWG files of a "子项" catalog, together with the files of its twin under the xref
 * resource root, into another work-area catalog the user picks, then rewrites the copies' xref
 * paths, uploads them and restores their server-side state. Run finds the source node and asks for
 * the target; CopyCatalogFiles then runs fixed stages in order: fetch, download and local copy,
 * xref path update, upload, lock and file-type update, reference linking, tree refresh, report.
 * One fileList DataTable carries each file through the stages, and only rows marked IsLoaded=1
 * during the copy take part after it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using DesignNodeTag = SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 拷贝分期文件
    /// </summary>
    public class CopyPhaseFiles : BaseCommand
    {
        public override void Run(object sender)
        {
            // Any exception from the lookup, the dialog or the copy is logged and shown as a
            // message instead of propagating.
            try
            {
                ToolStripItem item = sender as ToolStripItem;
                this.formTitle = item.Text;

                if (this.SelectedNode == null)
                {
                    this.SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                }

                // The source is the nearest "子项" node at or above the selection; without one the
                // command stops with a prompt.
                TreeNode sourceNode = this.GetPhaseNode(this.SelectedNode);

                if (sourceNode == null)
                {
                    BIMHelper.ShowMessage("请选择“子项”目录");

                    return;
                }

                List<string> filter = new List<string>();
                BIMFile bimFile = new BIMFile(item.Text);
                TreeNode workAreaNode = BIMDesignPanel.Instance.GetWorkAreaRootNode(this.SelectedNode);
                TreeNode xrefNode = BIMDesignPanel.Instance.GetXRefRootNode();
                // The source catalog's full path goes to the dialog in its filter list, and
                // ConfirmMsgFormat names it as the source.
                filter.Add(sourceNode.FullPath);

                FrmSelectCatalog frm = new FrmSelectCatalog(workAreaNode, "目录", filter);
                frm.Text = "复制 "; //dwg图文件只能放在项目工作区， 此处，不能加 xref参照资源根节点
                frm.ConfirmMsgFormat = "复制到这个目录下? \n\n源：" + sourceNode.FullPath + "\n\n目标： ";

                if (frm.ShowDialog() == DialogResult.OK)
                {
                    this.CopyCatalogFiles(bimFile, workAreaNode, xrefNode, sourceNode, frm.SelectedNode);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("拷贝失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 查找“子项”节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private TreeNode GetPhaseNode(TreeNode node)
        {
            // Checks the node itself first, then each parent; a node counts by its type alone, and
            // null is returned once the root is passed without a match.
            while (node != null)
            {
                DesignNodeTag tag = node.Tag as DesignNodeTag;

                if (tag.GetCatalogNodeType() == "子项")
                {
                    return node;
                }

                node = node.Parent;
            }

            return null;
        }

        /// <summary>
        /// 计算目录相对路径
        /// </summary>
        /// <param name="node"></param>
        /// <param name="currentPath"></param>
        /// <param name="rootPath"></param>
        /// <returns></returns>
        private string GetRelativePath(TreeNode node, string currentPath, string rootPath, DataTable catalogTable, int index, string imgDirPath)
        {
            // Gives null, meaning no parent path, when the given file path contains the node's
            // text as a whole path segment; with the call below that node is the work-area root.
            if (imgDirPath.Contains("\\" + node.Text + "\\"))
            {
                return null;
            }

            // Climbs the catalog table from the file's catalog through ParentId, inserting each
            // name at the front so the list runs top-down; the row with an empty ParentId ends the
            // walk and its own name is not added. Example: ids 5 "Sub"→3, 3 "PhaseA"→1, 1
            // "XRef"→empty give [PhaseA, Sub].
            List<string> paths = new List<string>();

            while (true)
            {
                DataRow[] catalogRows = catalogTable.Select("ObjectId=" + index.ToString());

                if (catalogRows.Length == 0)
                {
                    break;
                }

                string parentId = catalogRows[0]["ParentId"].ToString();

                if (string.IsNullOrEmpty(parentId))
                {
                    break;
                }

                index = Convert.ToInt32(parentId);

                paths.Insert(0, catalogRows[0]["T_CatalogName"].ToString());
            }

            //移除当前节点
            if (paths.Count > 0)
            {
                // Dropping the first entry removes the topmost collected name; in the example
                // [Sub] is left and, with rootPath "XRef\PhaseB", the result is "XRef\PhaseB\Sub".
                paths.RemoveAt(0);
            }

            // A catalog with no usable ancestors ends with an empty list and gives null.
            if (paths.Count == 0)
            {
                return null;
            }

            return Path.Combine(rootPath, DataUtility.Join(paths, "/"));
        }

        private void CopyCatalogFiles(BIMFile bimFile, TreeNode sourceWorkAreaNode, TreeNode sourceXRefRootNode, TreeNode sourceNode, TreeNode targetNode)
        {
            if (sourceNode == null || targetNode == null)
            {
                return;
            }

            string projectId = WebService.s_Proj_id;
            string sourceWorkAreaPath = BIMDesignPanel.Instance.ProjectDirectoryPath;
            string sourceXRefAreaPath = BIMDesignPanel.Instance.PrjNameDirectory;
            string sourceCatalogPath = sourceNode.FullPath;
            string targetCatalogPath = targetNode.FullPath;
            // Maps a work-area path to its xref-tree twin by swapping the leading root text: with
            // roots "Work" and "XRef", "Work\PhaseA" becomes "XRef\PhaseA". The target gets the
            // same mapping.
            string sourceWorkAreaImgDirPath = sourceCatalogPath.Replace(BIMHelper.GetText(sourceWorkAreaNode) + "\\", BIMHelper.GetText(sourceXRefRootNode) + "\\");
            string targetWorkAreaImgDirPath = targetCatalogPath.Replace(BIMHelper.GetText(sourceWorkAreaNode) + "\\", BIMHelper.GetText(sourceXRefRootNode) + "\\");
            string msg = null;
            DataTable catalogList = null;
            DataTable fileList = null;

            // The first step fetches the source catalog's subtree; catalogs and files are copied
            // out of the returned DataSet so more rows can be imported into them.
            using (Progress pro = new Progress(2, "正在获取数据..."))
            {
                pro.Next();

                DesignNodeTag tag = sourceNode.Tag as DesignNodeTag;
                DataSet ds = DataUtility.GetDwgAllSubCatalogAndFile(tag.GetCatalogID(), ref msg);

                //目录+文件
                catalogList = ds.Tables[0].Copy();
                fileList = ds.Tables[1].Copy();

                pro.Next();

                //参照目录路径
                DataRow refCatalogRow = DataUtility.GetCatalogRow(projectId, sourceWorkAreaImgDirPath);

                // When the xref twin of the source exists on the server, its subtree's files and
                // catalogs are merged into the same two tables, so xref files go through every
                // later stage alongside the work-area files.
                if (refCatalogRow != null)
                {
                    DataSet ds2 = DataUtility.GetDwgAllSubCatalogAndFile(Convert.ToInt32(refCatalogRow["ObjectId"]), ref msg);

                    foreach (DataRow row in ds2.Tables[1].Rows)
                    {
                        fileList.ImportRow(row);
                    }

                    foreach (DataRow row in ds2.Tables[0].Rows)
                    {
                        catalogList.ImportRow(row);
                    }
                }
            }

            if (fileList == null)
            {
                return;
            }

            // The added columns carry results between stages: LocalPath receives the source file's
            // local path, ServerPath the local path of its copy in the target, and UploadVersion
            // is filled by the upload stage.
            fileList.Columns.Add("StudiesPath", typeof(int));

            //最终的 本地路径
            fileList.Columns.Add("LocalPath", typeof(string));

            //最终的 服务 路径
            fileList.Columns.Add("ServerPath", typeof(string));

            //上传到服务器的版本号
            fileList.Columns.Add("UploadVersion", typeof(int));


            // Collects the paths that fail to parse or upload, for the closing report.
            List<string> fail = new List<string>();

            #region "下载服务端文件"
            using (Progress pro = new Progress(fileList.Rows.Count, "正在下载dwg文件..."))
            {
                foreach (DataRow row in fileList.Rows)
                {
                    pro.Next();

                    int currentVersion = -1;
                    string localWorkAreaFilePath = null;
                    int fileObjectId = Convert.ToInt32(row["ObjectId"]);
                    int version = Convert.ToInt32(row["CurrentVersion"]);
                    bool isExtRef = row["IsExtRef"].ToString() == "1";

                    string localFilePath = sourceWorkAreaPath + "\\" + row["FileRelativePath"].ToString();

                    // Work-area files have the source catalog path swapped for the target's, and
                    // xref files their xref-tree path swapped the same way; other rows are skipped
                    // and keep empty path columns. Example: "C:\P\Work\PhaseA\a.dwg" with target
                    // "Work\PhaseB" becomes "C:\P\Work\PhaseB\a.dwg".
                    if (localFilePath.Contains(sourceCatalogPath))
                    {
                        localWorkAreaFilePath = localFilePath.Replace("\\" + sourceCatalogPath + "\\", "\\" + targetCatalogPath + "\\");
                    }
                    else if (localFilePath.Contains(sourceWorkAreaImgDirPath))
                    {
                        localWorkAreaFilePath = localFilePath.Replace("\\" + sourceWorkAreaImgDirPath + "\\", "\\" + targetWorkAreaImgDirPath + "\\");
                    }
                    else
                    {
                        continue;
                    }

                    //赋值
                    row["LocalPath"] = localFilePath;
                    row["ServerPath"] = localWorkAreaFilePath;

                    //根据文件名和工程名 服务器下载文件
                    if (!System.IO.File.Exists(localFilePath))
                    {
                        bimFile.DownloadDwgFile(localFilePath, ref fileObjectId, version, out currentVersion, false);
                    }

                    if (System.IO.File.Exists(localFilePath))
                    {
                        int catalogId = -1, fileId = -1, parentId = -1;
                        string targetFtpPath = BIMHelper.GetFtpPath(localWorkAreaFilePath);
                        // A non-negative catalog ID for the target's FTP path means the server
                        // already knows that location; such a row is neither copied nor marked, so
                        // it drops out of the later stages.
                        BIMHelper.GetCatalogAndFileID(targetFtpPath, false, ref fileId, ref catalogId, ref parentId);

                        if (catalogId < 0)
                        {
                            string tmpPath = localWorkAreaFilePath + ".tmp";
                            string directoryPath = System.IO.Path.GetDirectoryName(localWorkAreaFilePath);

                            BIMHelper.CreateDirectory(directoryPath);
                            // The target is closed in the CAD session and a leftover .tmp beside
                            // it is removed before the overwriting copy.
                            CadUtility.Close(localWorkAreaFilePath);

                            if (System.IO.File.Exists(tmpPath))
                            {
                                FileService.DeleteFile(tmpPath);
                            }

                            //采纳先下载再复制
                            FileService.CopyFile(localFilePath, localWorkAreaFilePath, true);

                            // Marks the row for the path-update, upload and later stages.
                            row["IsLoaded"] = 1;

                            continue;
                        }
                    }
                    else
                    {
                        // A file that could not be downloaded is only logged; it is never marked,
                        // so it is not retried and does not appear in the final failure list.
                        if (isExtRef)
                        {
                            Log.Write2("下载失败：" + localFilePath);
                        }
                        else
                        {
                            Log.Write2("下载失败1：" + localFilePath);
                        }
                    }
                }
            }
            #endregion

            #region "AutoCAD参照路径替换"
            // With no copied file the command stops here with a message, before any upload.
            DataRow[] readRows = fileList.Select("IsLoaded=1");
            if (readRows.Length == 0)
            {
                BIMHelper.ShowMessage("没有可以修改路径的参照图文件");

                return;
            }

            Dictionary<string, string> catalogPath = new Dictionary<string, string>();
            // Maps each CatalogObjectID to a source file path over all rows that have both values;
            // when several files share a catalog, the last one wins. Rows skipped above have an
            // empty LocalPath and are left out.
            foreach (DataRow commandRow in fileList.Rows)
            {
                string catalogObjectID = commandRow["CatalogObjectID"].ToString();
                string localWorkAreaFilePath = commandRow["LocalPath"].ToString();

                if (!string.IsNullOrEmpty(catalogObjectID) && !string.IsNullOrEmpty(localWorkAreaFilePath))
                {
                    catalogPath[catalogObjectID] = localWorkAreaFilePath;
                }
            }

            using (Progress pro = new Progress(readRows.Length, "正在修改路径引用"))
            {
                foreach (DataRow commandRow in readRows)
                {
                    pro.Next();

                    // Here currentVersion holds the copy's path (ServerPath) and
                    // localWorkAreaFilePath the source path (LocalPath).
                    string currentVersion = commandRow["ServerPath"].ToString();
                    string localWorkAreaFilePath = commandRow["LocalPath"].ToString();
                    // A source file that fails to parse goes to the fail list but stays in
                    // readRows, so the upload and later stages still run for it.
                    bool result = DwgHelper.CheckReadDwgFile(localWorkAreaFilePath);

                    if (result)
                    {
                        //替换参照路径
                        CadUtility.UpdateXrefReferencePaths(localWorkAreaFilePath, currentVersion, sourceXRefAreaPath, catalogPath, true);
                    }
                    else
                    {
                        Log.Write2("dwg文件格式解析失败：" + localWorkAreaFilePath);

                        fail.Add(localWorkAreaFilePath);
                    }
                }
            }

            #endregion

            #region "AutoCAD文件上传"
            using (Progress pro = new Progress(readRows.Length, "正在上传dwg文件..."))
            {
                foreach (DataRow row in readRows)
                {
                    pro.Next();

                    int fileObjectId = -1;
                    int version = -1;
                    string uploadMsg = null;

                    // fileName and objectPath are both the copy's path; the tree node for that
                    // path is selected before the upload.
                    string fileName = row["ServerPath"].ToString();

                    string objectPath = row["ServerPath"].ToString();
                    string badName = null;

                    //选中节点
                    BIMDesignPanel.Instance.SetCommandClickTreeNode(fileName);

                    // The parent path is null when the copy's path contains the work-area root
                    // node's text as a segment; otherwise it is the target xref directory plus the
                    // catalog chain below the top two levels, as GetRelativePath builds it.
                    string parentPath = this.GetRelativePath(sourceWorkAreaNode, sourceWorkAreaImgDirPath, targetWorkAreaImgDirPath, catalogList, Convert.ToInt32(row["CatalogObjectID"]), objectPath);

                    //上传文件到服务端目录
                    bimFile.UploadDwgFile(objectPath, parentPath, badName, ref fileObjectId, ref uploadMsg, ref version, ref msg);

                    // A negative object ID marks a failed upload, which is logged and listed as
                    // failed.
                    if (fileObjectId < 0)
                    {
                        Log.Write2("上传失败：" + objectPath + " " + uploadMsg + " " + msg);
                        fail.Add(objectPath);

                        continue;
                    }

                    // The UploadVersion column receives the returned file object ID, and the next region
                    // looks the file up with it. An empty value skips the version update.
                    row["UploadVersion"] = fileObjectId;
                }
            }

            #endregion

            #region "更新文件锁定状态及版本号"
            using (Progress pro = new Progress(readRows.Length, "正在更新文件锁定状态..."))
            {
                foreach (DataRow row in readRows)
                {
                    pro.Next();

                    // A failed upload leaves UploadVersion empty, and the row is skipped.
                    if (row.IsNull("UploadVersion"))
                    {
                        continue;
                    }
                    int fileObjectId = Convert.ToInt32(row["UploadVersion"]);
                    string fileUser = row["FileUser"].ToString();

                    // When another user held the source file, the new file is locked to that same
                    // user; files held by the current user or by nobody are not locked here.
                    if (!string.IsNullOrEmpty(fileUser) && !string.Equals(fileUser, WebService.s_UserID))
                    {
                        DataUtility.UpdateToLock(fileObjectId, fileUser);
                    }

                    //更新文件的版本号
                    string version = row["UploadVersion"].ToString();

                    if (string.IsNullOrEmpty(version))
                    {
                        continue;
                    }

                    // Looks up the uploaded file by its object ID, maps its relative path back
                    // from the target catalog to the source, and finds the original file row;
                    // UpdateFromFileInfo then gets both file IDs and the new row's
                    // FileVersionType.
                    DataRow extRefFileRow = DataUtility.GetFileRow(Convert.ToInt32(version));

                    if (extRefFileRow != null)
                    {
                        string relativePath = extRefFileRow["FileRelativePath"].ToString().Replace(targetCatalogPath, sourceCatalogPath);
                        DataRow orignalExtRefFileRow = DataUtility.GetFileRow(projectId, relativePath, true);

                        if (orignalExtRefFileRow != null)
                        {
                            //更新“图文件类型”信息
                            DataUtility.UpdateFromFileInfo(fileObjectId, Convert.ToInt32(orignalExtRefFileRow["FileObjectId"]), extRefFileRow["FileVersionType"].ToString(), ref msg);
                        }
                    }
                }
            }
            #endregion

            #region "关联参照dwg图文件"
            using (Progress pro = new Progress(readRows.Length, "正在关联参照dwg图文件..."))
            {
                foreach (DataRow row in readRows)
                {
                    pro.Next();

                    // AddExtRefFiles is called with the row's source catalog ID and the copy's
                    // path.
                    int catalogId = Convert.ToInt32(row["CatalogObjectID"]);
                    string localWorkAreaFilePath = row["ServerPath"].ToString();
                    BIMHelper.AddExtRefFiles(catalogId, localWorkAreaFilePath, false);
                }
            }
            #endregion

            #region "刷新节点"
            using (Progress pro = new Progress(2, "正在刷新界面..."))
            {
                pro.Next();
                // Both roots are reloaded so the copies show in the work-area and xref trees.
                BIMDesignPanel.Instance.ReflashNode(sourceWorkAreaNode);
                pro.Next();
                BIMDesignPanel.Instance.ReflashNode(sourceXRefRootNode);
            }
            #endregion

            #region "产生提示信息"
            // Any entry in fail replaces the success message with a list of failed files in
            // FTP-path form, which is both logged and shown.
            if (fail.Count == 0)
            {
                BIMHelper.ShowMessage("拷贝成功");
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("拷贝完毕，以下文件拷贝失败");
                sb.AppendLine("请提供有效的AutoCAD图文件");

                foreach (string item in fail)
                {
                    sb.AppendLine(BIMHelper.GetFtpPath(item));
                }

                Log.Write2(sb.ToString());
                BIMHelper.ShowMessage(sb.ToString());
            }
            #endregion
        }

        private const string DefaultCode = "103";
        private string formTitle;
    }
}
