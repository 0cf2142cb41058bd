/*
 * Imports local folders as new catalogs under the selected catalog node. Run shows
 * FrmSelectFolders modelessly. Its FormClosing handler validates the chosen folders, checks their
 * total size against a configured limit, then calls CreateCatalogAndFile for each. That method
 * recursively mirrors a folder tree into the design directory, the database and the tree view.
 * Cancelling the closing event keeps the dialog open so the user can change the selection.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 导入图集
    /// </summary>
    public class ImportCatalog : BaseCommand
    {
        public override void Run(object sender)
        {
            try
            {
                BIMDesignPanel instance = BIMDesignPanel.Instance;
                ToolStripItem menu = sender as ToolStripItem;
                TreeNode node = instance.CatalogTreeView.SelectedNode;
                if (node == null) return;
                BIMDesignPanel.Instance.CheckAndCreateShareDiskEmptyRowCatalogs(node);
                string designPath = instance.GetDirectoryPath(node);
              string[] selectedPaths = null;
                BIMFile bimFile = new BIMFile(menu.Text);
                BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                if (tag.CatalogDataRow == null) return;
              DataRow catalogRow = tag.CatalogDataRow;
                string owner =WebService.s_UserID;
                string setting_key = "IMPORT_PATH";
                // The folder saved after the previous import is read back and passed to the dialog
                // together with the project directory.
                string dir = BIMSetting.GetSetting(setting_key);
                string init_path = instance.PrjNameDirectory;
                string title = "请选择要导入的图集目录";
                FrmSelectFolders frm = new FrmSelectFolders(init_path, title, dir);
                frm.FormClosing += (s2, e2) =>
                {
                    if (frm.DialogResult == DialogResult.OK)
                    {
                        bool refesh = false;
                     long totalLen = 0;
                        selectedPaths = frm.GetSelectedPaths();
                        System.Collections.Generic.List<string> checkedPaths = new System.Collections.Generic.List<string>();
                        foreach (string path in selectedPaths)
                        {
                            // A folder under the project directory is rejected, compared
                            // case-insensitively. e2.Cancel keeps the dialog open, and none of the
                            // selected folders is imported.
                            if (path.StartsWith(init_path, StringComparison.OrdinalIgnoreCase))
                            {
                                BIMHelper.ShowMessage("导入的目录不能包含图库文件夹,目录\n" + path);
                                e2.Cancel = true;
                                return;
                            }
                            string catname = Path.GetFileName(path);
                            int catid = Convert.ToInt32( catalogRow["CATALOGID"]);
                            // A folder whose name already exists as a catalog under the selected
                            // catalog is skipped with a message, while the other folders continue.
                            bool isexists = DataUtility.CheckIsExistsCatalogName(catid,catname);
                            if (isexists)
                            {
                                BIMHelper.ShowMessage("已经存在图集\n" + catname + "\n不能导入,按此路径进行的导入将取消");
                            }
                            else
                            {
                                checkedPaths.Add(path);
                                
                                // Only files that pass CheckFileTypes count toward the size total,
                                // which covers all sub-folders of each accepted folder.
                                string[] files = Directory.GetFiles(path, "*.*",SearchOption.AllDirectories);
                                System.Collections.Generic.List<string> listFiles = BIMHelper.CheckFileTypes(files);
                                foreach (string f in listFiles)
                                {
                                    FileInfo fi = new FileInfo(f);
                                    totalLen += fi.Length;
                                }
                            }
                        }
                        long max = 0;
                        
                        // The limit is in megabytes and defaults to 500, which allows 500 × 1024 ×
                        // 1024 = 524,288,000 bytes. An unparsable or non-positive value disables
                        // the check.
                        string maxSize = BIMConfig.GetBIMValue("MAX_UPLOAD_LENGTH");
                        if (string.IsNullOrEmpty(maxSize)) {
                            maxSize = "500";
                        }
                        if ((long.TryParse(maxSize, out max) && max > 0) && (totalLen > max * 1024 * 1024)) {
                            BIMHelper.ShowMessage("成果文件总大小不能超过" + maxSize + "M。");
                            e2.Cancel = true;
                        } else {
                            // The progress can be cancelled. A cancel stops before the next
                            // folder, reactivates the dialog and keeps it open, while folders
                            // already imported stay imported.
                            using (Progress pg = new Progress(checkedPaths.Count, "正在导入图集", false, true))
                            {
                                foreach (string path in checkedPaths)
                                {
                                    pg.Next();
                                    if (pg.IsCancel)
                                    {
                                        e2.Cancel = true;
                                        frm.Activate();
                                        return;
                                    }
                                    CreateCatalogAndFile(bimFile,pg, node, catalogRow, owner, path, designPath);
                                    refesh=true;
                                    node.Expand();
                                }
                            }
                            if (checkedPaths.Count > 0)
                            {
                                 // The stored setting is the last selected folder, not necessarily
                                 // the last accepted one. It is only written when at least one
                                 // folder passed the checks.
                                 BIMSetting.SetSetting(setting_key, selectedPaths[selectedPaths.Length - 1]);
                            }
                            if (refesh)
                            {
                                BIMHelper.ShowMessage("图集导入成功!");
                            }
                        }
                    }
                };
                frm.Show();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("图集导入过程中发生错误：" + ex.Message);
            }
        }


        #region 导入图集视图
        /// <summary>
        /// Mirrors one local folder. It creates the folder's directory under designPath, a catalog
        /// record under the parent row and a tree node under the parent node. It then imports the
        /// folder's own files and recurses into each sub-folder with the new node and row as
        /// parents, so nested folders become nested catalogs. Recursion stops between sub-folders
        /// once the progress is cancelled.
        /// </summary>
        private void CreateCatalogAndFile(BIMFile bimFile,Progress pg, TreeNode parentNode, DataRow parentCatalogData, string owner, string localSelectedCatalogPath, string designPath)
        {
            int catalogId = -1;
            string errMessage = null;
            AddCatalog addCatalog = new AddCatalog();
            AddExternalFile external = new AddExternalFile();
            addCatalog.SelectedNode = SelectedNode;
            external.SelectedNode = SelectedNode;
            string directoryName = Path.GetFileName(localSelectedCatalogPath);       //目录名称  catalog or directory
            // designPath is replaced by the child path here, so each recursion level builds on its
            // parent's directory.
            designPath = Path.Combine(designPath, directoryName);       //新建目录的全路径
            BIMHelper.CreateDirectory(designPath);
            DataRow newCatalogData = null;
            TreeNode catalogNode = null;
            addCatalog.CreateCatalogData(owner, parentCatalogData, directoryName, false,2,out catalogId, ref errMessage);
            // The new catalog is read back by its ID, and its first row feeds the new tree node.
            DataSet catalogDs = DataUtility.GetCatalogData(catalogId, ref errMessage);
            newCatalogData = catalogDs.Tables[0].Rows[0];//当前新建对象的图集或者文件
            BIMDesignPanel.Instance.CreateCatalogTreeNode(parentNode, newCatalogData, out catalogNode, false);       //刷新树 parentNode 根节点
            catalogNode.TreeView.SelectedNode = catalogNode;

            // Only files directly in this folder are imported here; deeper files are handled by
            // the recursive calls below.
            string[] localFilePathes = Directory.GetFiles(localSelectedCatalogPath);
            if (localFilePathes.Length > 0)
            {
                System.Collections.Generic.List<string> filechecks = BIMHelper.CheckFileTypes(localFilePathes);
                external.ImportFile(bimFile, 2, pg, parentNode, filechecks.ToArray(), designPath, true);
            }
            string[] localDirectoryPathes = Directory.GetDirectories(localSelectedCatalogPath);
            if (localDirectoryPathes.Length > 0)
            {
                foreach (string localDirectoryPath in localDirectoryPathes)
                {
                    if ((pg != null) && pg.IsCancel)
                    {
                        break;
                    }
                    CreateCatalogAndFile(bimFile, pg, catalogNode, newCatalogData, owner, localDirectoryPath, designPath);     //递归创建 当前选中的图集下的所导入的图集
                }
            }
        }
        #endregion
    }
}
