/*
 * Opens a web page configured on the permission menu row in the embedded browser, and adds context
 * from the design panel as query data. For the review-basis page it first shows a file selection
 * dialog, attaches filtering, validation and renaming logic to the dialog's events, and sends the
 * IDs of the checked files. For that page and for the workflow and bound-document pages it also
 * adds the task and catalog IDs of the selected tree node. The collected parameters are serialized
 * to JSON and appended as one encoded argument, and the URL is then shortened through a web
 * service before the browser opens it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;
using System.Web;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    //打开网页
    public class OpenUrl : BaseCommand
    {  
        /// <summary>
        /// The Web column is preferred over Url. The result is null when there is no menu row or
        /// neither column exists, and Open reports that as a missing URL.
        /// </summary>
        private string GetUrl()
        {
            if (MenuRow != null)
            {
                if (MenuRow.Table.Columns.Contains("Web"))
                {
                    return MenuRow["Web"].ToString();
                }
                else if (MenuRow.Table.Columns.Contains("Url"))
                {
                    return MenuRow["Url"].ToString();
                }
            }
            return null;
        }

        
        public override void Run(object sender)
        {
            ToolStripItem tsi = sender as ToolStripItem;

            // The menu item's text becomes the browser title, so sender must be a ToolStripItem.
            Open(tsi.Text);
        }
        
        /// <summary>
        /// Both IDs are read from the tag of the node selected in the catalog tree. With no
        /// selection, or a tag of another type, both come back as 0.
        /// </summary>
        private int GetCatalogID(out int taskID)
        {
            taskID = 0;

            TreeNode selectdNode = Forms.BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            if (selectdNode != null)
            {
                BIMDesignPanel.DesignNodeTag nodeTag = selectdNode.Tag as BIMDesignPanel.DesignNodeTag;
                if (nodeTag != null)
                {
                    taskID = nodeTag.GetTaskId();
                    return nodeTag.GetCatalogID();
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }

        }

        //截取文件管理的目录编码
        private string GetCheckCatalog(string url)
        {
            // Takes the value after checkdwgcatalog= up to the next '&'. For example,
            // 'new.aspx?a=1&checkdwgcatalog=DWG&b=2' gives 'DWG', and a URL ending in
            // 'checkdwgcatalog=DWG' also gives 'DWG'. The result is null when the key is absent or
            // sits at index 0.
            string key = "checkdwgcatalog=";
            string checkdwgcatalog = null;
            int kindex = url.IndexOf(key);
            if (kindex > 0)
            {
                checkdwgcatalog = url.Substring(kindex + key.Length);
                kindex = checkdwgcatalog.IndexOf("&");
                if (kindex > 0)
                {
                    checkdwgcatalog = checkdwgcatalog.Substring(0, kindex);
                }
            }
            return checkdwgcatalog;
        }

        private bool IsRemarkFileNode(TreeNode node)
        {
            Forms.BIMDesignPanel.DesignNodeTag nodeTag = node.Tag as Forms.BIMDesignPanel.DesignNodeTag;
            // A file counts as a remark file when its title contains BIMHelper.RemarkStr. The
            // node's tag must be a DesignNodeTag that carries a file row.
            return nodeTag.FileDataRow[Name.ENTITY_FILE_TITLE].ToString().Contains(BIMHelper.RemarkStr);
        }

        //是否是目录下的文件
        private bool IsDWGFileNode(TreeNode node, string checkdwgcatalog)
        {
            // The TreeView check comes first because TreeNode.FullPath throws for a node that is
            // not in a tree. The trailing '/' keeps a file under catalog 'DWG2' from matching
            // catalog 'DWG'.
            return node.TreeView != null && node.FullPath.Contains(BIMDesignPanel.FileTopCatalogName+"/" + checkdwgcatalog+"/");
        }
        //XMLfileNodes是否存在目录下的文件
        private bool IsDWGFileNodes(List<TreeNode> fileNodes, string checkdwgcatalog)
        {
            foreach (TreeNode node in fileNodes)
            {
                if (IsDWGFileNode(node, checkdwgcatalog))
                    return true;
            }
            return false;
        }

        //selectedNodes是否存在目录下的校审意见文件
        private bool IsRemarkFile(List<TreeNode> selectedNodes, string checkdwgcatalog)
        {
            bool isExists = false;
            foreach (TreeNode node in selectedNodes)
            {
                if (IsDWGFileNode(node, checkdwgcatalog) && IsRemarkFileNode(node))
                {
                    isExists = true;
                    break;
                }
            }
            return isExists;
        }
        private string GetFileID(TreeNode node)
        {
            Forms.BIMDesignPanel.DesignNodeTag nodeTag = node.Tag as Forms.BIMDesignPanel.DesignNodeTag;
            return nodeTag.FileDataRow[Name.ENTITY_ID].ToString();
        }

        //是否是校审图纸目录
        private bool IsCheckCatalog(TreeNode node)
        {
            return node.FullPath.Contains(BIMDesignPanel.CurrentTaskCatalog);
        }

        //是否存在非校审目录
        private bool ExistNotCheckCatalog(List<TreeNode> fileNode)
        {
            // Scans every node without stopping early, and is true if any node's path lacks the
            // current task catalog.
            bool isnoCheck = false;
            foreach (TreeNode node in fileNode)
            {
                if (!IsCheckCatalog(node))
                {
                    isnoCheck = true;
                }
            }
            return isnoCheck;
        }

        //是否存在校审图纸相同的文件
        private bool IsCheckFileNameExists(List<TreeNode> fileNodes, string checkdwgcatalog)
        {
            //下载的文件名
            List<string> xmlFiles = new List<string>();

            //意见文件的文件名
            List<string> selectFiles = new List<string>();

            // Splits the nodes into remark files in the check catalog and all other files,
            // comparing names in lower case. For example, a remark file 'A.dwg' and another file
            // 'a.dwg' count as the same name, so the result is true.
            foreach (TreeNode selNode in fileNodes)
            {
                //判断是否是目录下的意见文件
                if (IsDWGFileNode(selNode, checkdwgcatalog) && IsRemarkFileNode(selNode))
                {
                    selectFiles.Add(selNode.Text.ToLower());
                }
                else
                {
                    xmlFiles.Add(selNode.Text.ToLower());
                }
            }
            foreach (string fileName in xmlFiles)
            {
                if (selectFiles.Contains(fileName))
                {
                    return true;
                }
            }
            return false;
        }


        public void Open(string title)
        {
            string url = GetUrl();

            if (string.IsNullOrEmpty(url))
            {
                BIMHelper.ShowMessage("没有设置访问URL");
                return;
            }

            // The parameters are sent only if at least one was added. With none, the URL is opened
            // unchanged.
            GlobalParams parms = new GlobalParams();

            if (!string.IsNullOrEmpty(WebService.s_Proj_id))
            {
                parms.Add(Name.PROJECT_ID_KEY, WebService.s_Proj_id);
            }
            List<int> fileidList = new List<int>();
            TreeNode node = Forms.BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;

            //处理创建校审依据
            bool isCheckFile = false;
            // Only the review-basis creation page needs the file selection dialog, and it must
            // start from a selected tree node.
            if (url.Contains("frmCheckFileFlow\\new.aspx"))
            {
                if (node == null)
                {
                    BIMHelper.ShowMessage("没有选中节点");
                    return;
                }
                isCheckFile = true;

                string checkdwgcatalog = GetCheckCatalog(url);

                //选择校审依据文件
                FrmUserSelectFiles frm = new FrmUserSelectFiles(node, false, false, null);
                frm.Text = "选择校审依据";
                frm.NoCheckedMessage = "请选中一个节点及文件，确定的文件将作为" + frm.Text + "打开校审意见单";

                // Without a check catalog in the URL, neither the list filtering nor the OK
                // validation below is attached.
                if (!string.IsNullOrEmpty(checkdwgcatalog))
                {
                    //确认按钮验证及相关处理
                    frm.AfterLoad += delegate(object s, EventArgs e)
                    {
                        // After the dialog loads, drawing files in the check catalog that are not
                        // remark files are dropped from both the dialog's file list and its tree,
                        // so only remark files from that catalog remain choosable. The nodes are
                        // collected first and removed afterwards, so the collection being
                        // enumerated is not changed during the loop.
                        List<TreeNode> rmoveNodes = new List<TreeNode>();
                        foreach (TreeNode n in frm.FileNodes)
                        {
                            if (IsDWGFileNode(n, checkdwgcatalog) && !IsRemarkFileNode(n))
                            {
                                rmoveNodes.Add(n);
                                
                            }
                        }
                        foreach (TreeNode n in rmoveNodes)
                        {
                            frm.FileNodes.Remove(n);
                            n.Remove();
                        }
                    };

                    frm.BeforeOK += delegate(object s, System.ComponentModel.CancelEventArgs e)
                    {
                        // Validation applies only when the dialog's catalogs include the check
                        // catalog and some checked node lies outside the current task catalog.
                        // Otherwise Cancel is left as it is and OK goes ahead. If the list holds
                        // no remark file from the check catalog at all, OK is cancelled.
                        List<TreeNode> selectedNodes = frm.GetCheckedNodes();

                        //检查是否选择校审依据目录
                        if (IsDWGFileNodes(frm.CatalogNodes, checkdwgcatalog) && ExistNotCheckCatalog(selectedNodes))
                        {
                            //判断是否存在自带意见文件
                            if (IsRemarkFile(frm.FileNodes, checkdwgcatalog))
                            {
                                //能否选择意见文件：避免重复意见单
                                bool isRemarkFile = IsRemarkFile(selectedNodes, checkdwgcatalog);
                                // When a checked node is a remark file in the check catalog, a
                                // same-named other checked file makes the code ask the user, and
                                // only differently named files cancel OK. When no remark file is
                                // checked, OK is cancelled.
                                if (isRemarkFile)
                                {
                                    //存在相同文件
                                    if (IsCheckFileNameExists(selectedNodes, checkdwgcatalog))
                                    {
                                        DialogResult dr = BIMHelper.ShowQuestion("选中的有相同的文件名文件，是否确定打开校审意见单", MessageBoxButtons.OKCancel);
                                        if (dr == DialogResult.OK)
                                            e.Cancel = false;
                                        else
                                            e.Cancel = true;
                                    }
                                    else
                                    {
                                        e.Cancel = true;
                                        BIMHelper.ShowMessage(frm, "意见文件不能与其它文件生成意见单，请重新选择");
                                    }
                                }
                                else
                                {
                                    e.Cancel = true;
                                    BIMHelper.ShowMessage(frm, "存在非" + checkdwgcatalog + "意见文件，请重新选择");
                                }
                            }
                            else
                            {
                                e.Cancel = true;
                                BIMHelper.ShowMessage(frm, "没有意见文件，请重新选择");
                            }
                        }
                    };
                }

                //生成报告前：用系统文件名替换图纸文件节点名称
                if (url.Contains("binding=defword"))
                {
                    // For report generation, drawing nodes are renamed to their system file names,
                    // which are matched to server records by entity ID.
                    frm.AfterLoad += delegate(object s, EventArgs e)
                    {
                        List<string> dbids = new List<string>();
                        //文件列表编码对应文件节点
                        List<TreeNode> nodes = new List<TreeNode>();

                        foreach (TreeNode n in frm.FileNodes)
                        {
                            if (BIMHelper.IsDWGFile(n.Text))
                            {
                                string dbid = GetFileID(n);
                                // Each entity ID is queried once. A later node with the same ID is
                                // not added, so it keeps its old name.
                                if (!string.IsNullOrEmpty(dbid) && !dbids.Contains(dbid))
                                {
                                    nodes.Add(n);
                                    dbids.Add(dbid);
                                }
                            }
                        }
                        if (dbids.Count > 0)
                        {
                            //获取XML系统文件信息
                            DataSet ds = DataUtility.GetSysFiles(DataUtility.Join(dbids));

                            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (TreeNode n in nodes)
                                {
                                    string dbid = GetFileID(n);
                                    // Single quotes in the ID are doubled so the value stays one
                                    // literal inside the DataTable filter expression.
                                    DataRow[] rows = ds.Tables[0].Select("EZ_DBID='" + dbid.Replace("'", "''") + "'");

                                    if (rows.Length > 0)
                                    {
                                        // The icon keys are recomputed from the new name so the
                                        // image follows its file type.
                                        n.Text = rows[0]["EZ_FILENAME"].ToString();
                                        n.ImageKey = n.SelectedImageKey = BIMHelper.GetFileImageKey(n.Text);
                                    }
                                }
                            }
                        }
                    };
                }

                // Cancelling the dialog ends the command without opening the page.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    List<TreeNode> checkedNodes = frm.GetCheckedNodes();

                    foreach (TreeNode n in checkedNodes)
                    {
                        Forms.BIMDesignPanel.DesignNodeTag nodeTag = n.Tag as Forms.BIMDesignPanel.DesignNodeTag;
                        // Every checked node must carry a DesignNodeTag. Its file IDs are joined
                        // into a single list parameter.
                        fileidList.Add(nodeTag.GetFileID());
                    }
                    parms.Add(Name.ENTITY_ID_LIST_KEY, DataUtility.Join(fileidList));
                }
                else
                    return;
            }


            //设置WorkFlowPage 使用AOUB文件库
            if (isCheckFile || url.Contains("frmworkflowpage/index.aspx") || url.Contains("frmBindDocFlow.aspx"))
            {
                // isCheckFile gives the review-basis page the same task and catalog IDs as the
                // workflow and bound-document pages.
                int taskId = 0;
                int catalogid = GetCatalogID(out taskId);

                // Both IDs are added when either one is positive, so one of them may be sent as 0.
                if ((catalogid > 0 || taskId > 0) )
                {
                    parms.Add(Name.TASK_ID_KEY, taskId);
                    parms.Add(Name.CATALOG_MAP_ID_KEY, catalogid);                   
                }
            }

            if (parms.Count > 0)
            {
                // The parameter table is appended as URL-encoded JSON under the key '__'. '&' is
                // used when a '?' appears after the first character, so 'p.aspx' becomes
                // 'p.aspx?__=…' and 'p.aspx?a=1' becomes 'p.aspx?a=1&__=…'.
                url += (url.IndexOf("?") > 0 ? "&" : "?") + "__=" + HttpUtility.UrlEncode(JsonUtil.SerializeObject(parms.Table));
                Log.Write(url);
                url = GetRedirectUrl(url);
            }

            BIMHelper.ShowWebBrowser(title, url);
        }

        public static string GetRedirectUrl(string longUrl)
        {
            bool isSuccess = false;
            object returnValue = null; 
            string newurl;

            Dictionary<string, object> parms = new Dictionary<string, object>();
            parms["url"] = longUrl;
            // Asks the user API service's GetShortUrl2 for a short code. On success the result is
            // the service base URL, '/', and the code. On failure or an empty code the long URL is
            // returned unchanged.
            WebService.Call(DataService.UserAPIServiceUrl, "GetShortUrl2", parms, null, out isSuccess, out newurl, out returnValue);
            Dictionary<string, object> dictResult = returnValue as Dictionary<string, object>;
            string shortUrl = isSuccess ? dictResult["short_url"].ToString() : null;

            if (string.IsNullOrEmpty(shortUrl))
                return longUrl;
            else
                return WebService.Url + "/" + shortUrl;
        }

    }
}
