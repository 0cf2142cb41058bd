/*
 * Imports files the user picks from disk into the catalog folder of the selected tree node and
 * registers each one on the server. Run shows a multi-select file dialog built from the configured
 * drawing types, remembers the chosen folder and checks the files' versions. It then either routes
 * the files through FrmRenameFiles to get a target name and drawing type per file, or imports them
 * as named, calling ImportFile for each under a Progress window and reloading the node afterwards.
 * ImportFile skips temp, '.~dwg' and hidden files, validates DWG files through CheckImportFile,
 * copies the file into the target folder, asking before an overwrite, uploads it, and then sets
 * lock and drawing-type data for the returned file id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SYNEVAN.FenraDex;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.Forms.RNRule;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 添加文件
    /// </summary>
    public class AddExternalFile : BaseCommand
    {
        /// <summary>
        /// 文件过滤条件
        /// </summary>
        string _FileFilter;

        /// <summary>
        /// 添加文件
        /// </summary>
        public AddExternalFile()
            : base()
        {
            // Default action text until Run replaces it with the clicked item's text; it is passed
            // to CheckImportFile as the action name, not used as a file-dialog filter.
            _FileFilter = "图纸菜单";
        }

        /// <summary>
        /// 检测是否可以使用本命令
        /// </summary>
        /// <param name="treeNode"></param>
        /// <returns></returns>
        public override bool CheckVisible(TreeNode treeNode)
        {
            // Hidden when nothing is selected and for top-level nodes; any node with a parent
            // qualifies.
            return treeNode != null && treeNode.Parent != null;
        }
        /// <summary>
        /// 执行本命令
        /// </summary>
        /// <param name="sender">触发本命令项</param>
        public override void Run(object sender)
        {
            ToolStripItem btn = sender as ToolStripItem;
            try
            {
                if (btn != null)
                {
                    // Storing the menu text here means later ImportFile calls hand it to
                    // CheckImportFile.
                    _FileFilter = btn.Text;
                }
                //获取当前选中节点 如果不为空则继续
                TreeNode pSeledNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                if (pSeledNode == null) return;
                // SelectedNode is set before importing because ImportFile uses it to look up files
                // already recorded under this catalog.
                this.SelectedNode = pSeledNode;

                //判断有没有生成记录 没有记录则重新生成记录
                BIMDesignPanel.Instance.CheckAndCreateShareDiskEmptyRowCatalogs(pSeledNode);

                //获取目录对应的记录
                BIMDesignPanel.DesignNodeTag tag = pSeledNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
                // Stops silently if the node still has no catalog record after the check above.
                if (tag.CatalogDataRow == null) return;

                //获取磁盘目录
                string dir_path = BIMDesignPanel.Instance.GetDirectoryPath(pSeledNode);
                // The node's disk folder is prepared before the dialog opens, ahead of any file
                // being copied into it.
                BIMHelper.CreateDirectory(dir_path);

                //获取最近导入路径
                string dir_key = "LastAddExternalFileDir";
                // The last folder used is stored as a setting under this key and reused only if it
                // still exists on disk.
                string dir_value = BIMSetting.GetSetting(dir_key);

                //打开导入文件
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.Title = btn.Text;
                    dlg.Multiselect = true;
                    dlg.Filter = GetFilter();
                    //如果设置了默认路径 那么采用默认目录
                    if (!string.IsNullOrEmpty(dir_value) && System.IO.Directory.Exists(dir_value))
                    {
                        dlg.InitialDirectory = dir_value;
                    }
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        //检测给图纸附图行为生成的版本号是否与模块的相同
                        bool checkRetval = DwgHelper.CheckSubmitFileVersion(dlg.FileNames, btn.Text);
                        if (!checkRetval)
                        {
                            return;
                        }

                        // A single BIMFile, built from the action text, uploads every file in the
                        // batch.
                        BIMFile file = new BIMFile(btn.Text);
                        ////记录路径
                        BIMSetting.SetSetting(dir_key, Path.GetDirectoryName(dlg.FileName));

                        // Each option is on only when its config value is exactly "0"; either one
                        // sends the files through the rename form, which also supplies a drawing
                        // type and remark per file.
                        bool setTextStyleOption = (BIMConfig.GetBIMValue("SetTextStyleOption")) == "0";
                        bool copySetTextStyleOption = (BIMConfig.GetBIMValue("CopySetTextStyleOption")) == "0";
                        if (setTextStyleOption || copySetTextStyleOption)
                        {
                            using (FrmRenameFiles frm = new FrmRenameFiles())
                            {
                                frm.Text = btn.Text;
                                frm.LoadData(dlg.FileNames, copySetTextStyleOption, setTextStyleOption);
                                if (frm.ShowDialog() == DialogResult.OK)
                                {
                                    // Each row gives the source path, target name, drawing type
                                    // and remark; drawType is converted with Convert.ToInt32, so
                                    // that column must hold a number.
                                    DataTable files = frm.GetFiles();
                                    ////依次添加远程文件
                                    using (Progress p = new Progress(files.Rows.Count, "正在添加" + btn.Text + "，请等待..."))
                                    {
                                        foreach (DataRow row in files.Rows)
                                        {
                                            this.ImportFile(file, 1, p, pSeledNode, row["SourceFile"].ToString(), dir_path, false, row["RenameTo"].ToString(), Convert.ToInt32(row["drawType"]), row["drawRemark"].ToString());
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            using (Progress p = new Progress(dlg.FileNames.Length, "正在添加" + btn.Text + "，请等待..."))
                            {
                                // Without the rename form, files keep their own names, drawing
                                // type 0 and no remark.
                                this.ImportFile(file, 1, p, pSeledNode, dlg.FileNames, dir_path, false);
                            }
                        }
                        // The node is reloaded even when some files were skipped or declined, so
                        // the tree shows whatever was imported.
                        BIMDesignPanel.Instance.ReflashNode(pSeledNode);
                        pSeledNode.Expand();//展开节点
                    }
                }

            }
            catch (Exception exp)
            {
                Log.Write(exp);
                BIMHelper.ShowMessage("添加文件失败；原因是" + exp.Message);
            }
        }

        /// <summary>
        /// Imports each path in order with no rename, drawing type 0 and no remark.
        /// </summary>
        internal void ImportFile(BIMFile bimFile, int importFlag, Progress p, TreeNode node, string[] fileNames, string toDirPath, bool autoOverWrite)
        {
            foreach (string filepath in fileNames)
            {
                this.ImportFile(bimFile, importFlag, p, node, filepath, toDirPath, autoOverWrite, null, 0, null);
            }
        }

        /// <summary>
        /// 内部方法 导入文件
        /// 增加 批量改名导入功能  
        /// 当改名时 说明是导入预定义名称的行为 可以直接弹出目标文件夹中覆盖 弹框提示
        /// </summary>
        /// <param name="bimFile"></param>
        /// <param name="importFlag"></param>
        /// <param name="p"></param>
        /// <param name="node"></param>
        /// <param name="filepath"></param>
        /// <param name="toDirPath"></param>
        internal void ImportFile(BIMFile bimFile, int importFlag, Progress p, TreeNode node, string filepath, string toDirPath, bool autoOverWrite, string renameTo, int drawType, string drawRemark)
        {
            // When no node was set beforehand, the passed node becomes the one checked for
            // existing files.
            if (this.SelectedNode == null)
            {
                this.SelectedNode = node;
            }
            try
            {
                if (p != null)
                {
                    // A cancelled progress window makes every remaining file return at once; the
                    // bar advances only when importFlag is 1.
                    if (p.IsCancel)
                    {
                        return;
                    }
                    if (importFlag == 1)
                    {
                        p.Next();
                    }
                }

                FileInfo fi = new System.IO.FileInfo(filepath);
                // Temp files, '.~dwg' files and hidden files are skipped silently; any other file
                // has its read-only flag cleared before it is copied.
                if (string.Equals(fi.Extension, ".tmp", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(fi.Extension, ".~dwg", StringComparison.OrdinalIgnoreCase) ||
                    FileService.IsHiddenFile(fi))
                {
                    return;
                }
                else
                {
                    fi.IsReadOnly = false;
                }
            }
            catch
            { }

            //检查dwg文件是否合法 如果呢添加的文件是dwg文件 而且不合法 则跳过本文件
            bool retval = CheckImportFile(_FileFilter, filepath);
            // Errors in the block above are swallowed and the import carries on; a DWG that fails
            // CheckImportFile is skipped with no further message from this method.
            if (!retval)
            {
                return;
            }

            //是否继续
            bool isContinue = false;
            DialogResult dResult = DialogResult.Yes;
            // The saved name is renameTo when given, else the source file name; for example,
            // source in\a.dwg renamed to b.dwg with toDirPath prj is saved as prj\b.dwg.
            string newfileName = string.IsNullOrEmpty(renameTo) ? System.IO.Path.GetFileName(filepath) : renameTo;
            //最终要保存的文件
            string fileName = newfileName;
            newfileName = System.IO.Path.Combine(toDirPath, newfileName);
            //是否启用文件服务器
            bool useFileServer = BIMConfig.GetBIMValue(SettingCode.BIM_USE_FILE_SERVER) == SettingCode.Setting_Active;
            // A file that is already the target path is not copied and is uploaded from where it
            // is.
            if (!newfileName.Equals(filepath, StringComparison.OrdinalIgnoreCase))
            {
                bool exist = FrmFile.ExistFile(this.SelectedNode, fileName);//判断文件在软件中是否真实存在
                // Overwrite handling applies when the name is already in the catalog's records or
                // the file already exists on disk.
                if (exist || File.Exists(newfileName))//如果存在或者本地磁盘存在
                {
                    // The overwrite backs up the target, fetches the server copy when a record
                    // exists but the file is missing locally, and then copies the new file over
                    // it.
                    MethodInvoker action = () =>
                    {
                        FileService.BackupFile(newfileName);
                        if (exist && !File.Exists(newfileName))
                        {
                            bimFile.DownloadDwgFile(newfileName);
                        }
                        FileService.CopyFile(filepath, newfileName, true);
                    };
                    //覆盖文件的时候需要询问
                    if (autoOverWrite)
                    {
                        action();
                    }
                    else
                    {
                        // Declining keeps the old file and skips only this file's upload.
                        dResult = BIMHelper.ShowQuestion(string.Format("当前版本已有{0}，是否使用新的文件覆盖旧文件？", Path.GetFileName(filepath)));
                        if (dResult == DialogResult.Yes)
                        {
                            action();
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    FileService.CopyFile(filepath, newfileName, true);
                    // isContinue marks a freshly copied file, so a failed upload deletes it again;
                    // overwritten files stay in place on failure.
                    isContinue = true;
                }
            }
            else
            {
                newfileName = filepath;
            }
            string strMessage = null;
            int localFileId = -1;//导入图纸的FileID

            //是否写入文件属性
            string dwgProperty = null;
            DataSet titleDataSet = null;
            DataSet childrenDataSet = null;
            // Drawing properties are read only when the file server is active and the file is a
            // DWG; otherwise the upload gets null properties.
            if (useFileServer && BIMHelper.IsDWGFile(newfileName))
            {
                //获取文件属性
                BIMSession session = new AutoCADKit();
                dwgProperty = session.GetDwgProperty(false, newfileName, out titleDataSet, out childrenDataSet);
            }

            // localFileId is filled by reference with the uploaded file's id, which the follow-up
            // lock and drawing-type calls use.
            bool retval2 = bimFile.UploadDwgFile(newfileName, ref localFileId, dwgProperty, ref strMessage);
            if (retval2)
            {
                //创建者自动锁定 以便检出可以使用
                DataUtility.SetImportFileLocker(localFileId, WebService.s_UserID);
                //设置文件图纸类别
                DataUtility.UpdateFileDrawType(localFileId, drawType, drawRemark);

                //加入共享磁盘文件锁定信息
                DataUtility.AddPubShareDiskLocker(localFileId, WebService.s_UserID);
            }
            else
            {
                // On failure the server message is shown if there is one.
                if (!string.IsNullOrEmpty(strMessage))
                {
                    BIMHelper.ShowMessage(strMessage);
                }
                if (isContinue && File.Exists(newfileName))
                {
                    FileService.DeleteFile(newfileName);
                }
            }
        }

        /// <summary>
        /// 获取过滤条件
        /// </summary>
        /// <returns></returns>
        private string GetFilter()
        {

            // Builds an OpenFileDialog filter with one combined entry first and then one entry per
            // type; with config 'dwg,.pdf' the result is the all-types label followed by
            // '|*.dwg;*.pdf|*.dwg|*.dwg|*.pdf|*.pdf'.
            StringBuilder filter_str = new StringBuilder();
            StringBuilder filter_str_all = new StringBuilder();
            string string_value = BIMConfig.GetBIMValue("图纸类型");
            // An empty setting falls back to a built-in list of eight extensions.
            if (string.IsNullOrEmpty(string_value))
                string_value = ".dwg,.pdf,.bmp,.doc,.xls,.mdb,.rtf,.txt";
            string[] temp_array = string_value.Split(',');
            string temp_value = null;

            foreach (string tempV in temp_array)
            {
                if (filter_str_all.Length > 0)
                    filter_str_all.Append(";");
                if (filter_str.Length > 0)
                    filter_str.Append("|");

                // Entries may be written with or without the leading dot; both become '*.ext'.
                if (tempV.StartsWith("."))
                {
                    temp_value = string.Format("*{0}", tempV);
                }
                else
                {
                    temp_value = string.Format("*.{0}", tempV);
                }

                filter_str_all.Append(temp_value);
                filter_str.Append(temp_value + "|" + temp_value);
            }
            return string.Format("所有支持图纸|{0}|{1}", filter_str_all, filter_str);
        }

        /// <summary>
        /// 打开文件之前 检测文件是否存在问题
        /// </summary>
        /// <returns></returns>
        public static bool CheckImportFile(string actionText, string dwgFilePath)
        {
            // Non-DWG files always pass.
            if (!BIMHelper.IsDWGFile(dwgFilePath))
            {
                return true;
            }

            string submitDrawDataTypeOption = BIMConfig.GetBIMValue("SubmitDrawDataTypeOption");
            // Checks run only for option values "0", "1" or "2"; any other value accepts the DWG
            // without checking.
            if (submitDrawDataTypeOption == "0" || submitDrawDataTypeOption == "1" || submitDrawDataTypeOption == "2")
            {
                bool isErrorFont = false;
                bool isEducation = false;
                List<string> files = new List<string>();
                // Option "0" only tests for an education-version drawing, while "1" and "2" also
                // collect text-style files.
                if (submitDrawDataTypeOption == "0")////判断是否是教育版图纸
                    isErrorFont = DwgHelper.CheckIsEducation(dwgFilePath, out isEducation);
                else
                    files = DwgHelper.CheckTextStyleFiles(dwgFilePath, out isErrorFont, out isEducation);
                // An education-version drawing is always rejected; in share-disk mode 2 the
                // message also names the user returned by FileService.GetOpenUser.
                if (isEducation)
                {
                    string dwgFileName = Path.GetFileName(dwgFilePath);
                    if (BIMHelper.IsShareDiskMode2)
                    {
                        BIMHelper.ShowMessage(LocalString.CreateUserOpenFile1 + dwgFileName + LocalString.CreateUserOpenFile2 + FileService.GetOpenUser(dwgFilePath) + @"【如果无法确定源文件的创建用户，可以联系BIMCD咨询组咨询相关参与人】");
                    }
                    else
                    {
                        BIMHelper.ShowMessage(LocalString.ImportFileFailBecauseUnknownCADVersion+dwgFileName);
                    }
                    return false;
                }
                // The form type is 11 when a bad font is found, otherwise the option number; for
                // example, option "2" with no bad font but two listed files gives 2.
                int typeNum = (isErrorFont ? 11 : Convert.ToInt32(submitDrawDataTypeOption));
                // The modal form lets the user decide: OK imports the file and any other result
                // skips it.
                if (isErrorFont || files.Count > 0)
                {
                    FrmTextStyleMsg2 frm = new FrmTextStyleMsg2(actionText, typeNum, dwgFilePath, files);
                    frm.Text = Path.GetFileName(dwgFilePath);
                    frm.ShowDialog();
                    return frm.DialogResult == DialogResult.OK;
                }
            }


            // A DWG with no bad font and no listed files passes.
            return true;
        }
    }
}
