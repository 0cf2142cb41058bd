/*
 * Pairs files from a local folder with drawing nodes of the current catalog, then uploads each
 * paired file and records it on the server. The constructor builds the pairing table bound to the
 * grid, reads the flow options in InitFormData, and fills the left tree from the folder and the
 * right tree from a copy of the kit's current node. Pairs come from exact names, from
 * drawing-number suffixes or from manual choice. ChoiceFile is the one place that adds rows, and a
 * DarkGray fore colour marks paired nodes. Finish may create data entities per chosen SOP, uploads
 * every pair through UploadPlotMatchFile, refreshes the design tree, then opens or creates
 * workflows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms {
	public class FrmMatchPlotFiles : BaseForm {
		/// <summary>
		/// Set once in the constructor; supplies the menu and catalog IDs, the current node and the
		/// update-workflow mode flags used throughout.
		/// </summary>
		private AutoCADKit kit;

		/// <summary>
		/// 关联文件路径
		/// </summary>
		private string _linkFilePath = null;

		/// <summary>
		/// 不保存文件的树节点
		/// </summary>
		private TreeNode _unsaveNode;

		/// <summary>
		/// 关联关系表
		/// </summary>
		private DataTable _dtmatch;

		/// <summary>
		/// 当前数据ID
		/// </summary>
		public string _dataid;

		/// <summary>
		/// 流程ID
		/// </summary>
		public string _flowid;

		/// <summary>
		/// 流程名称
		/// </summary>
		public string _flowname;

		/// <summary>
		/// 允许创建流程
		/// </summary>
		public string _isCreateFlow;

		/// <summary>
		/// 是否可编辑创建流程勾选状态
		/// </summary>
		public string _canEditCreateFlowOption;

		/// <summary>
		/// 创建流程勾选状态
		/// </summary>
		public string _createFlowChecked;

		/// <summary>
		/// 允许选择SOP
		/// </summary>
		public string _sopChecked;

		/// <summary>
		/// 资料模板编码
		/// </summary>
		private string _dataTemplateCode;

		/// <summary>
		/// 文件树位置目录编码
		/// </summary>
		private string _locBizcode;

		/// <summary>
		/// 文库目录编码
		/// </summary>
		private string _libBizcode;

		/// <summary>
		/// 电子文件格式
		/// </summary>
		private string _efileFormat;

		/// <summary>
		/// 当前SOP数据ID
		/// </summary>
		private string _currentSOPDataID;

		/// <summary>
		/// Maps each SOP activity UID (the empty string when no SOP was chosen) to the data entity
		/// ID created for it in btnFinish_Click. UploadPlotMatchFile records every upload against
		/// each value, and CreateWorkflow runs once per key.
		/// </summary>
		private Dictionary<string,string> _dicDataIDs;

		// 目录生成菜单编码
		private const string MENUCODE_CATALOG = "Catalog";

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnFinish;
		private System.Windows.Forms.CheckBox chkCreateFlow;
		private System.Windows.Forms.CheckBox chkHasFlow;
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.TreeView treeView3;
		private System.Windows.Forms.Button btnMatchFileName;
		private System.Windows.Forms.Button btnMenualMatch;
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.DataGridViewTextBoxColumn focusinstanceName;
		private System.Windows.Forms.DataGridViewTextBoxColumn sopName;
		private System.Windows.Forms.DataGridViewTextBoxColumn matchrel;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btnMatchDel;
		private System.Windows.Forms.Button btnSameFileName;

		/// <summary>
		/// The out values are read once and drive checkbox visibility, state and editability: "2"
		/// in _isCreateFlow shows the create-flow box, and "1" checks or enables it.
		/// </summary>
		private void InitFormData() {
			// 是否允许创建流程
			DataUtility.GetToMatchPlotFlow(this.kit.MenuID, this.kit.CatalogID, out this._dataid, out this._flowid,
				out this._flowname, out this._isCreateFlow, out this._canEditCreateFlowOption,
				out this._createFlowChecked, out this._sopChecked,
				out this._dataTemplateCode, out this._locBizcode, out this._libBizcode, out this._efileFormat);
			this.chkCreateFlow.Visible = (this._isCreateFlow == "2"); // 是否显示
			this.chkCreateFlow.Checked = (this._createFlowChecked == "1");
			chkCreateFlow.Enabled = (this._canEditCreateFlowOption == "1");

			// SOPID
			_currentSOPDataID = BIMConfig.GetBIMValue("CurrentSOPDataID");
			// The checked value replaces the configured one; btnFinish_Click offers SOP selection
			// only when this ends up non-empty.
			_currentSOPDataID = BIMHelper.CheckDefaultSOPDataID(_currentSOPDataID);

			// 上传到现有流程中
			if (this.kit.IsUpdateWfFile) {
				this.chkCreateFlow.Visible = false;
				this.chkCreateFlow.Checked = false;
				this.chkHasFlow.Checked = true;
				// In update mode chkHasFlow takes the hidden create-flow box's place, so
				// needCreate is always false there.
				this.chkHasFlow.Location = this.chkCreateFlow.Location;
				this.chkHasFlow.Visible = true;
			}

			// Called directly because setting Checked raises CheckedChanged only when the value
			// changes, so the Finish button text would otherwise keep its designer value.
			this.chkCreateWorkFlow_CheckedChanged(null, null);
		}

		/// <summary>
		/// Directory nodes get ImageKey "folder" in AddDirectoryToTree, so only file nodes can be
		/// selected.
		/// </summary>
		private void treeView1_BeforeSelect(object sender, TreeViewCancelEventArgs e) {
			// 不允许选择目录节点
			if (e.Node.ImageKey == "folder") {
				e.Cancel = true;
			}
		}

		/// <summary>
		/// 当前树只允许选择一个节点
		/// </summary>
		/// <param name="e"></param>
		private void AfterSelectTree(TreeViewEventArgs e) {
			// When the selected node is checked, every other node in the same tree below its
			// top-level nodes is unchecked, leaving one checked entry for MenualceFileName_Click
			// to pair.
			if (e.Node.Checked) {
				var catalogNodes = GetAllNodes(e.Node.TreeView);
				foreach (var node in catalogNodes) {
					if (node != e.Node) {
						node.Checked = false;
					}
				}
			}
		}

		private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) {
			e.Node.Checked = true;
		}

		private void treeView1_AfterSelect(object sender, TreeViewEventArgs e) {
			AfterSelectTree(e);
		}

		private void treeView3_AfterSelect(object sender, TreeViewEventArgs e) {
			AfterSelectTree(e);
		}

		private void btnCancel_Click(object sender, EventArgs e) {
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// 初始化treeview，加载文件
		/// </summary>
		private void InitFileTree() {
			// Both trees share one ImageList, so extension icons added while loading files are
			// available on either side.
			this.treeView1.ImageList = this.treeView3.ImageList;
			// Rows hold references to tree nodes, so they are dropped before the trees are filled.
			this._dtmatch.Rows.Clear();
			this.AddDirectoryToTree(this._linkFilePath, null);
			// The drawings side: the catalog node the job runs on, with its files (nothing filled this tree).
			this.treeView3.Nodes.Add((TreeNode)this.kit.CurrentNode.Clone());

			// 展开
			this.treeView1.ExpandAll();
			this.treeView3.ExpandAll();
		}

		/// <summary>
		/// 添加文件或目录节点
		/// </summary>
		/// <param name="directory"></param>
		/// <param name="parentNode"></param>
		private void AddDirectoryToTree(string directory, TreeNode parentNode) {
			// Recursive: the top-level directory is always added, but a subdirectory with neither
			// files nor subdirectories is skipped. Each node's Tag holds the full path; file nodes
			// use the lower-cased extension as image key, so "A.DWG" gets ".dwg", and any key
			// other than "folder" counts as a file in GetTreeNodes.
			DirectoryInfo dirInfo = new DirectoryInfo(directory);
			DirectoryInfo[] childDirs = dirInfo.GetDirectories();
			FileInfo[] childFiles = dirInfo.GetFiles("*.*");
			// 目录和文件都没有，则不添加
			if (parentNode != null) {
				if (childDirs.Length == 0 && childFiles.Length == 0) {
					return;
				}
			}

			// A null parent means the directory becomes a top-level node of the left tree.
			var nodes = (parentNode == null) ? this.treeView1.Nodes : parentNode.Nodes;
			// 当前目录节点
			TreeNode newNode = new TreeNode();
			newNode.ImageKey = "folder";
			newNode.SelectedImageKey = "folder";
			newNode.Text = dirInfo.Name;
			newNode.Tag = directory;
			nodes.Add(newNode);

			// 子目录节点
			foreach (var d in childDirs) {
				this.AddDirectoryToTree(d.FullName, newNode);
			}

			// 当前目录下的文件节点
			foreach (var f in childFiles) {
				var extension = Path.GetExtension(f.Name).ToLower();
				BIMHelper.AppendIconWhenNoExist(this.treeView1.ImageList, extension);

				TreeNode tn = new TreeNode();
				tn.Text = f.Name;
				tn.ImageKey = extension;
				tn.SelectedImageKey = extension;
				tn.Tag = f.FullName;
				newNode.Nodes.Add(tn);
			}
		}

		/// <summary>
		/// 刷新关联关系
		/// </summary>
		private void FlashMatchRelation() {
			// Resets every file node in both trees to Black, then greys the nodes named by each
			// remaining pair.
			var listCatalogFiles = GetTreeNodes(this.treeView1);
			var listLinkedFiles = GetTreeNodes(this.treeView3);

			// 未保存文件的关联指定颜色
			foreach (var n in listCatalogFiles) {
				n.ForeColor = Color.Black;
			}
			foreach (var n in listLinkedFiles) {
				n.ForeColor = Color.Black;
			}

			// 选择了
			foreach (DataRow r in this._dtmatch.Rows) {
				var c = r["catalogFile"] as TreeNode;
				var l = r["linkedFile"] as TreeNode;
				c.ForeColor = Color.DarkGray;
				l.ForeColor = Color.DarkGray;
			}
		}

		/// <summary>
		/// 左右树设置关联关系
		/// </summary>
		/// <param name="filenodec"></param>
		/// <param name="filenodel"></param>
		private void ChoiceFile(TreeNode filenodec, TreeNode filenodel) {
			// 同一个文件已存在关联的全部删除
			List<DataRow> deleterows = new List<DataRow>();
			// Removes pairs using the same catalog node, or the same linked node unless that
			// node's image key is "unsave". One catalog file therefore keeps one partner, while an
			// "unsave" link can serve several catalog files. Example: pairing A with X while (B,
			// X) exists drops (B, X) and turns B back to Black. Comparison is by node reference.
			foreach (DataRow row in this._dtmatch.Rows) {
				if (row["catalogFile"] == filenodec || ((row["linkedFile"] == filenodel) && filenodel.ImageKey != "unsave")) {
					var c = row["catalogFile"] as TreeNode;
					var l = row["linkedFile"] as TreeNode;
					c.ForeColor = Color.Black;
					l.ForeColor = Color.Black;

					deleterows.Add(row);
				}
			}
			// Rows are collected first so the Rows collection is not changed while it is being
			// enumerated.
			foreach (var d in deleterows) {
				d.Delete();
			}

			// 关联关系记录下来
			var newrow = this._dtmatch.NewRow();
			newrow["catalogFile"] = filenodec;
			newrow["linkedFile"] = filenodel;
			newrow["catalogFilePath"] = filenodec.FullPath;
			newrow["linkedFilePath"] = filenodel.FullPath;
			filenodec.ForeColor = Color.DarkGray;
			filenodel.ForeColor = Color.DarkGray;

			filenodec.Checked = false;
			if (filenodel.ImageKey != "unsave") // 没保存的文件不取消选择(文件名不一样的情况下)
			{
				filenodel.Checked = false;
			}
			this._dtmatch.Rows.Add(newrow);
			// Commits the deletions so rows marked deleted leave the table and later loops never
			// read values from a deleted row.
			this._dtmatch.AcceptChanges();
		}

		/// <summary>
		/// 相同文件名匹配
		/// </summary>
		private void SameFileNameMatch(object sender, EventArgs e) {
			// Clears all earlier pairs, then refuses to run if either tree has two file nodes with
			// identical text. That check is case-sensitive on the full name, while matching below
			// ignores case and extension: "A.pdf" pairs with "a.dwg".
			int count = 0;

			// 刷新
			this._dtmatch.Rows.Clear();

			// 文件名重复检查
			List<string> listNames = new List<string>();
			List<TreeNode> listCatalog = GetTreeNodes(this.treeView1);
			List<TreeNode> listLink = GetTreeNodes(this.treeView3);

			foreach (var n in listCatalog) {
				if (listNames.Contains(n.Text)) {
					BIMHelper.ShowMessage("目录文件名重复：" + n.Text + "！");
					return;
				}
				listNames.Add(n.Text);
			}
			listNames.Clear();
			foreach (var n in listLink) {
				if (listNames.Contains(n.Text)) {
					BIMHelper.ShowMessage("链接文件名重复：" + n.Text + "！");
					return;
				}
				listNames.Add(n.Text);
			}

			foreach (var n in listCatalog) {
				n.ForeColor = Color.Black;
			}
			foreach (var n in listLink) {
				n.ForeColor = Color.Black;
			}

			foreach (var catalog in listCatalog) {
				// The tree's FullPath uses the default backslash separator, so Path functions can
				// pull the file name from it.
				var catalogFileName = Path.GetFileNameWithoutExtension(catalog.FullPath);

				foreach (var link in listLink) {
					var linkFileName = Path.GetFileNameWithoutExtension(link.FullPath);
					if (catalogFileName.Equals(linkFileName, StringComparison.OrdinalIgnoreCase)) {
						count++;
						this.ChoiceFile(catalog, link);
					}
				}
			}

			if (count == 0) {
				BIMHelper.ShowMessage("没有文件名能匹配！");
			}
			else {
				this.tabControl1.SelectedTab = this.tabPage2;
				BIMHelper.ShowMessage("匹配数量：" + count.ToString() + "！");
			}
		}

		/// <summary>
		/// 目录文件主题前缀匹配
		/// </summary>
		private void MainFileNamePrefixMatch(object sender, EventArgs e) {
			// Clears all earlier pairs and compares each catalog file's tree path without
			// extension against each link's text from its first "#". When GetSpecName gives a
			// spec, "#spec_" is removed as well. Example: catalog prefix "dir\101" and link
			// "#ST_101" with spec "ST" give "101", which the prefix ends with, so they pair.
			int count = 0;

			// 刷新
			this._dtmatch.Rows.Clear();
			List<TreeNode> listCatalog = GetTreeNodes(this.treeView1);
			List<TreeNode> listLink = GetTreeNodes(this.treeView3);

			foreach (var n in listCatalog) {
				n.ForeColor = Color.Black;
			}
			foreach (var n in listLink) {
				n.ForeColor = Color.Black;
			}

			foreach (var c in listCatalog) {
				// Rebuilds the tree path with only the extension removed, so suffix tests compare
				// whole drawing-number tails.
				string prefix = Path.Combine(Path.GetDirectoryName(c.FullPath), Path.GetFileNameWithoutExtension(c.FullPath));

				foreach (var l in listLink) {
					var specName = BIMHelper.GetSpecName(l);
					var linkFnDotPart = Path.Combine(Path.GetDirectoryName(l.FullPath), Path.GetFileNameWithoutExtension(l.FullPath));
					// Takes the drawing number from the first "#" onward; a link file whose path
					// has no "#" is skipped.
					var hashIndex = linkFnDotPart.IndexOf("#");
					if (hashIndex < 0) {
						continue;
					}
					var linkFnDot_pno = linkFnDotPart.Substring(hashIndex);
					var linkFnDot = linkFnDot_pno;
					if (string.IsNullOrEmpty(specName) == false) {
						linkFnDot = linkFnDot.Replace("#" + specName + "_", "");
					}

					// A pair is made when either string ends with the other, in the full or the
					// spec-stripped form, ignoring case.
					if (prefix.EndsWith(linkFnDot_pno, StringComparison.OrdinalIgnoreCase)
						|| prefix.EndsWith(linkFnDot, StringComparison.OrdinalIgnoreCase)
						|| linkFnDot_pno.EndsWith(prefix, StringComparison.OrdinalIgnoreCase) // 目录专业可缺省，连接专业完整命名
						|| linkFnDot.EndsWith(prefix, StringComparison.OrdinalIgnoreCase)) // 目录图号专业均可缺省
					{
						count++;
						this.ChoiceFile(c, l);
					}
				}
			}

			if (count == 0) {
				BIMHelper.ShowMessage("没有文件主题名能匹配！");
			}
			else {
				this.tabControl1.SelectedTab = this.tabPage2;
				BIMHelper.ShowMessage("匹配数量：" + count.ToString() + "！");
			}
		}

		/// <summary>
		/// Returns file nodes only. Top-level nodes are never returned themselves, and descent
		/// continues only through "folder" nodes, so children of a file node are not included.
		/// </summary>
		private List<TreeNode> GetTreeNodes(TreeView tree) {
			List<TreeNode> nodes = new List<TreeNode>();
			foreach (TreeNode n in tree.Nodes) {
				GetTreeNodes(n, nodes);
			}
			return nodes;
		}

		private void GetTreeNodes(TreeNode tree, List<TreeNode> nodes) {
			foreach (TreeNode n in tree.Nodes) {
				if (n.ImageKey == "folder") {
					GetTreeNodes(n, nodes);
				}
				else {
					nodes.Add(n);
				}
			}
		}

		/// <summary>
		/// Returns every descendant of the top-level nodes, but not the top-level nodes themselves.
		/// </summary>
		private List<TreeNode> GetAllNodes(TreeView tree) {
			List<TreeNode> nodes = new List<TreeNode>();
			foreach (TreeNode n in tree.Nodes) {
				GetAllNodes(n, nodes);
			}
			return nodes;
		}

		private void GetAllNodes(TreeNode tree, List<TreeNode> nodes) {
			foreach (TreeNode n in tree.Nodes) {
				nodes.Add(n);
				GetAllNodes(n, nodes);
			}
		}

		/// <summary>
		/// 手动匹配
		/// </summary>
		private void MenualceFileName_Click(object sender, EventArgs e) {
			// Only the first checked entry of each tree is paired, however many are checked.
			List<TreeNode> listLink = null;
			List<TreeNode> listCatalog = null;

			// 左右树选择的文件名
			BIMHelper.GetCheckedFiles(this.treeView1, null, ref listCatalog);
			BIMHelper.GetCheckedNodes(this.treeView3, null, ref listLink);

			if (listCatalog.Count == 0) {
				BIMHelper.ShowMessage("没有选择目录文件！");
				return;
			}

			if (listLink.Count == 0) {
				BIMHelper.ShowMessage("没有选择链接文件！");
				return;
			}

			this.ChoiceFile(listCatalog[0], listLink[0]);
		}

		/// <summary>
		/// 上传图纸列表已选中文件删除
		/// </summary>
		private void btnMatchDel_Click(object sender, EventArgs e) {
			// Each selected grid row is mapped back to its DataRow before any deletion, since
			// deleting rows changes the grid's selection.
			if (this.dataGridView1.SelectedRows.Count == 0) {
				BIMHelper.ShowMessage("没有选择文件行！");
				return;
			}

			// 提问框
			var result = BIMHelper.ShowQuestion("确定删除选择文件的关联关系吗？");
			if (result == DialogResult.No) {
				return;
			}

			// 获取选择数据想 DataRow
			List<DataRow> rows = new List<DataRow>();
			foreach (DataGridViewRow n in this.dataGridView1.SelectedRows) {
				DataRowView rview = n.DataBoundItem as DataRowView;
				if (rview != null) {
					rows.Add(rview.Row);
				}
			}

			foreach (var r in rows) {
				var filenodec = r["catalogFile"] as TreeNode;
				var filenodel = r["linkedFile"] as TreeNode;

				filenodec.ForeColor = Color.Black;
				filenodel.ForeColor = Color.Black;

				r.Delete();
			}

			// Commits the deletions so the rows leave both the table and the bound grid.
			this._dtmatch.AcceptChanges();
		}

		/// <summary>
		/// Does nothing unless both the form's data ID and flow ID are set. The argument is a data
		/// entity ID taken from _dicDataIDs.
		/// </summary>
		private void CreateWorkflow(string wfInstanceId) {
			if (string.IsNullOrEmpty(this._dataid)) {
				return;
			}

			if (string.IsNullOrEmpty(this._flowid)) {
				return;
			}

			int flowinstid = -1;
			string flowJson;
			string wfinstJson;

			using (Progress progress = new Progress("处理中，请稍候...")) {
				var isCreateSuccess = FlowService.CreateWfInstance(this._flowid, wfInstanceId, out flowinstid, out flowJson, out wfinstJson);
				if (isCreateSuccess) {
					FlowService.OpenWorkflowItem(flowJson, flowinstid, false, true);
				}
				else {
					// The progress window is disposed before the message box is shown; the using
					// block disposes it again on exit.
					progress.Dispose();
					BIMHelper.ShowMessage(wfinstJson);
				}
			}
		}

		/// <summary>
		/// Uploads the local file stored in the catalog node's Tag, then records it against the
		/// drawing node's file ID, version and server path. Returns false after showing the error
		/// when the upload fails, which stops the Finish loop.
		/// </summary>
		private bool UploadPlotMatchFile(bool needCreate, string linkSpec, TreeNode targetNode, TreeNode fileNode,
			TreeNode linkNode, string sopDataID) {
			string strDesc = null;
			string strValue = null;
			string strShortDesc = null;
			int iFileID = -1;
			int iFileVersionId = -1;

			BIMDesignPanel design = BIMDesignPanel.Instance;

			var rootNode = this.treeView1.Nodes[0]; // FileTree的根节点

			string linkFilePath = fileNode.Tag.ToString();
			string ftpPath = design.GetFtpPath(linkNode); // 出图文件
			BIMFile file = new BIMFile(this.Text);
			BIMDesignPanel.DesignNodeTag dntLink = linkNode.Tag as BIMDesignPanel.DesignNodeTag;
			// The linked node's Tag must be a DesignNodeTag; any other Tag leaves dntLink null and
			// the calls below throw.
			iFileID = dntLink.GetFileID();
			iFileVersionId = dntLink.GetFileVersionNo();

			// FTP文件有对应的上传文件
			if (iFileID > 0) {
				// A linked node that already has a file ID is recorded under its parent directory
				// path.
				ftpPath = Path.GetDirectoryName(ftpPath);
			}

			// The description is the spec, then the drawing's server path (GetFtpPath, below the
			// project), then the catalog file name.
			strShortDesc = linkSpec + "/" + ftpPath + "/" + fileNode.Text; // 文件描述

			bool bSuccess = file.Upload(null, linkFilePath, ref strValue, ref strDesc); // 上传文件
			if (!bSuccess) {
				BIMHelper.ShowMessage("文件上传失败 文件全路径：" + linkFilePath + " 错误描述：" + strDesc);
				return false;
			}

			// In update mode there is one record on the workflow's data entity. When creating
			// flows there is one record for each data entity made in btnFinish_Click. Otherwise
			// CreatePlotMatchFile makes a standalone record.
			if (needCreate || this.kit.IsUpdateWfFile) {
				if (this.kit.IsUpdateWfFile) {
					DataUtility.AddMatchPlotFile(this.kit.WfDataEntity, strValue, strShortDesc, sopDataID, ftpPath, iFileID,
						iFileVersionId);
				}
				else {
					foreach (string ky in this._dicDataIDs.Values) {
						DataUtility.AddMatchPlotFile(ky, strValue, strShortDesc, sopDataID, ftpPath, iFileID, iFileVersionId);
					}
				}
			}
			else {
				DataUtility.CreatePlotMatchFile(strValue, strShortDesc, sopDataID, ftpPath, iFileID, iFileVersionId);
			}

			return true;
		}

		// 完成
		private void btnFinish_Click(object sender, EventArgs e) {
			// Order matters: confirm pairs, prepare data entities or delete old update-mode
			// records, upload each pair, refresh the design tree, then start workflows.
			try {
				this.dataGridView1.EndEdit();

				List<TreeNode> listCatalog = new List<TreeNode>();
				foreach (DataRow r in this._dtmatch.Rows) {
					var filenodec = r["catalogFile"] as TreeNode;
					var filenodel = r["linkedFile"] as TreeNode;
					listCatalog.Add(filenodec);
				}

				if (this._dtmatch.Rows.Count == 0) {
					BIMHelper.ShowQuestion("请添加出图文件关联关系！");
					return;
				}

				var result = BIMHelper.ShowQuestion("政务上传确定如此目录关联关系吗？");
				if (result == DialogResult.No) {
					return;
				}

				List<string> listSopActivityUIDs = new List<string>();
				string strSheetClassCode = null;

				//根节点,获取服务端设置环境变量中的电子文件格式,没有设置的则默认为WGYL
				BIMDesignPanel design = BIMDesignPanel.Instance;
				TreeNode rootNode = design.GetRootNode(this.kit.CurrentNode);

				// The box is hidden in update mode or when _isCreateFlow is not "2", so flows are
				// created only from a visible, checked box.
				bool needCreate = (this.chkCreateFlow.Visible && this.chkCreateFlow.Checked); 
				string linkSpec = BIMConfig.GetBIMValue(BIMEnvConsts.ENVIRONMENT_BIM_PROJ_SPEC);
				if (string.IsNullOrEmpty(linkSpec)) {
					linkSpec = "WGYL";
				}

				if (this.kit.IsUpdateWfFile) {
					// Records from an earlier upload to this workflow are removed first, so the
					// uploads below replace them.
					DataUtility.DeleteMatchPlotFiles(this.kit.WfDataEntity);
				}
				else {
					// 设置项目按钮启用,允许创建流程->限定专业;不允许创建流程->选择流程
					// 选择文件对应的SOP
					int taskId = 0;
					int siteId = 0;
					TreeNode currentNode = this.kit.CurrentNode;
					BIMHelper.GetTaskId(currentNode, out taskId, out siteId);
					// The SOP dialog appears only when creating flows with a current SOP ID.
					// Cancelling it aborts Finish before any upload. If LoadData fails, the dialog
					// is skipped and no SOP is used.
					if (needCreate && !string.IsNullOrEmpty(this._currentSOPDataID)) {
						BIMDesignPanel.DesignNodeTag tag = currentNode.Tag as BIMDesignPanel.DesignNodeTag;
						using (var frm = new FrmSelectSop(currentNode, this._currentSOPDataID, this._sopChecked, this._dataTemplateCode, this._dataid)) {
							if (frm.LoadData()) {
								if (frm.ShowDialog(this) == DialogResult.OK) {
									listSopActivityUIDs = frm.GetSOPValues();
									strSheetClassCode = frm.GetSheetClassCode();
								}
								else {
									return;
								}
							}
						}
					}

					// 创建没有选择SOP的情况
					if (listSopActivityUIDs.Count == 0) {
						// An empty key ensures that one data entity and one workflow are still
						// created when no SOP was chosen.
						listSopActivityUIDs.Add(string.Empty);
					}

					// 创建不同流程资料实例
					if (needCreate) {
						foreach (string ky in listSopActivityUIDs) {
							// The indexer overwrites, so a repeated Finish replaces the entity
							// stored for the same SOP key.
							this._dicDataIDs[ky] = BIMHelper.CreateDataEntity(this._dataid, ky, taskId, siteId,
								this._dataTemplateCode, strSheetClassCode, this._locBizcode, this._libBizcode, this._efileFormat);
						}
					}
				}

				// 上传
				using (Progress process = new Progress(this._dtmatch.Rows.Count, "上传中，请稍候...")) {
					foreach (DataRow r in this._dtmatch.Rows) {
						process.Next();

						var fileNode = r["catalogFile"] as TreeNode;
						var linkNode = r["linkedFile"] as TreeNode;
						var sopDataID = r["SOPDataID"].ToString();

						var success = UploadPlotMatchFile(needCreate, linkSpec, rootNode, fileNode, linkNode, sopDataID);
						if (!success) {
							// Returns with the form open; pairs uploaded before the failure stay
							// recorded.
							return;
						}
					}

					List<TreeNode> listdata = design.GetRootNode(9);
					if (listdata.Count > 0) {
						// The catalog node under the first returned root's text plus the spec is
						// refreshed; the root itself is refreshed when that node isn't found.
						TreeNode catalognode = design.GetTreeNode(listdata[0].Text + "\\" + linkSpec);
						if (catalognode == null) {
							design.ReflashNode(listdata[0]);
						}
						else {
							design.ReflashNode(catalognode);
						}
					}
				}

				// 后期操作
				if (this.kit.IsUpdateWfFile) {
					// With "open updated file only" checked, the existing workflow task from the
					// kit's task row is opened instead of showing a message.
					if (this.chkHasFlow.Visible && this.chkHasFlow.Checked) {
						int wftaskid = Convert.ToInt32(this.kit.WfTaskRow["taskID"]);
						string wfinstanceid = this.kit.WfTaskRow["wfInstanceId"].ToString();
						FlowService.OpenWorkflowItem(wfinstanceid, wftaskid, false);
					}
					else {
						BIMHelper.ShowMessage("已经匹配上传完毕！");
					}
				}
				else if (needCreate) {
					foreach (string ur in listSopActivityUIDs) {
						var dataid = this._dicDataIDs[ur];
						this.CreateWorkflow(dataid);
					}
				}

				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			catch (Exception exc) {
				// Any exception is logged and shown, and the form stays open with its pairs
				// intact.
				Log.Write(exc);
				BIMHelper.ShowMessage("上传文件发生异常：" + exc.Message);
			}
		}

		private void chkCreateWorkFlow_CheckedChanged(object sender, EventArgs e) {
			// The text depends on the same two conditions as needCreate in btnFinish_Click.
			this.btnFinish.Text = ((this._isCreateFlow == "2") && this.chkCreateFlow.Checked) ? "上传到下一节点" : "上传到当前节点";
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

        public FrmMatchPlotFiles(AutoCADKit kit, string linkFilePath)
        {
            InitializeComponent();
            this.kit = kit;
            this._linkFilePath = linkFilePath;
            // Columns are defined before the grid is bound. Turning off AutoGenerateColumns shows
            // only the designer columns, so the node-reference and SOP columns stay hidden. The
            // table must exist before InitFileTree clears it.
            this._dtmatch = new DataTable();
            this._dtmatch.Columns.Add("catalogFile", typeof(TreeNode));
            this._dtmatch.Columns.Add("linkedFile", typeof(TreeNode));
            this._dtmatch.Columns.Add("catalogFilePath", typeof(string));
            this._dtmatch.Columns.Add("linkedFilePath", typeof(string));
            this._dtmatch.Columns.Add("matchrelation", typeof(string));
            this._dtmatch.Columns.Add("SOPDataID", typeof(string));
            this._dicDataIDs = new Dictionary<string, string>();
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.DataSource = this._dtmatch;
            InitFormData();
            InitFileTree();
        }

		#region 自动生成代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmMatchPlotFiles));
			this.panel1 = new Panel();
			this.chkHasFlow = new System.Windows.Forms.CheckBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnFinish = new System.Windows.Forms.Button();
			this.chkCreateFlow = new System.Windows.Forms.CheckBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.btnSameFileName = new System.Windows.Forms.Button();
			this.btnMenualMatch = new System.Windows.Forms.Button();
			this.btnMatchFileName = new System.Windows.Forms.Button();
			this.treeView3 = new System.Windows.Forms.TreeView();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.focusinstanceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.sopName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.matchrel = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.panel2 = new System.Windows.Forms.Panel();
			this.btnMatchDel = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			((ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.chkHasFlow);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.btnFinish);
			this.panel1.Controls.Add(this.chkCreateFlow);
			this.panel1.Dock = DockStyle.Bottom;
			this.panel1.Location = new Point(0, 488);
			this.panel1.Margin = new Padding(4, 4, 4, 4);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(1116, 68);
			this.panel1.TabIndex = 10;
			// 
			// chkHasFlow
			// 
			this.chkHasFlow.AutoSize = true;
			this.chkHasFlow.Location = new Point(32, 44);
			this.chkHasFlow.Margin = new Padding(4, 4, 4, 4);
			this.chkHasFlow.Name = "chkJustOpenUpdateFile";
			this.chkHasFlow.Size = new Size(160, 22);
			this.chkHasFlow.TabIndex = 22;
			this.chkHasFlow.Text = "仅打开更新文件";
			this.chkHasFlow.UseVisualStyleBackColor = true;
			this.chkHasFlow.Visible = false;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new Point(926, 16);
			this.btnCancel.Margin = new Padding(4, 4, 4, 4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(112, 39);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "取消";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// btnFinish
			// 
			this.btnFinish.Location = new Point(711, 16);
			this.btnFinish.Margin = new Padding(4, 4, 4, 4);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new Size(112, 39);
			this.btnFinish.TabIndex = 0;
			this.btnFinish.Text = "完成";
			this.btnFinish.UseVisualStyleBackColor = true;
			this.btnFinish.Click += new EventHandler(this.btnFinish_Click);
			// 
			// chkCreateFlow
			// 
			this.chkCreateFlow.AutoSize = true;
			this.chkCreateFlow.Location = new Point(32, 21);
			this.chkCreateFlow.Margin = new Padding(4, 4, 4, 4);
			this.chkCreateFlow.Name = "chkCreateFlow";
			this.chkCreateFlow.Size = new Size(106, 22);
			this.chkCreateFlow.TabIndex = 3;
			this.chkCreateFlow.Text = "创建工作流程";
			this.chkCreateFlow.UseVisualStyleBackColor = true;
			this.chkCreateFlow.CheckedChanged += new EventHandler(this.chkCreateWorkFlow_CheckedChanged);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Dock = DockStyle.Fill;
			this.tabControl1.Location = new Point(0, 0);
			this.tabControl1.Margin = new Padding(4, 4, 4, 4);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new Size(1116, 488);
			this.tabControl1.TabIndex = 11;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.btnSameFileName);
			this.tabPage1.Controls.Add(this.btnMenualMatch);
			this.tabPage1.Controls.Add(this.btnMatchFileName);
			this.tabPage1.Controls.Add(this.treeView3);
			this.tabPage1.Controls.Add(this.treeView1);
			this.tabPage1.Location = new Point(4, 28);
			this.tabPage1.Margin = new Padding(4, 4, 4, 4);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new Padding(4, 4, 4, 4);
			this.tabPage1.Size = new Size(1108, 456);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "文件匹配";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// btnSameFileName
			// 
			this.btnSameFileName.Location = new Point(487, 118);
			this.btnSameFileName.Margin = new Padding(4, 4, 4, 4);
			this.btnSameFileName.Name = "btnSameFileName";
			this.btnSameFileName.Size = new Size(130, 39);
			this.btnSameFileName.TabIndex = 0;
			this.btnSameFileName.Text = "文件名相同匹配";
			this.btnSameFileName.UseVisualStyleBackColor = true;
			this.btnSameFileName.Click += new EventHandler(this.SameFileNameMatch);
			// 
			// btnMenualMatch
			// 
			this.btnMenualMatch.Location = new Point(487, 294);
			this.btnMenualMatch.Margin = new Padding(4, 4, 4, 4);
			this.btnMenualMatch.Name = "btnMenualMatch";
			this.btnMenualMatch.Size = new Size(130, 39);
			this.btnMenualMatch.TabIndex = 2;
			this.btnMenualMatch.Text = "手动匹配关系";
			this.btnMenualMatch.UseVisualStyleBackColor = true;
			this.btnMenualMatch.Click += new EventHandler(this.MenualceFileName_Click);
			// 
			// btnMatchFileName
			// 
			this.btnMatchFileName.Location = new Point(487, 206);
			this.btnMatchFileName.Margin = new Padding(4, 4, 4, 4);
			this.btnMatchFileName.Name = "btnMatchFileName";
			this.btnMatchFileName.Size = new Size(130, 39);
			this.btnMatchFileName.TabIndex = 1;
			this.btnMatchFileName.Text = "主题名前缀匹配";
			this.btnMatchFileName.UseVisualStyleBackColor = true;
			this.btnMatchFileName.Click += new EventHandler(this.MainFileNamePrefixMatch);
			// 
			// treeView3
			// 
			this.treeView3.CheckBoxes = true;
			this.treeView3.Location = new Point(639, 9);
			this.treeView3.Margin = new Padding(4, 4, 4, 4);
			this.treeView3.Name = "linkFileTree";
			this.treeView3.Size = new Size(448, 432);
			this.treeView3.TabIndex = 4;
			// 
			// treeView1
			// 
			this.treeView1.CheckBoxes = true;
			this.treeView1.Location = new Point(15, 9);
			this.treeView1.Margin = new Padding(4, 4, 4, 4);
			this.treeView1.Name = "catalogFileTree";
			this.treeView1.Size = new Size(448, 432);
			this.treeView1.TabIndex = 1;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.dataGridView1);
			this.tabPage2.Controls.Add(this.panel2);
			this.tabPage2.Location = new Point(4, 28);
			this.tabPage2.Margin = new Padding(4, 4, 4, 4);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new Padding(4, 4, 4, 4);
			this.tabPage2.Size = new Size(1108, 457);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "关联关系";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.focusinstanceName,
            this.sopName,
            this.matchrel});
			this.dataGridView1.Dock = DockStyle.Fill;
			this.dataGridView1.Location = new Point(4, 56);
			this.dataGridView1.Margin = new Padding(4, 4, 4, 4);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersWidth = 62;
			this.dataGridView1.RowTemplate.Height = 23;
			this.dataGridView1.Size = new Size(1100, 397);
			this.dataGridView1.TabIndex = 0;
			// 
			// focusinstanceName
			// 
			this.focusinstanceName.DataPropertyName = "catalogFilePath";
			this.focusinstanceName.HeaderText = "目录文件";
			this.focusinstanceName.MinimumWidth = 8;
			this.focusinstanceName.Name = "focusinstanceName";
			this.focusinstanceName.ReadOnly = true;
			this.focusinstanceName.Width = 240;
			// 
			// sopName
			// 
			this.sopName.DataPropertyName = "linkedFilePath";
			this.sopName.HeaderText = "链接文件";
			this.sopName.MinimumWidth = 8;
			this.sopName.Name = "sopName";
			this.sopName.ReadOnly = true;
			this.sopName.Width = 240;
			// 
			// matchrel
			// 
			this.matchrel.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.matchrel.DataPropertyName = "matchrelation";
			this.matchrel.HeaderText = "关联关系";
			this.matchrel.MinimumWidth = 8;
			this.matchrel.Name = "matchrel";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.btnMatchDel);
			this.panel2.Dock = DockStyle.Top;
			this.panel2.Location = new Point(4, 4);
			this.panel2.Margin = new Padding(4, 4, 4, 4);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(1100, 52);
			this.panel2.TabIndex = 1;
			// 
			// btnMatchDel
			// 
			this.btnMatchDel.Location = new Point(21, 9);
			this.btnMatchDel.Margin = new Padding(4, 4, 4, 4);
			this.btnMatchDel.Name = "btnMatchDel";
			this.btnMatchDel.Size = new Size(112, 34);
			this.btnMatchDel.TabIndex = 0;
			this.btnMatchDel.Text = "删除";
			this.btnMatchDel.UseVisualStyleBackColor = true;
			this.btnMatchDel.Click += new EventHandler(this.btnMatchDel_Click);
			// 
			// FrmMatchPlotFiles
			// 
			this.AutoScaleDimensions = new SizeF(9F, 18F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(1116, 556);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new Padding(6, 6, 6, 6);
			this.MaximizeBox = false;
			this.Name = "FrmMatchPlotFiles";
			this.Text = "政务上传(文件匹配)";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			((ISupportInitialize)(this.dataGridView1)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
