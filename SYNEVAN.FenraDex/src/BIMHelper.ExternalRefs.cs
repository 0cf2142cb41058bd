/*
 * Links CAD files on disk to the project's file service and its catalog tree. GetFtpPath turns a
 * full path into one relative to the server or local project root. InsertFileData registers a file
 * through the web service and returns its new id, which CreateFileTreeNode then uses to add a tree
 * node and optionally open the file. The external-reference methods gather referenced files,
 * either from the live CAD session or from the server, and record them against a drawing id. Those
 * methods run only while DoCheckExtRefFiles is true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using System.IO;
using SYNEVAN.FenraDex.Forms;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// BIM 二次开发接口类
    /// </summary>
    public partial class BIMHelper
    {
        #region 公共方法

        /// <summary>
        /// 由文件的全路径获得相对于项目根目录的相对地址
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <returns></returns>
        public static string GetFtpPath(string fileFullName)
        {
            string path;

            // With no design panel there are no project roots to strip, so the input path comes
            // back unchanged.
            if (BIMDesignPanel.Instance == null)
            {
                path = fileFullName;
                return path;
            }
            else
            {
                // 项目根目录
                string prjNameDir = BIMDesignPanel.Instance.PrjNameDirectory;
                // The server root is tried before the local root. Example: with root
                // "D:\Prj\Alpha", "d:\prj\alpha/Arch/a.dwg" becomes "\Arch\a.dwg" after the cut
                // and slash swap, and "Arch\a.dwg" after the trim.
                if (fileFullName.StartsWith(prjNameDir, StringComparison.OrdinalIgnoreCase))
                {
                    path = fileFullName.Substring(prjNameDir.Length).Replace('/', '\\').TrimStart(new char[] { '\\' });
                    return path;
                }

                // 在读取服务器的项目根目录下路径不一致的情形下采用读取本机路径方式（处理 "路径组" 选定新路径情形）
                string localPrjNameDir = BIMDesignPanel.Instance.LocalPrjNameDirectory;
                if (fileFullName.StartsWith(localPrjNameDir, StringComparison.OrdinalIgnoreCase))
                {
                    path = fileFullName.Substring(localPrjNameDir.Length).Replace('/', '\\').TrimStart(new char[] { '\\' });
                    return path;
                }
            }
            // Reached when the panel exists but the path lies under neither root, so the full path
            // is returned.
            path = fileFullName;
            return path;
        }

        /// <summary>
        /// 插入 bim_file 表数据
        /// </summary>
        /// <param name="fileFullName">文件的全路径</param>
        /// <param name="fileType">文件类型：图模， P 图纸(模图)， V 视图， F 图框， C 图簇,
        /// q 导引图， pc 打印配置， dc 打印色表， pt 打印样式表文件</param>
        /// <param name="propStr">存储文件属性的文本, json格式</param>
        public static bool InsertFileData(string userID, string fileFullName, string fileType,
            string propStr, string affixid, int catalogID, string barCode, string plotaffixid, string eViewaffixid, string viewpic, ref int fileID)
        {
            try
            {
                string forDebug = null;

                // 如果是项目文件树节点，得到树节点的数据
                if (catalogID < 0 && IsCurrProjectFile)
                {
                    TreeNode catalogNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                    BIMDesignPanel.DesignNodeTag catalogTag = catalogNode.Tag as BIMDesignPanel.DesignNodeTag;
                    catalogID = catalogTag.GetCatalogID();
                }

                string dataSourceGuid = DataUtility.DataSourceGuid;

                string abstractInfo = FileService.ComputeFileAbstract(fileFullName);

                ParameterBuilder builder = new ParameterBuilder();
                // fileID works both ways. A positive value going in is sent as @FileID, and the
                // value returned by the service replaces it.
                if (fileID > 0)
                {
                    builder.AddParameter("@FileID", fileID);
                }
                builder.AddParameter("@CatalogID", catalogID);
                builder.AddParameter("@FileName", System.IO.Path.GetFileName(fileFullName));
                builder.AddParameter("@FileType", fileType);
                builder.AddParameter("@CreateUser", userID);
                builder.AddParameter("@ModifyUser", userID);
                builder.AddParameter("@UploadUser", userID);
                builder.AddParameter("@Version", "");
                builder.AddParameter("@AffiliateID", 1);
                builder.AddParameter("@BizGuid", Guid.NewGuid().ToString());
                builder.AddParameter("@ThumbAffixID", affixid);
                builder.AddParameter("@PlotAffixID", plotaffixid);
                builder.AddParameter("@EviewAffixID", eViewaffixid);
                builder.AddParameter("@ViewThumbAffixID", null);
                builder.AddParameter("@FileStatus", 0);
                // The abstract computed from the file's contents is stored in the LayerState
                // column.
                builder.AddParameter("@LayerState", abstractInfo);
                builder.AddParameter("@BarCode", barCode);
                builder.AddParameter("@dwg_file_status", 1);
                builder.AddParameter("@check_status", 0);
                builder.AddParameter("@is_delete", 0);
                // fileProperty
                builder.AddParameter("@FileProperty", string.IsNullOrEmpty(propStr) ? null : propStr);
                builder.AddParameter("@TransDWFAffixID", null);
                builder.AddParameter("@TransDWFTime", null);
                builder.AddParameter("@TransDWFStatus", null);
                builder.AddParameter("@TransDWFPropStatus", null);
                builder.AddParameter("@TransDWFLogger", null);
                builder.AddParameter("@ViewThumbData", viewpic);

                // The service's integer result is the only success test: any value above zero
                // counts as a created file.
                fileID = WebService.CallInt(FileService.FileServiceUrl, "EnterpriseServices.AddFile2", builder);

                if (fileID > 0)
                {
                    // forDebug is passed by reference so the logging call can hand back text.
                    DataUtility.AddCadLog("创建 BIM 文件", new int[] { fileID }, ref forDebug);
                }
                else
                {
                    ShowMessage("操作失败：" + forDebug);
                }

                return fileID > 0;
            }
            catch (Exception e)
            {
                Log.Write(e);
                ShowMessage("操作失败：" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 根据文件的id创建树节点，打开文件
        /// </summary>
        /// <param name="openFile">true 为打开，否则 fale</param>
        public static void CreateFileTreeNode(int fileID, TreeNode catalogNode, bool openFile, bool expand)
        {
            // Outside the current project nothing happens and no error is shown.
            if (IsCurrProjectFile == false)
                return;

            try
            {
                string bizGuid = BIMDesignPanel.Instance.BizGuid;

                if (catalogNode == null)
                {
                    // A null catalogNode defaults to the selected node, so the new file node is
                    // added under whatever the user has selected.
                    catalogNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                }

                DataSet ds = DataUtility.GetFileData3(fileID);

                // Only the first row of the first table is used. A missing file id gives no node
                // and no message.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // 创建节点
                    TreeNode fileNode = null;
                    DataRow fileRow = ds.Tables[0].Rows[0];

                    // The panel builds the node and hands it back through the out parameter. The
                    // steps below need that node, so they must come after this call.
                    BIMDesignPanel.Instance.CreateFileTreeNode(catalogNode, fileRow, out fileNode);

                    // 展开
                    if (expand)
                    {
                        // Selecting the new node and expanding its parent makes the new file
                        // visible in the tree.
                        fileNode.TreeView.SelectedNode = fileNode;
                        catalogNode.Expand();
                    }

                    // 打开
                    if (openFile)
                    {
                        // The path to open is worked out from the node's place in the tree, not
                        // taken from the database row.
                        string filePath = BIMDesignPanel.Instance.GetFilePath(fileNode);
                        BIMOperator op = new BIMOperator(fileID, filePath);

                        op.Open();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
                ShowMessage("操作失败：" + e.Message);
            }
        }

        /// <summary>
        /// 检查文件是否已经被删除（回收站的文件）
        /// </summary>
        public static bool CheckIsFileHidden(DataRow fileRow)
        {
            if (fileRow == null) return false;

            // is_hide takes precedence over is_delete. If is_hide is present and not null,
            // is_delete is never read. For example, is_hide 0 with is_delete 1 returns false.
            if (fileRow.Table.Columns.Contains("is_hide") && !fileRow["is_hide"].Equals(DBNull.Value))
            {
                return Convert.ToInt32(fileRow["is_hide"]) > 0;
            }

            if (fileRow.Table.Columns.Contains("is_delete") && !fileRow["is_delete"].Equals(DBNull.Value))
            {
                return Convert.ToInt32(fileRow["is_delete"]) > 0;
            }

            // Rows with neither column, or with both null, count as visible.
            return false;
        }

        public static void EnableCheckExtRefFiles(bool enableCheck)
        {
            mm = enableCheck;
        }

        static public bool DoCheckExtRefFiles
        {
            get
            {
                // 插件环境下才进行检查
                return mm &&
                    BIMDesignPanel.Instance != null;
            }
        }

        /// <summary>
        /// 获得外部引用文件的文件id与相对于项目根目录的路径
        /// </summary>
        /// <param name="xrefFiles">外部引用文件路径</param>
        /// <param name="useXrefCache">是否使用外部引用缓存</param>
        private static Dictionary<int, string> GetExtRefFiles(string xrefFiles, bool useXrefCache)
        {
            try
            {
                Dictionary<int, string> ret = new Dictionary<int, string>();

                if (!DoCheckExtRefFiles)
                    return ret;

                BIMSession bim = BIMSession.Create();
                // References come from the live CAD session here. useXrefCache is passed on, so a
                // cached list may be returned.
                DataSet externalRefs = bim.GetXrefReferences(xrefFiles, useXrefCache);
                if (externalRefs == null)
                    return ret;

                List<string> fileList = new List<string>();
                string prjRoot = BIMDesignPanel.Instance.PrjNameDirectory;

                foreach (DataRow dr in externalRefs.Tables[0].Rows)
                {
                    int fileID = -1;
                    int catalogID = -1, processFileID = -1;
                    // Paths are lowercased before deduplication, so the same file written with
                    // different casing is resolved only once. The relative paths stored below are
                    // lowercase too.
                    string fileFullName = dr["reference_path"].ToString().ToLower();

                    if (fileList.Contains(fileFullName))
                        continue;
                    fileList.Add(fileFullName);

                    // GetCatalogAndFileID resolves the path into ids by reference. Paths it cannot
                    // match leave fileID at -1 and are left out of the result.
                    GetCatalogAndFileID(fileFullName, false, ref catalogID, ref fileID, ref processFileID);

                    if (fileID > 0)
                    {
                        // ret maps file id to project-relative path. The path is made relative to
                        // the server or local project root by GetFtpPath. A reference outside
                        // both roots keeps its full path.
                        ret[fileID] = GetFtpPath(fileFullName).Trim(new char[] { '\\' });
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Errors are logged and then passed on to the caller, unlike InsertFileData, which
                // swallows them.
                throw ex;
            }
        }

        private static Dictionary<int, string> GetProcessRefFiles(int fileID, string filePath)
        {
            try
            {
                Dictionary<int, string> ret = new Dictionary<int, string>();

                if (!DoCheckExtRefFiles)
                    return ret;

                BIMSession bim = BIMSession.Create();

                string prjRoot = BIMDesignPanel.Instance.PrjNameDirectory;

                // Unlike GetExtRefFiles, this reads the references on the server from the stored
                // file id and path, so the drawing does not need to be open.
                DataSet externalRefs = DataUtility.GetXrefReferences(fileID, filePath, prjRoot);
                if (externalRefs == null)
                    return ret;

                List<string> fileList = new List<string>();

                foreach (DataRow dr in externalRefs.Tables[0].Rows)
                {
                    int processFileID = -1;
                    int catalogID = -1, dFileID = -1;
                    string fileFullName = dr["reference_path"].ToString().ToLower();

                    if (fileList.Contains(fileFullName))
                        continue;
                    fileList.Add(fileFullName);

                    // Only the document file id is used as the key. The catalog id and process
                    // file id are filled in but ignored.
                    GetCatalogAndFileID(fileFullName, false, ref catalogID, ref dFileID, ref processFileID);

                    if (dFileID > 0)
                    {
                        // Slices prjRoot off the path, so it assumes references lie under
                        // PrjNameDirectory. If two reference paths resolve to
                        // the same file id, the later one overwrites the earlier.
                        ret[dFileID] = fileFullName.Substring(prjRoot.Length + 1).Trim(new char[] { '\\' });
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public static void AddProcessXRefs(int dwgFileID, string dataEntity, string dwgFilePath)
        {
            try
            {
                if (!DoCheckExtRefFiles)
                    return;

                // In shared-disk mode no process references are recorded.
                if (IsShareDiskMode2)
                    return;

	            Dictionary<int, string> ret = GetProcessRefFiles(dwgFileID, dwgFilePath);

	            // The id-to-path map, which may be empty, is saved against the drawing together
	            // with dataEntity.
	            DataUtility.AddProcessXRefs(dwgFileID, dataEntity, ret);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 记录已打开文件的外部引用文件
        /// </summary>
        public static void AddExtRefFiles(int dwgFileID, string dwgFilePath, bool useXrefCache)
        {
            try
            {
                if (!DoCheckExtRefFiles)
                    return;

                if (IsShareDiskMode2)
                    return;

                // Live references can only be read from an open document, so a closed file records
                // nothing.
                if (!CadUtility.IsDocumentOpen(dwgFilePath))
                    return;

	            Dictionary<int, string> ret = GetExtRefFiles(dwgFilePath, useXrefCache);

	            // An empty map is still sent when no reference resolved to a known file.
	            DataUtility.AddFileXRefs(dwgFileID, ret);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 获得文件引用的外部参照
        /// </summary>
        public static DataSet GetXrefReferences(int dwgFileId, string dwgFilePath, bool useRefsCache)
        {
            // The panel instance must exist, because the project root is read before either branch
            // runs.
            string prjRoot = BIMDesignPanel.Instance.PrjNameDirectory;

            // An open document is read from the CAD session, which reflects unsaved changes and
            // can use the cache. A closed one falls back to the server's copy.
            if (CadUtility.IsDocumentOpen(dwgFilePath))
            {
                BIMSession bim = BIMSession.Create();
                return bim.GetXrefReferences(dwgFileId, dwgFilePath, useRefsCache);
            }

            // 在服务器端读引用外部参照
            return DataUtility.GetXrefReferences(dwgFileId, dwgFilePath, prjRoot);
        }

        public static DataSet CheckExtRefFiles(int fileid, string currDwgFilePath, int showFormFlag, bool showLoading)
        {
            // Forwards to the five-argument overload with false as the last argument.
            return CheckExtRefFiles(fileid, currDwgFilePath, showFormFlag, showLoading, false);
        }
        #endregion
    }
}
