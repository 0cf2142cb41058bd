/*
 * Maps project files between local disk paths, stored relative paths and design-tree nodes, and
 * shows each file node's state in the tree. Stored paths are derived from the project directory
 * and folder name on BIMProjectPanel/BIMDesignPanel, then passed to DataUtility lookups. Catalogs
 * are created on disk, in the database and in the tree, in that order. A node's icon, colour and
 * tooltip come from its DataRow (File_State, User_ID, HasWmodify, area flags) compared with
 * WebService.s_UserID and the BIMConfig/disk-mode switches. Directory chains, relative paths and
 * shell-icon image lists are built here, and a DWG compare window can be opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Drawing;
using System.Runtime.Remoting;
using System.Windows.Forms;
using AxCompareDWGXLib;
using System.IO;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex
{
    public partial class BIMHelper
    {
        #region GetCatalogAndFileID
        /// <summary>
        /// Turns filePath into the form stored in the database and looks up its catalog and file.
        /// When a project directory is set, filePath must have at least two characters. Example:
        /// directory "\\srv\work", PrjNameForDirectory "proj", filePath "\\srv\Work\Proj\a\b.dwg"
        /// is lowercased, the directory is removed to give "\proj\a\b.dwg", everything up to the
        /// end of "proj" is cut to give "\a\b.dwg", and the leading backslash is trimmed so
        /// "a\b.dwg" is queried. The returned row comes straight from DataUtility.
        /// </summary>
        public static DataRow GetCatalogAndFileID(string filePath, bool includeDeleted, ref int catalogID, ref int fileID, ref string fullPathInDB, ref string fileAbstract, ref int versionNo)
        {
                // Both IDs start at -1 and are handed to the lookup by ref.
                catalogID = -1;
                fileID = -1;
                string plotDirectory = null;
                string prjGuid = SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
                string parentPath = SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance.PrjInitInfo.Directory;
                string newPath;
                int index;
                if (String.IsNullOrEmpty(parentPath))
                {
                    // With no project directory, the path is queried exactly as passed, with no
                    // lowercasing.
                    fullPathInDB = filePath;
                }
                else
                {
                    parentPath = parentPath.ToLower();
                    // Only a path whose second character is "\" (or a rooted Unix path) is stripped of the project
                    // directory; anything else is stored as given. Lowercasing both sides makes
                    // the Replace case-insensitive, so the stored path is lowercase.
                    if (filePath.Substring(1, 1).Equals("\\") || filePath.StartsWith("/"))
                    {
                        newPath = filePath.ToLower().Replace(parentPath, String.Empty);
                        // The project folder name is searched anywhere in the remainder,
                        // case-insensitively. The first match and everything before it are
                        // dropped, so "x\proj\a.dwg" also becomes "\a.dwg".
                        index = newPath.IndexOf(SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.PrjNameForDirectory, StringComparison.OrdinalIgnoreCase);
                        if (index > -1)
                        {
                            fullPathInDB = newPath.Substring(index + SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.PrjNameForDirectory.Length);
                        }
                        else
                        {
                            fullPathInDB = newPath;
                        }
                    }
                    else
                    {
                        fullPathInDB = filePath;
                    }
                }
                // The trim makes the stored path relative, for both the stripped and the unchanged
                // branches.
                if (fullPathInDB.StartsWith(@"\"))
                {
                    fullPathInDB = fullPathInDB.TrimStart('\\');
                }
                // The plot directory returned by the lookup is not passed back to the caller.
                return DataUtility.GetCatalogAndFileID(prjGuid, fullPathInDB, includeDeleted, ref catalogID, ref fileID, ref fileAbstract, ref versionNo, ref plotDirectory);
        }
        #endregion

        #region CheckAndCreateCatalog
        /// <summary>
        /// 检测目录是否存在，若存在则返回其编号，它不存在则创建并返回编号
        /// </summary>
        /// <param name="catalogList"></param>
        /// <param name="parentCatalog"></param>
        /// <param name="catalogName"></param>
        public static bool CheckAndCreateCatalog(DataSet catalogList, TreeNode parentCatalog, string catalogName, int isLocal, out int catalogid)
        {
            // catalogid stays 0 on the early return for an empty name. It also stays 0 when
            // creating the local directory fails.
            catalogid = 0;
            
            bool success = true;
            TreeNode parentCatalogNode = parentCatalog;
            SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag nodeTag = parentCatalogNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
            // The tag must be a DesignNodeTag. Its catalog ID is used only to load the sibling
            // list when none is supplied.
            int parentCatalogId = nodeTag.GetCatalogID();
            if (String.IsNullOrEmpty(catalogName))
            {
                // An empty name creates nothing and still reports success.
                return success;
            }

            // For an empty catalog row, creation is handed to CheckAndCreateDwgCatalog, which
            // supplies catalogid. This branch returns true whatever that call does.
            if (nodeTag.IsEmptyCatalogRow)
            {
                //创建目录，已经包含在数据库里如果存在则创建失败
                string ftp=BIMHelper.IsShareDiskMode2||isLocal==(int)SYNEVAN.FenraDex.Commands.AddCatalog.CatalogType.Local?System.IO.Path.Combine(SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.GetFtpPath(parentCatalog),catalogName):catalogName;
                string physical = System.IO.Path.Combine(SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.GetDirectoryPath(parentCatalog), catalogName);
                CheckAndCreateDwgCatalog(physical, ftp,false,false,out catalogid);
                return success;
            }

            if (catalogList == null)
            {
                catalogList = DataUtility.GetCatalogList(parentCatalogId);
            }
            // Single quotes are doubled for the DataTable filter syntax, so "a'b" becomes
            // Catalog_Name='a''b'. The match is an exact equality.
            DataRow[] rows = catalogList.Tables[0].Select(string.Format("Catalog_Name='{0}'", catalogName.Replace("'", "''")));
            bool catalogExists = rows.Length > 0;

            if (catalogExists)
            {
                success = true;
                // When several rows share the name, the first row's ID is used.
                catalogid = Convert.ToInt32(rows[0]["Catalog_ID"]);
            }
            else
            {
                SYNEVAN.FenraDex.Commands.AddCatalog addCatalog = new SYNEVAN.FenraDex.Commands.AddCatalog();
                // The local directory is made first. The database record is made only if it
                // succeeds, and the tree node only if the record succeeds, so a failure stops the
                // later steps.
                success = addCatalog.CreateLocalDirectory(SYNEVAN.FenraDex.Commands.UpdateExist.TEMP_DIRECTORY_PATH, catalogName, parentCatalogNode);
                if (success)
                {
                    string errMsg = null;
                    string userID = WebService.s_UserID;
                    DataRow parentRow = nodeTag.CatalogDataRow;

                    //在数据库里创建目录记录
                    success = addCatalog.CreateCatalogData(userID, 
                                                           parentRow, 
                                                           catalogName, 
                                                           false, 
                                                           isLocal,
                                                           out catalogid, 
                                                           ref errMsg);
                    if (success)
                    {
                        addCatalog.CreateCatalogTreeNode(catalogid, parentCatalogNode);
                    }
                    else
                    {
                        // A database failure is reported to the user, and false is returned with
                        // whatever catalogid CreateCatalogData produced.
                        HSMessageBox.ShowMessage("创建目录错误：" + errMsg); ;
                    }
                }
            }
            
            return success;
        }

        #endregion

        /// <summary>
        /// Returns true only in share-disk mode 2, when some ancestor catalog lists the current
        /// user in its comma-separated Catalog_WUsers. The walk starts at the file's parent and
        /// stops at the first match. Every ancestor's Tag must be a DesignNodeTag.
        /// </summary>
        public static bool CheckIsWUsers(TreeNode fileNode)
        {
            List<string> userIds = null;
            if (IsShareDiskMode2)
            {
                TreeNode parentNode = fileNode.Parent;
                String userId = WebService.s_UserID;
                while (parentNode != null)
                {
                    SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag nodeTag = parentNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
                    if (nodeTag.CatalogDataRow != null && nodeTag.CatalogDataRow.Table.Columns.Contains("Catalog_WUsers"))
                    {
                        // Membership is an exact string match of the user ID against each split
                        // item.
                        userIds = DataUtility.Split(nodeTag.CatalogDataRow["Catalog_WUsers"].ToString(), ',');
                        if (userIds.Contains(userId))
                        {
                            return true;
                        }
                    }

                    parentNode = parentNode.Parent;
                }
            }
            return false;
        }

        /// <summary>
        /// A file counts as coming from a flow only under a Local or ShareDisk2 root or the
        /// shortcut node, and only when its row has From_Row_ID greater than zero. Under any other
        /// root the result is false without reading the row.
        /// </summary>
        public static bool CheckIsFromFlow(TreeNode fileNode)
        {
            bool isFromFlow = false;
            TreeNode rootNode = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.GetRootNode(fileNode);
            SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag fileNodeTag = fileNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
            SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag rootTag = rootNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
            if (rootTag.GetCatalogType() == SYNEVAN.FenraDex.Commands.AddCatalog.CatalogType.Local ||
                rootTag.GetCatalogType() == SYNEVAN.FenraDex.Commands.AddCatalog.CatalogType.ShareDisk2 ||
                rootNode == SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.ShortcutNode)
            {
                DataRow fileRow = fileNodeTag.FileDataRow;
                // A row without the From_Row_ID column counts as not from flow. In the checked
                // roots the tag's FileDataRow must be non-null.
                isFromFlow = fileRow.Table.Columns.Contains("From_Row_ID") ? Convert.ToInt32(fileRow["From_Row_ID"]) > 0 : false;
            }

            return isFromFlow;
        }

        /// <summary>
        /// 根据文件的状态选择节点图标
        /// </summary>
        /// <param name="fileNode"></param>
        public static string GetFileStateImageKey(TreeNode fileNode)
        {
            // Later steps overwrite earlier ones, so precedence runs from lowest to highest: lock
            // state, then flow, then the deleted-plot key (returned at once), then uncontrolled
            // areas, then check area. Nodes whose parent does not allow submission, or with no or
            // empty file row, keep "FileNormal".
            String imageKey = "FileNormal";
            SYNEVAN.FenraDex.Forms.BIMDesignPanel designPanel = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance;
            bool isFromFlow = CheckIsFromFlow(fileNode);
            SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag nodeTag = fileNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
            bool canSubmitFile = ProjectMenu.CheckCanSubmitFile(fileNode.Parent);
            if (canSubmitFile && nodeTag.FileDataRow != null && !nodeTag.IsEmptyFileRow)
            {
                string fileState = nodeTag.FileDataRow["File_State"].ToString();
                string userID = nodeTag.FileDataRow["User_ID"].ToString();
                // File_State "1" marks a locked file. It is editable only by the user recorded in
                // User_ID and shows as locked to everyone else.
                if (fileState == "1")
                {
                    if (WebService.s_UserID == userID)
                    {
                        imageKey = "FileAllowEdit";
                    }
                    else
                    {
                        imageKey = "FileAnotherLock";
                    }
                }
                else
                {
                    imageKey = "FileNormal";
                }

                // A file from a flow replaces any lock key, including "FileAnotherLock" from
                // another user.
                imageKey = isFromFlow ? "FileAllowEditF" : imageKey;

                // A deleted plot file returns here, so area and check-area keys never apply to it.
                if (nodeTag.IsDeletedPlotFile())
                {
                    imageKey = "FileAnotherLockD";
                    return imageKey;
                }

                bool canByModel = false;
                // Both branches test the same area flags. In local-disk mode they always mark the
                // file uncontrolled; otherwise users listed in an ancestor's Catalog_WUsers are
                // exempt.
                if (BIMHelper.IsLocalDiskMode)
                {
                    canByModel = nodeTag.IsCheckArea
                        || nodeTag.IsXrefArea
                        || nodeTag.IsPlotArea
                        || nodeTag.IsUserArcArea;

                    if (canByModel)
                    {
                        imageKey = "FileUnCtrl";
                    }
                }
                else
                {
                    canByModel = nodeTag.IsCheckArea 
                        || nodeTag.IsXrefArea 
                        || nodeTag.IsPlotArea 
                        || nodeTag.IsUserArcArea;

                    if (canByModel && !BIMHelper.CheckIsWUsers(fileNode))
                    {
                        imageKey = "FileUnCtrl";
                    }
                }       
     
                // Check-area files always end with one of three check keys, overriding
                // "FileUnCtrl". DrawType None gives "Return", All gives "All", and any other value
                // gives "Success".
                if (nodeTag.IsCheckArea)
                {
                    int drawType = nodeTag.GetDrawType();
                    imageKey = "FileCheckSuccess";
                    if (drawType == (int)SYNEVAN.FenraDex.Commands.AddCheck.DrawType.None)
                    {
                        imageKey = "FileCheckReturn";
                    }
                    else if (drawType == (int)SYNEVAN.FenraDex.Commands.AddCheck.DrawType.All)
                    {
                        imageKey = "FileCheckAll";
                    }
                }
            }

            return imageKey;
        }

        /// <summary>
        /// Sets the colour and tooltip in this order: black if the file exists locally, grey if it
        /// is missing, and orange shades for stale work or built-area files in local-disk mode. The
        /// modify-verification status is then applied on top, so its colours win.
        /// </summary>
        public static void SetFileNodeColor(TreeNode fileNode)
        {
            SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag nodeTag = fileNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
            if (nodeTag == null) return;
            SYNEVAN.FenraDex.Forms.BIMDesignPanel designPanel = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance;
            string fileFullPath = designPanel.GetFilePath(fileNode);
            // GetFilePath supplies the local path. Existence on disk alone decides between black
            // and grey.
            if (File.Exists(fileFullPath))
            {
                fileNode.ForeColor = System.Drawing.Color.Black;
                fileNode.ToolTipText = String.Empty;
                if (IsLocalDiskMode)
                {
                    if (designPanel.IsWorkAreaFile(fileFullPath)||designPanel.IsBuiltAreaFile(fileFullPath))
                    {
                        // The latest-version check runs only in local-disk mode, for files in the
                        // work or built areas.
                        bool isLatest = CheckIsLatestVersion(fileFullPath, nodeTag.FileDataRow, false);
                        if (!isLatest)
                        {
                            // Orange is used when the row's User_ID is the current user. Any other
                            // owner gets the RGB(243,108,33) shade.
                            if (nodeTag.FileDataRow["User_ID"].ToString() == WebService.s_UserID)
                            {
                                fileNode.ForeColor = System.Drawing.Color.Orange;
                                fileNode.ToolTipText = "远程已签出了新版本";
                            }
                            else
                            {
                                fileNode.ForeColor = System.Drawing.Color.FromArgb(243, 108, 33);
                                fileNode.ToolTipText = "远程有新版本";
                            }
                        }
                    }
                }               
            }
            else
            {
                fileNode.ForeColor = System.Drawing.Color.Gray;
                fileNode.ToolTipText = "本地不存在该文件，请进行同步！";
            }

            // Only nodes in the main catalog tree get the modification status. A file missing on
            // disk can still turn from grey to red or magenta there.
            if (fileNode.TreeView == designPanel.CatalogTreeView)
            {
                SetModifyVerifyStatus(fileNode, nodeTag.FileDataRow);
            }
        }

        /// <summary>
        /// 根据被修改的文件的信息更新该文件节点是否需要需要确认修改信息
        /// </summary>
        /// <param name="fileRow"></param>
        /// <param name="fileNode"></param>
        public static void SetModifyVerifyStatus(TreeNode fileNode, DataRow fileRow)
        {
            // Nothing changes unless verification is enabled and the row has a HasWmodify column
            // equal to WModify_State_Exist. In that case the colour chosen by SetFileNodeColor is
            // replaced.
            if (BIMConfig.EnableModifyVerification)
            {
                //判断修改节点文件的主体是否是自己，如果是自己，则说明该文件被别人修改， 如果为修改系统生成的子文件，即便修改主体是自己，一样算是别人的文件
                if (fileRow[TableColumn.User_ID].ToString() == WebService.s_UserID)
                {
                    if (fileRow.Table.Columns.Contains(TableColumn.HasWmodify)
                        && fileRow[TableColumn.HasWmodify].ToString() == BIMConfig.WModify_State_Exist)
                    {
                        //被别人修改，且没有进行任何确认操作
                        fileNode.ForeColor = System.Drawing.Color.Red;
                        fileNode.ToolTipText = "该文件已被其他人修改";
                    }
                }
                else
                {
                    if (fileRow.Table.Columns.Contains(TableColumn.HasWmodify)
                        && fileRow[TableColumn.HasWmodify].ToString() == BIMConfig.WModify_State_Exist)
                    {
                        //被修改，且没有进行任何操作
                        fileNode.ForeColor = System.Drawing.Color.Magenta;
                        fileNode.ToolTipText = "自己修改文件未合并";
                    }
                }
            }
            
        }

        /// <summary>
        /// The tag's File_Name becomes the node text, and the state icon is then recomputed through
        /// GetFileStateImageKey.
        /// </summary>
        public static void SetFileNodeState(TreeNode fileNode)
        {
            SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag nodeTag = fileNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
            if (nodeTag != null)
            {
                fileNode.Text = nodeTag.FileDataRow["File_Name"].ToString();
            }
            fileNode.StateImageKey = GetFileStateImageKey(fileNode);
        }

        /// <summary>
        /// Recomputes the node's state icon as a side effect on every call. It returns true only
        /// when the parent allows submission, File_State is "1" and User_ID is the current user.
        /// </summary>
        public static bool CheckIsFileLockedByCurrentUser(TreeNode fileNode)
        {
            bool isLocked = false;
            DataRow fileRow;
            SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag nodeTag = fileNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
            bool canSubmitFile = ProjectMenu.CheckCanSubmitFile(fileNode.Parent);
            // The icon is refreshed before the submission check, so it is updated even when false
            // is returned.
            fileNode.StateImageKey = GetFileStateImageKey(fileNode);
            //从文件树里获取文件的信息需要判断该节点所在的目录是否允许提交文件
            if (canSubmitFile)
            {
                fileRow = nodeTag.FileDataRow;
            }
            else
            {
                return false;
            }
            if (fileRow["File_State"].ToString() == "1")
            {
                //被校审锁锁定了
                isLocked = WebService.s_UserID == fileRow["User_ID"].ToString();
            }
            else
            {
                isLocked = false;
            }
            return isLocked;
        }

        /// <summary>
        /// 检测该文件是否被校审锁锁定，不包含校审锁未读取文件的情况
        /// </summary>
        /// <param name="fileFullPath"></param>
        /// <returns></returns>
        public static bool CheckIsFileLockedByCurrentUser(String fileFullPath)
        {
            // Looks up the row by the current project ID and path, then applies the same rule as
            // the DataRow overload.
            DataRow fileRow = DataUtility.GetFileRow(WebService.s_Proj_id, fileFullPath, true);
            return CheckIsFileLockedByCurrentUser(fileRow);
        }

        public static bool CheckIsFileLockedByCurrentUser(DataRow fileRow)
        {
            // A null row gives false. Otherwise both the lock state "1" and ownership by the
            // current user are required.
            return fileRow != null && fileRow["File_State"].ToString() == "1" && fileRow["User_ID"].ToString() == WebService.s_UserID;
        }

        /// <summary>
        /// Gets the shell icon for an extension by creating an empty file named after it in
        /// tmpIcon. For example ".pdf" gives "pdf.pdf". An extension without a leading dot, or a
        /// missing tmpIcon folder, gives null; the folder is not created here.
        /// </summary>
        public static Icon GetFileIcon(String fileExt)
        {
            string fileFullPath = null;
            string tmpDirectory = System.IO.Path.Combine(DesignDirectory, "tmpIcon");
            if (!fileExt.StartsWith("."))
            {
                return null;
            }
            if (!System.IO.Directory.Exists(tmpDirectory))
            {
                return null;
            }
            fileFullPath = fileExt.Substring(1) + fileExt;
            fileFullPath = System.IO.Path.Combine(tmpDirectory, fileFullPath);
            // File.Create truncates any existing placeholder, and the using block closes the
            // handle before the icon is read.
            using (System.IO.File.Create(fileFullPath))
            {
            }
            return Icon.ExtractAssociatedIcon(fileFullPath);
        }
        /// <summary>
        /// Adds one extension's shell icon to imgList under the dotted extension as the key, with
        /// the case as passed. It returns quietly for the old-CAD UI, a null list, an undotted
        /// extension, an existing key or a missing tmpIcon folder.
        /// </summary>
        public static void AppendIconWhenNoExist(System.Windows.Forms.ImageList imgList, string fileExt)
        {
            if (BIMConfig.IsUIDisplayAsOldCAD) return;
            string fileFullPath = null;
            string tmpDirectory = System.IO.Path.Combine(DesignDirectory, "tmpIcon");
            if (imgList == null)
                return;
            if (!fileExt.StartsWith("."))
                return;
            if (imgList.Images.ContainsKey(fileExt))
                return;
            if (!System.IO.Directory.Exists(tmpDirectory))
                return;
            fileFullPath = fileExt.Substring(1) + fileExt;
            fileFullPath = System.IO.Path.Combine(tmpDirectory, fileFullPath);


            // The read-only flag is cleared first because File.Create fails on a read-only
            // existing file.
            FileService.SetFileReadOnly(fileFullPath, false);
            using (System.IO.File.Create(fileFullPath))
            {
            }
            if (!imgList.Images.ContainsKey(fileExt))
            {
                object icon = Icon.ExtractAssociatedIcon(fileFullPath);
                BIMHelper.AddImage(imgList, fileExt, icon);
            }
        }
        /// <summary>
        /// Runs only when the old-CAD UI is on, the opposite of AppendIconWhenNoExist. The first
        /// call creates tmpIcon with eight placeholder files. Every call then adds one icon per
        /// distinct lowercased extension found in the folder, skipping keys already present.
        /// </summary>
        public static void SetImageListFromFileAssociatedIcon(System.Windows.Forms.ImageList imgList)
        {
            if (BIMConfig.IsUIDisplayAsOldCAD)
            {
                if (imgList == null) return;
                string tmpDirectory = System.IO.Path.Combine(DesignDirectory, "tmpIcon");
                if (!System.IO.Directory.Exists(tmpDirectory))
                {
                    // Placeholders are created only when the folder is new. Deleting single files
                    // from an existing tmpIcon does not bring them back.
                    System.IO.Directory.CreateDirectory(tmpDirectory);
                    //创建通用类型文件创建。
                    string fileFullPath = System.IO.Path.Combine(tmpDirectory, "tmpFile.bmp");
                    //创建这些文件只是为了提取图标
                    using (System.IO.File.Create(fileFullPath))
                    {
                    }
                    fileFullPath = System.IO.Path.Combine(tmpDirectory, "tmpFile.jpg");
                    using (System.IO.File.Create(fileFullPath))
                    {
                    }
                    fileFullPath = System.IO.Path.Combine(tmpDirectory, "tmpFile.txt");
                    using (System.IO.File.Create(fileFullPath))
                    {
                    }
                    fileFullPath = System.IO.Path.Combine(tmpDirectory, "tmpFile.pdf");
                    using (System.IO.File.Create(fileFullPath))
                    {
                    }
                    fileFullPath = System.IO.Path.Combine(tmpDirectory, "tmpFile.doc");
                    using (System.IO.File.Create(fileFullPath))
                    {
                    }
                    fileFullPath = System.IO.Path.Combine(tmpDirectory, "tmpFile.xls");
                    using (System.IO.File.Create(fileFullPath))
                    {
                    }
                    fileFullPath = System.IO.Path.Combine(tmpDirectory, "tmpFile.rar");
                    using (System.IO.File.Create(fileFullPath))
                    {
                    }
                    fileFullPath = System.IO.Path.Combine(tmpDirectory, "tmpFile.dwg");
                    using (System.IO.File.Create(fileFullPath))
                    {
                    }
                }

                if (System.IO.Directory.Exists(tmpDirectory))
                {
                    string fileExt = null;
                    String[] files = System.IO.Directory.GetFiles(tmpDirectory);
                    foreach (String fileName in files)
                    {
                        // Keys are the lowercased extension with its dot, so "pdf.pdf" left by
                        // AppendIconWhenNoExist maps to the same ".pdf" key as "tmpFile.pdf".
                        fileExt = System.IO.Path.GetExtension(fileName).ToLower();
                        if (!imgList.Images.ContainsKey(fileExt))
                        {
                            object icon = Icon.ExtractAssociatedIcon(fileName);
                            if (icon != null)
                            {
                                BIMHelper.AddImage(imgList, fileExt, icon);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 获取本地目录路径, 此目录可能不是当前所打开的项目对应的文件夹。该方法用于工作日志功能。
        /// </summary>
        /// <param name="catalogID"></param>
        /// <returns></returns>
        public static string GetLocalDirectoryPath(int catalogID)
        {
            // Joins the current project directory with "<project folder>\<catalog path>". The
            // result is always under the open project's directory, even for a catalog of another
            // project.
            string treeNodePath = GetCatalogTreeNodePath(catalogID);
            return System.IO.Path.Combine(SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance.PrjInitInfo.Directory, treeNodePath);
        }

        /// <summary>
        /// 获取本地文件路径，此文件路径可能不是当前所打开的项目对应的文件路径，该方法用于工作日志功能。
        /// </summary>
        /// <param name="fileID"></param>
        /// <returns></returns>
        public static string GetLocalFilePath(int fileID)
        {
            string treeNodePath = GetFileTreeNodePath(fileID);
            return System.IO.Path.Combine(SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance.PrjInitInfo.Directory, treeNodePath);
        }

        /// <summary>
        /// Returns the catalog's stored path without the project-folder prefix that
        /// GetCatalogTreeNodePath adds.
        /// </summary>
        public static string GetFtpPath(int catalogID)
        {
            string plotDirectory = null;
            string path = DataUtility.GetPathByCatalogID(catalogID, ref plotDirectory);
            return path;
        }

        public static string GetCatalogTreeNodePath(int catalogID)
        {
            string plotDirectory = null;
            string path = DataUtility.GetPathByCatalogID(catalogID, ref plotDirectory);

            // Example: stored path "a\b" with folder "Proj" gives "Proj\a\b". An empty stored path
            // gives just "Proj", with no separator added.
            StringBuilder sb = new StringBuilder(path);
            if (sb.Length > 0)
                sb.Insert(0, @"\");
            sb.Insert(0, SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.PrjNameForDirectory);
            
            return sb.ToString();
        }

        /// <summary>
        /// Returns null when there is no data set or no row. Otherwise the file's catalog tree path
        /// is combined with its File_FullPath from the first row.
        /// </summary>
        public static string GetFileTreeNodePath(int fileID)
        {
            DataSet fileRow = DataUtility.GetFileData(fileID);
            if (fileRow == null) return null;
            if (fileRow.Tables[0].Rows.Count == 0) return null;
            DataRow firstFileRow = fileRow.Tables[0].Rows[0];
            int catalogID = Convert.ToInt32(firstFileRow["Catalog_ID"]);
            string parentPath = GetCatalogTreeNodePath(catalogID);
            return System.IO.Path.Combine(parentPath, firstFileRow["File_FullPath"].ToString());
        }

        /// <summary>
        /// Resolves leading "..\" parts against baseDirectoryPath but never climbs above the
        /// project folder when the base starts inside it. Only backslash "..\" is recognised.
        /// Example: base "Proj\a", relative "..\..\x.dwg", folder "Proj": the first step goes up to
        /// "Proj", the second is absorbed, and the result is "Proj\x.dwg".
        /// </summary>
        public static string GetAbsolutePath(string baseDirectoryPath, string relativeDirectoryePath, string prjNameDirectory)
        {
            bool contains = baseDirectoryPath.StartsWith(prjNameDirectory, StringComparison.OrdinalIgnoreCase);
            while (relativeDirectoryePath.StartsWith(@"..\"))
            {
                relativeDirectoryePath = relativeDirectoryePath.Substring(3);
                if (contains && baseDirectoryPath.Equals(prjNameDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                baseDirectoryPath = System.IO.Path.GetDirectoryName(baseDirectoryPath);
            }
            return System.IO.Path.Combine(baseDirectoryPath, relativeDirectoryePath);
        }

        /// <summary>
        /// True only in share-disk mode 2, with a design panel present, for a path in the check or
        /// xref area.
        /// </summary>
        public static bool CheckIsShareDiskCheckOrXrefPath(string path)
        {
            SYNEVAN.FenraDex.Forms.BIMDesignPanel designPanel = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance;
            if (IsShareDiskMode2 && designPanel!=null && (designPanel.IsCheckAreaFile(path) || designPanel.IsXrefAreaFile(path)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 创建文件的目录结构
        /// </summary>
        public static void CreateDirectory(string strDirectory)
        {
            // The configuration switch disables all directory creation.
            if (BIMConfig.DisabledDiskDirectoryCreation) return;
            try
            {
                // Both separators are accepted, and empty segments from doubled or leading
                // separators are skipped below.
                string[] directorys = strDirectory.Split('\\', '/');
                string directoryTmp = null;
                string root = null;
                // In project-tab mode, share-disk check and xref folders are never created.
                if (ShowProjectTab && SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance != null)
                {
                    SYNEVAN.FenraDex.Forms.BIMDesignPanel designPanel = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance;

                    if (CheckIsShareDiskCheckOrXrefPath(strDirectory))
                    {
                        //在共享盘工程下，共享校审目录、外部参照目录都不允许创建
                        return;
                    }

                }

                // Errors from the existence check are swallowed, and creation is then tried
                // segment by segment.
                try
                {
                    if (System.IO.Directory.Exists(strDirectory))
                    {
                        return;
                    }
                }
                catch
                {
                }

                foreach (var item in directorys)
                {
                    directoryTmp = item.Trim();
                    if (String.IsNullOrEmpty(directoryTmp))
                    {
                        continue;
                    }
                    // The first non-empty segment becomes the root and is never created itself.
                    // "D:\a\b" gives root "D:\", and a leading "/" is kept.
                    if (root == null)
                    {
                        //第一次进来，
                        //hard Coding;
                        root = (strDirectory.StartsWith("/") ? "/" : "") + directoryTmp + @"\";
                        // In share-disk mode 2, paths not containing that design-drawing folder
                        // name get BIMConfig.SHARE_DISK_CODE prepended to the root.
                        if (IsShareDiskMode2 && !strDirectory.Contains("2-设计图纸目录"))
                        {
                            root = BIMConfig.SHARE_DISK_CODE + root.TrimStart('\\');
                        }
                    }
                    else
                    {
                        // Each later segment passes through CheckDirectoryName before it is
                        // joined. Folders are made one level at a time, and levels that already
                        // exist are left alone.
                        directoryTmp = CheckDirectoryName(directoryTmp);
                        root = System.IO.Path.Combine(root, directoryTmp);
                        // Levels that BIMConfig treats as the share's network part are skipped
                        // without an existence check or creation.
                        if (BIMConfig.IsShareDiskNetPart(root))
                        {
                            continue;
                        }
                        if (!System.IO.Directory.Exists(root))
                        {
                            System.IO.Directory.CreateDirectory(root);
                            
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                // The failing path and the exception are logged, then the exception is thrown on
                // to the caller.
                Log.Write(String.Format("文件夹创建失败，文件夹路径: {0}", strDirectory));
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 获取目标相对于源目录的相对路径
        /// </summary>
        /// <param name="root_dir">参考根目录名</param>
        /// <param name="src_path">源目录名</param>
        /// <param name="rel_path">相对于 root_dir的路径名</param>
        /// <returns></returns>
        public static string GetRelativePath(string root_dir, string src_path, string rel_path)
        {
            // Result is the path from the source file's folder to root_dir, followed by the path
            // from root_dir to rel_path, joined by plain concatenation. The two-argument overload
            // reads its source as a file, so root_dir goes in with a trailing separator.
            string pss0 = GetRelativePath(src_path, root_dir);
            string pss1 = GetRelativePath(root_dir.TrimEnd('\\', '/') + "\\", rel_path);
            // Example: root "C:/p", source "C:/p/a/x.dwg", target "C:/p/b/y.dwg". The
            // source-to-root part is "../" and the root-to-target part is "b/y.dwg", giving
            // "../b/y.dwg".
            string relpath_new = pss0 + pss1;
            return relpath_new;
        }

        /// <summary>
        /// 相对源目录返回目标的相对路径
        /// 特殊情况：如果不具备相对性则返回目标路径
        /// </summary>
        /// <param name="src_path">源目录</param>
        /// <param name="rel_path">当前存放的相对路径</param>
        /// <remarks></remarks>
        public static string GetRelativePath(string src_path, string rel_path)
        {

            /*
        根据字符串比较确定是否相对路径
             */
            string[] src_arr;
            string[] rel_arr;
            // The two paths count as related only when their first characters, usually drive
            // letters, match case-insensitively. Otherwise rel_path is returned unchanged. Both
            // strings must be non-empty.
            string drv_src = src_path.Substring(0, 1);
            string drv_rel = rel_path.Substring(0, 1);
            if (string.Equals(drv_src, drv_rel, StringComparison.OrdinalIgnoreCase))
            {
                // Separators are normalised to "/", so any computed result uses forward slashes.
                src_path = src_path.Replace('\\', '/');
                rel_path = rel_path.Replace('\\', '/');
                src_arr = src_path.Split('/');
                rel_arr = rel_path.Split('/');
                int psd_index;
                int max;
                if (src_arr.Length >= rel_arr.Length)
                {
                    max = rel_arr.Length;
                }
                else
                {
                    max = src_arr.Length;
                }
                psd_index = -1;
                // psd_index ends at the last index of the case-insensitive common prefix, or -1
                // when even the first segments differ. Example: "C:/p/a/b/x.dwg" and
                // "C:/p/c/d.dwg" give 1.
                for (int i = 0; i < max; i++)
                {
                    if (src_arr[i].ToLower() == rel_arr[i].ToLower())
                    {
                        psd_index = i;
                    }
                    else
                    {
                        break;
                    }
                }

                string pss;
                string prs;
                pss = "../";
                prs = "";
                // 处理相对于目录的offset
                for (int i = 0; i < src_arr.Length; i++)
                {
                    // Emits one "../" for every source folder past the last shared segment; the
                    // last source segment is the source file's name. Example: src "C:/p/a/b/x.dwg",
                    // rel "C:/p/c/d.dwg" share index 1, so folders a and b give "../../".
                    if (i > psd_index + 1)
                    {
                        prs = prs + pss;
                    }
                }
                // rel 到head
                string rhs = "";
                // The target's segments after the shared prefix form the downward part. In the
                // example these are "c" and "d.dwg", so the result is "../../c/d.dwg".
                for (int i = psd_index + 1; i <= rel_arr.Length - 1; i++)
                {
                    rhs = rhs + "/" + rel_arr[i];
                }
                // Substring(1) drops the leading "/" added by the loop; if rel has no segment past
                // the shared prefix, rhs stays empty.
                if (rhs.Length > 0)
                    rhs = rhs.Substring(1);
                string rel_path_new = prs + rhs;
                return rel_path_new;
            }
            return rel_path;
        }
        #region "文件比较(用的比较少)"
        /// <summary>
        /// By default the compare window is not top-most and autoDelete is true.
        /// </summary>
        public static void CompareCadFile(String baseVersionFile, String compareVersionFile)
        {
            CompareCadFile(baseVersionFile, compareVersionFile, false, true);
        }
        public static void CompareCadFile(String baseVersionFile, String compareVersionFile, bool topMost, bool autoDelete)
        {
            // Comparison can be switched off entirely by configuration.
            if (BIMConfig.DisabledCompareFile) return;
            try
            {
                string ext1 = System.IO.Path.GetExtension(baseVersionFile);
                string ext2 = System.IO.Path.GetExtension(compareVersionFile);
                // Zipped inputs are extracted first. UnZip rewrites the path by ref, so the form
                // receives the extracted file.
                if (ext1.Equals(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    UnZip(baseVersionFile, ref baseVersionFile);
                }
                if (ext2.Equals(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    UnZip(compareVersionFile, ref compareVersionFile);
                }

                SYNEVAN.FenraDex.Forms.FrmDwgCompare frmDwgCompare = null;

                try
                {
                    // The form takes the compare file first and the base file second.
                    frmDwgCompare = new SYNEVAN.FenraDex.Forms.FrmDwgCompare(compareVersionFile, baseVersionFile, autoDelete);
                    frmDwgCompare.TopMost = topMost;
                    frmDwgCompare.Show();
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    // If the form cannot be created or shown, the error is logged and
                    // TryRegCompareOcx gets a callback that builds the form again. The retry uses
                    // the two-argument constructor, so autoDelete is not passed.
                    TryRegCompareOcx(delegate
                    {
                        try
                        {
                            frmDwgCompare = new SYNEVAN.FenraDex.Forms.FrmDwgCompare(compareVersionFile, baseVersionFile);
                            frmDwgCompare.TopMost = topMost;
                            frmDwgCompare.Show();
                        }
                        catch (Exception exx)
                        {
                            Log.Write(exx);
                            ShowMessage(exx.Message);
                        }

                    });
                }

            }
            catch (Exception ex)
            {
                // Any other failure, including during unzipping, is logged and shown to the user
                // rather than thrown.
                Log.Write(ex);
                ShowMessage(ex.Message);
            }

        }
#endregion
    }
}
