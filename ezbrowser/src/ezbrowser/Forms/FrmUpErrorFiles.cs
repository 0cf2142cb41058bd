/*
 * Lists files whose upload failed and lets the user resubmit the checked ones. Callers collect
 * failures with AddUploadErrorFile into a DataTable and pass that table to ShowErrorFiles; each
 * tree node keeps its DataRow in Tag. The update button resubmits each checked row's stored
 * parameters through FileServiceHelper.SubmitFile and writes the returned parameters back into
 * that same row, so the caller's table carries the results. The dialog closes with OK only when
 * every selected file succeeds, and with Cancel from the cancel button.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FileTransfer;
using OpenBimStation.Properties;

namespace ezbrowser.Forms
{
    public partial class FrmUpErrorFiles : BaseForm
    {
        public FrmUpErrorFiles()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 添加上传错误文件信息
        /// </summary>
        /// <param name="upload_error_files"></param>
        /// <param name="filepath"></param>
        /// <param name="upload_ps"></param>
        public static void AddUploadErrorFile(DataTable upload_error_files, string filepath, Dictionary<string, object> upload_ps)
        {
            // The schema is created lazily on the first call, so an empty table can be passed in;
            // a table that already has any columns is assumed to hold these three.
            if (upload_error_files.Columns.Count == 0)
            {
                upload_error_files.Columns.Add(DataColumns.filepath, typeof(string));
                upload_error_files.Columns.Add(DataColumns.upload_ps, typeof(Dictionary<string, object>));
                // new_upload_ps stays DBNull when the row is added and is filled only after a
                // successful resubmission.
                upload_error_files.Columns.Add(DataColumns.new_upload_ps, typeof(Dictionary<string, object>));
            }

            DataRow dr = upload_error_files.NewRow();
            dr[DataColumns.filepath] = filepath;
            dr[DataColumns.upload_ps] = upload_ps;
            upload_error_files.Rows.Add(dr);
        }

        /// <summary>
        /// 显示错误文件列表
        /// </summary>
        /// <param name="upload_error_files"></param>
        public void ShowErrorFiles(DataTable upload_error_files)
        {
            // Clearing first also drops the placeholder nodes set up in the designer.
            file_tree_view.Nodes.Clear();

            // A null table leaves the tree empty.
            if (upload_error_files == null) return;
            TreeNode tn;
            foreach (DataRow dr in upload_error_files.Rows)
            {
                tn = new TreeNode();
                // Every file starts checked, so one click on update retries all of them unless the
                // user unchecks some.
                tn.Checked = true;
                // The row reference lets update_button_Click read and write the row directly.
                tn.Tag = dr;
                tn.Text = dr[DataColumns.filepath].ToString();
                file_tree_view.Nodes.Add(tn);
            }
        }

        /// <summary>
        /// 取消按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancel_button_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// 获得选中标记的节点
        /// </summary>
        private List<TreeNode> GetCheckedNodes()
        {
            List<TreeNode> list = new List<TreeNode>();
            // Only top-level nodes are scanned, which matches ShowErrorFiles adding every row at
            // the root.
            foreach (TreeNode tn in file_tree_view.Nodes)
            {
                if (tn.Checked)
                {
                    list.Add(tn);
                }
            }
            return list;
        }

        /// <summary>
        /// 重新上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void update_button_Click(object sender, EventArgs e)
        {
            List<TreeNode> twl = GetCheckedNodes();
            if (twl.Count == 0)
            {
                MessageBox.Show(Resources._TXT_FRM_UPLOAD_ERROR_NOSELECT);
                return;
            }
            StringBuilder errBuilder = new StringBuilder();
            using (Progress progress = new Progress(twl.Count, Resources._TXT_FRM_UPLOADING))
            {
                foreach (TreeNode tn in twl)
                {
                    string errmsg = null;
                    DataRow dr = tn.Tag as DataRow;
                    string filepath = dr[DataColumns.filepath].ToString();
                    progress.SetDisplayText(Resources._TXT_FRM_UPLOADING + Path.GetFileName(filepath) + "...");
                    progress.Next();
                    Dictionary<string, object> oldupload_ps = dr[DataColumns.upload_ps] as Dictionary<string, object>;
                    // A null result marks a failure, with errmsg holding the reason; any other
                    // result is the new parameter set.
                    Dictionary<string, object> newupload_ps = FileServiceHelper.SubmitFile(filepath, oldupload_ps, out errmsg);
                    if (newupload_ps == null)
                    {
                        errBuilder.AppendLine(string.Format(Resources._TXT_FRM_UPLOADING_ERROR, filepath, errmsg));
                    }
                    else
                    {
                        dr[DataColumns.new_upload_ps] = newupload_ps;
                        // Removing succeeded nodes leaves only failures in the tree, so a second
                        // click retries just those; twl is a separate list, so removal does not
                        // disturb the loop.
                        file_tree_view.Nodes.Remove(tn);
                    }
                }
            }
            // Any failure keeps the dialog open with the combined messages instead of returning
            // OK.
            if (errBuilder.Length > 0)
            {
                MessageBox.Show(errBuilder.ToString());
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
