/*
 * Builds and queries the design panel's catalog tree. AddWfFileNode inserts one file row as a
 * node, optionally under a folder node named after the file's local directory. Root lookups start
 * from GetRootNodes and then filter by the catalog type in each node's DesignNodeTag, or by
 * finding a root's text as a backslash-delimited segment of a path. The Is*AreaFile checks, path
 * mappers and locate/update menu builders rest on those lookups. CheckCatalogAndFileMenuPermision
 * rebuilds the shared file or catalog menu through ProjectMenu, and the ownership checks compare
 * UserID with the node's catalog or file row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace SYNEVAN.FenraDex.Forms
{
	/// <summary>
	///     设计项目模块界面
	/// </summary>
	public partial class BIMDesignPanel : UserControl
	{
		/// <summary>
		/// The node goes directly under parentNode unless the config value CreateRootPathEnable
		/// equals "true" in any case and the row has a LocalFilePath column. In that case it goes
		/// under a folder node named after the last directory of that path, so "D:\a\Plans\x.dwg"
		/// gives folder "Plans".
		/// </summary>
		private void AddWfFileNode(TreeNode parentNode, DataRow wfFileRow)
		{
			TreeNode treeNode = parentNode;
			string text = wfFileRow["wffilename"].ToString();
			string fileImageKey = BIMHelper.GetFileImageKey(text);
			// The icon key is registered in the tree's ImageList before any node refers to it.
			BIMHelper.AppendIconWhenNoExist(CatalogTreeView.ImageList, fileImageKey);
			DesignNodeTag designNodeTag = parentNode.Tag as DesignNodeTag;
			string bIMValue = BIMConfig.GetBIMValue("CreateRootPathEnable");
			if (string.Equals(bIMValue, "true", StringComparison.OrdinalIgnoreCase) &&
			    wfFileRow.Table.Columns.Contains("LocalFilePath"))
			{
				string text2 = wfFileRow["LocalFilePath"].ToString();
				if (!string.IsNullOrEmpty(text2))
				{
					string fileName = Path.GetFileName(Path.GetDirectoryName(text2));
					if (!string.IsNullOrEmpty(fileName))
					{
						// Find matches on Name and searches only direct children, which is why the
						// new folder's Name is set to its text; a second file from the same
						// directory reuses the folder.
						TreeNode[] array = parentNode.Nodes.Find(fileName, false);
						if (array.Length != 0)
						{
							treeNode = array[0];
						}
						else
						{
							// Each new folder gets its own dj instance, so its two menu handlers
							// keep their own folder node and menu texts.
							var folderContext = new dj();
							folderContext.folderNode = new TreeNode();
							folderContext.folderNode.Text = fileName;
							folderContext.folderNode.Name = fileName;
							folderContext.folderNode.ImageKey = "folder";
							parentNode.Nodes.Add(folderContext.folderNode);
							treeNode = folderContext.folderNode;
							folderContext.appendText = "将图纸文件追加到当前目录";
							folderContext.updateWfFileText = "将图纸文件更新到当前目录";
							// The folder gets a context menu only when
							// BIMHelper.CheckWfFileAppendable approves parentNode; otherwise it
							// has none.
							bool treeRootFilesAppendable = BIMHelper.CheckWfFileAppendable(parentNode);
							if (treeRootFilesAppendable)
							{
								folderContext.folderNode.ContextMenuStrip = new ContextMenuStrip();
								folderContext.folderNode.ContextMenuStrip.Items.Add(folderContext.appendText).Click +=
									folderContext.dki;
								folderContext.folderNode.ContextMenuStrip.Items.Add(folderContext.updateWfFileText).Click +=
									folderContext.dkj;
							}
						}
					}
				}
			}

			var treeNode2 = new TreeNode();
			treeNode2.Text = text;
			treeNode2.ImageKey = fileImageKey;
			// Using the same key for the selected image keeps the icon unchanged when the node is
			// selected.
			treeNode2.SelectedImageKey = treeNode2.ImageKey;
			treeNode2.ContextMenuStrip = WfFileContextMenu;
			// The source row is kept on the tag as WFFileDataRow, so later code can reach the row
			// from the node.
			var designNodeTag2 = new DesignNodeTag(treeNode2);
			designNodeTag2.WFFileDataRow = wfFileRow;
			treeNode2.Tag = designNodeTag2;
			treeNode.Nodes.Add(treeNode2);
			// The modify-verify status is set only when the column exists, its value is non-empty,
			// and DataUtility.GetFileRow finds a row for that ID.
			if (wfFileRow.Table.Columns.Contains("ModifyVerifyDataID") && wfFileRow["ModifyVerifyDataID"].ToString().Length > 0)
			{
				DataRow fileRow = DataUtility.GetFileRow(Convert.ToInt32(wfFileRow["ModifyVerifyDataID"]));
				if (fileRow != null)
				{
					BIMHelper.SetModifyVerifyStatus(treeNode2, fileRow);
				}
			}
		}

		private void RefreshDesignView()
		{
		}

		/// <summary>
		/// The null checks allow a call before either shared menu has been created, and only a menu
		/// that is showing is hidden.
		/// </summary>
		private void HideContextMenus()
		{
			if (FileContextMenu != null && FileContextMenu.Visible)
			{
				FileContextMenu.Hide();
			}

			if (CatalogNodeContextMenu != null && CatalogNodeContextMenu.Visible)
			{
				CatalogNodeContextMenu.Hide();
			}
		}

		private void AppendCatalogExtraMenuItems(TreeNode catalogNode)
		{
			// No extra catalog items are added while there is no shortcut root.
			if (m_ShortcutNode == null)
			{
				return;
			}
			// The "keep latest" item goes on the m_ShortcutNode root or on catalogs that have a shortcut;
			// every other catalog node gets "delete all" instead.
			TreeNode rootNode = GetRootNode(catalogNode, false);
			if (rootNode == m_ShortcutNode || GetWfShortcutNode1(catalogNode) != null)
			{
				const string key = "KeepLatestVersion";
				// CatalogNodeContextMenu is shared across nodes, so the item is keyed by name and added only once;
				// its text and Enabled state come from the first node that triggered it.
				if (!CatalogNodeContextMenu.Items.ContainsKey(key))
				{
					CatalogNodeContextMenu.Items.Add(new ToolStripSeparator());
					mmiKeepLatest = new ToolStripMenuItem();
					mmiKeepLatest.Name = key;
					mmiKeepLatest.Text = rootNode == m_ShortcutNode ? "保留所有最新版本图纸(&K)" : "保留所有更新的图纸(&K)";
					mmiKeepLatest.Click += mmiKeepLatest_Click;
					CatalogNodeContextMenu.Items.Add(mmiKeepLatest);
					CatalogNodeContextMenu.Items.Add("删除快捷方式", null, mmiDeleteShortcut_Click).Tag = CommandItems.Tag.DeleteShortcut;
					// Enabled is fixed when the item is first created: it is enabled only if that
					// first node has a parent.
					mmiKeepLatest.Enabled = catalogNode.Parent != null;
				}
			}
			else
			{
				if (catalogNode.Parent != null)
				{
					const string key2 = "AllDelete";
					if (!CatalogNodeContextMenu.Items.ContainsKey(key2))
					{
						// A separator goes before the delete item unless the menu is empty or its
						// last item's text already contains "AllDelete".
						int num = CatalogNodeContextMenu.Items.Count - 1;
						if (CatalogNodeContextMenu.Items.Count != 0 && !CatalogNodeContextMenu.Items[num].Text.Contains("AllDelete"))
						{
							CatalogNodeContextMenu.Items.Add(new ToolStripSeparator());
						}

						mmiDeleteAll = new ToolStripMenuItem();
						mmiDeleteAll.Name = key2;
						mmiDeleteAll.Text = "删除所有图纸(&A)";
						mmiDeleteAll.Click += mmiDeleteAll_Click;
						CatalogNodeContextMenu.Items.Add(mmiDeleteAll);
						CatalogNodeContextMenu.Items.Add("添加快捷方式", null, mmiAddShortcut_Click);
						mmiDeleteAll.Enabled = catalogNode.Parent != null && !(rootNode == m_ShortcutNode);
					}
				}
			}
		}

		/// <summary>
		/// Returns true when the built root's text followed by a backslash appears anywhere in
		/// filePath as a substring. The other Is*AreaFile checks do the same with their own roots;
		/// every one returns false when its root is absent.
		/// </summary>
		public bool IsBuiltAreaFile(string filePath)
		{
			TreeNode builtRootNode = GetBuiltRootNode();
			if (builtRootNode == null)
			{
				return false;
			}

			return filePath.Contains(BIMHelper.GetText(builtRootNode) + "\\");
		}

		public bool IsPlotAreaFile(string filePath)
		{
			// Unlike the other checks, this first takes the root matched by segment in
			// GetRootNode(string) and keeps it only if its catalog type is 9, then applies the
			// same substring test.
			TreeNode plotPrintTypeNode = GetPlotPrintTypeNode(filePath);
			if (plotPrintTypeNode == null)
			{
				return false;
			}

			return filePath.Contains(BIMHelper.GetText(plotPrintTypeNode) + "\\");
		}

		public bool IsWorkAreaFile(string filePath)
		{
			TreeNode workAreaRootNode = GetWorkAreaRootNode();
			if (workAreaRootNode == null)
			{
				return false;
			}

			return filePath.Contains(BIMHelper.GetText(workAreaRootNode) + "\\");
		}

		public bool IsCheckAreaFile(string filePath)
		{
			TreeNode checkAreaRootNode = GetCheckAreaRootNode();
			if (checkAreaRootNode == null)
			{
				return false;
			}

			return filePath.Contains(BIMHelper.GetText(checkAreaRootNode) + "\\");
		}

		public bool IsXrefAreaFile(string filePath)
		{
			TreeNode xRefRootNode = GetXRefRootNode();
			if (xRefRootNode == null)
			{
				return false;
			}

			return filePath.Contains(BIMHelper.GetText(xRefRootNode) + "\\");
		}

		public bool IsWfTaskFile(string filePath)
		{
			return BIMHelper.IsWfTaskFile(filePath);
		}

		/// <summary>
		/// Finds the root above fileNode and returns GetFilePath of that root.
		/// </summary>
		public string GetWorkAreaPath(TreeNode fileNode)
		{
			TreeNode workAreaRootNode = GetWorkAreaRootNode(fileNode);
			return GetFilePath(workAreaRootNode);
		}

		/// <summary>
		/// Returns the first root of catalog type 8, or null if none exists. The plot, xref, check
		/// and work lookups below follow the same pattern with types 9, 1, 4 and 2.
		/// </summary>
		public TreeNode GetBuiltRootNode()
		{
			List<TreeNode> rootNode = GetRootNode(8);
			return (rootNode.Count > 0) ? rootNode[0] : null;
		}

		public TreeNode GetPlotRootNode()
		{
			List<TreeNode> rootNode = GetRootNode(9);
			return (rootNode.Count > 0) ? rootNode[0] : null;
		}

		public TreeNode GetPlotPrintTypeNode(TreeNode fileNode)
		{
			// The node's FullPath is used as the path string for the segment match.
			return GetPlotPrintTypeNode(fileNode.FullPath);
		}

		public TreeNode GetPlotPrintTypeNode(string filePath)
		{
			TreeNode rootNode = GetRootNode(filePath);
			if (rootNode == null)
			{
				return null;
			}

			var designNodeTag = rootNode.Tag as DesignNodeTag;
			if (designNodeTag != null)
			{
				if (designNodeTag.GetCatalogType() == 9)
				{
					return rootNode;
				}
			}

			return null;
		}

		public TreeNode GetXRefRootNode()
		{
			List<TreeNode> rootNode = GetRootNode(1);
			return (rootNode.Count > 0) ? rootNode[0] : null;
		}

		/// <summary>
		/// Alias of GetCheckAreaRootNode; GetWorkRootNode below is likewise an alias of
		/// GetWorkAreaRootNode.
		/// </summary>
		public TreeNode GetCheckRootNode()
		{
			return GetCheckAreaRootNode();
		}

		public TreeNode GetWorkRootNode()
		{
			return GetWorkAreaRootNode();
		}

		public TreeNode GetCheckAreaRootNode()
		{
			List<TreeNode> rootNode = GetRootNode(4);
			return (rootNode.Count > 0) ? rootNode[0] : null;
		}

		public TreeNode GetWorkAreaRootNode()
		{
			List<TreeNode> rootNode = GetRootNode(2);
			return (rootNode.Count > 0) ? rootNode[0] : null;
		}

		public string GetWorkAreaRootName()
		{
			TreeNode workAreaRootNode = GetWorkAreaRootNode();
			// Returns null rather than throwing when there is no type-2 root.
			return (workAreaRootNode == null) ? null : workAreaRootNode.Text;
		}

		public TreeNode GetWorkAreaRootNode(TreeNode treeNode)
		{
			return GetRootNode(treeNode);
		}

		public TreeNode GetWorkAreaRootNode(string dwgFilePath)
		{
			return GetRootNode(dwgFilePath);
		}

		/// <summary>
		/// Returns the first root, in GetRootNodes order, whose BIMHelper.GetText value appears
		/// wrapped in backslashes, e.g. root "Work" for "C:\prj\Work\a.dwg". Returns null when
		/// nothing matches.
		/// </summary>
		public TreeNode GetRootNode(string dwgFilePath)
		{
			List<TreeNode> rootNodes = GetRootNodes();
			foreach (TreeNode item in rootNodes)
			{
				if (dwgFilePath.Contains("\\" + BIMHelper.GetText(item) + "\\"))
				{
					return item;
				}
			}

			return null;
		}

		/// <summary>
		/// Collects every root whose tag reports the given type. Untagged roots are skipped, and
		/// the result is an empty list, never null, when nothing matches.
		/// </summary>
		public List<TreeNode> GetRootNode(int catalogType)
		{
			var list = new List<TreeNode>();
			List<TreeNode> rootNodes = GetRootNodes();
			foreach (TreeNode item in rootNodes)
			{
				var designNodeTag = item.Tag as DesignNodeTag;
				if (designNodeTag != null && designNodeTag.GetCatalogType() == catalogType)
				{
					list.Add(item);
				}
			}

			return list;
		}

		/// <summary>
		/// Top-level nodes without a DesignNodeTag are ignored. A virtual catalog is replaced by
		/// its direct children, so those children count as roots and the virtual node itself does
		/// not.
		/// </summary>
		public List<TreeNode> GetRootNodes()
		{
			var list = new List<TreeNode>();
			foreach (TreeNode node in CatalogTreeView.Nodes)
			{
				var designNodeTag = node.Tag as DesignNodeTag;
				if (designNodeTag == null)
				{
				}
				else if (designNodeTag.IsVirtualCatalog)
				{
					foreach (TreeNode node2 in node.Nodes)
					{
						list.Add(node2);
					}
				}
				else
				{
					list.Add(node);
				}
			}

			// m_HiddenCheckRoot, m_HiddenPlotRoot and m_HiddenBuiltRoot are included only while HideCheckRootsMenuItem is checked, and m_HiddenXrefRoot only while HideXrefRootMenuItem is
			// checked. The Contains checks keep any of them from being listed twice if they are
			// already in the tree.
			if (HideCheckRootsMenuItem.Checked)
			{
				if (m_HiddenCheckRoot != null && !list.Contains(m_HiddenCheckRoot))
				{
					list.Add(m_HiddenCheckRoot);
				}

				if (m_HiddenPlotRoot != null && !list.Contains(m_HiddenPlotRoot))
				{
					list.Add(m_HiddenPlotRoot);
				}

				if (m_HiddenBuiltRoot != null && !list.Contains(m_HiddenBuiltRoot))
				{
					list.Add(m_HiddenBuiltRoot);
				}
			}

			if (HideXrefRootMenuItem.Checked && m_HiddenXrefRoot != null && !list.Contains(m_HiddenXrefRoot))
			{
				list.Add(m_HiddenXrefRoot);
			}

			return list;
		}

		public bool ExistsRootNode(string filepath)
		{
			foreach (TreeNode rootNode in GetRootNodes())
			{
				// Same segment test as GetRootNode(string), but it compares the node's raw Text
				// instead of BIMHelper.GetText.
				if (filepath.Contains("\\" + rootNode.Text + "\\"))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds a backslash path from node up to the tree top, then swaps the first segment for
		/// the work-area root's text. For example, "Check", "A", "B" gives "Check\A\B\", which
		/// becomes "\A\B" and then "Work\A\B" before BIMHelper.CheckFileFullPath. A work-area root
		/// must exist, since its Text is read without a null check.
		/// </summary>
		public string GetWorkAreaMatchedPath(TreeNode node)
		{
			DesignNodeTag designNodeTag = node.Tag as DesignNodeTag;
			var stringBuilder = new StringBuilder();
			TreeNode treeNode = node;
			while (treeNode != null)
			{
				stringBuilder.Insert(0, "\\");
				string text = BIMHelper.GetText(treeNode);
				if (BIMHelper.IsVirtualNode(treeNode))
				{
					// A virtual node contributes only the text before its first '-'.
					text = text.Split(new[]
					{
						'-'
					})[0];
					// Its parent is passed over: a virtual "X-1" under "P" adds "X", and "P" never
					// appears in the path.
					treeNode = treeNode.Parent;
				}
				stringBuilder.Insert(0, text);
				// Stops when the virtual node had no parent to skip past.
				if (treeNode == null)
				{
					break;
				}
				treeNode = treeNode.Parent;
			}

			string s = stringBuilder.ToString();
			TreeNode workAreaRootNode = GetWorkAreaRootNode();
			string text2 = BIMHelper.CheckFileFullPath(workAreaRootNode.Text +
			                                           s.Substring(s.IndexOf('\\')).TrimEnd('\\'));
			return text2;
		}

		/// <summary>
		/// Same path building as GetWorkAreaMatchedPath, with no virtual-node handling, mapped onto
		/// the check-area root. That root must exist.
		/// </summary>
		public string GetFinishedAreaMatchedPath(TreeNode node)
		{
			var stringBuilder = new StringBuilder();
			TreeNode treeNode = node;
			while (treeNode != null)
			{
				stringBuilder.Insert(0, "\\");
				string text = BIMHelper.GetText(treeNode);
				stringBuilder.Insert(0, text);
				treeNode = treeNode.Parent;
			}

			string s = stringBuilder.ToString();
			TreeNode checkAreaRootNode = GetCheckAreaRootNode();
			string text2 = BIMHelper.CheckFileFullPath(checkAreaRootNode.Text +
			                                           s.Substring(s.IndexOf('\\')).TrimEnd('\\'));
			return text2;
		}

		private string GetMappedFilePath(DataRow fileRow)
		{
			// Inserts ProjectRootPath, trimmed and given one trailing backslash, into
			// localfilepath at the index equal to LocalRootPath's length. For example,
			// "C:\L\a.dwg" with LocalRootPath "C:\L\" (length 5) and ProjectRootPath "P" gives
			// "C:\L\P\a.dwg".
			string value = fileRow["localfilepath"].ToString().Insert(fileRow["LocalRootPath"].ToString().Length,
				fileRow["ProjectRootPath"].ToString().TrimEnd('\\') + "\\");
			return value;
		}

		/// <summary>
		/// Returns true only when it adds the item. Nothing is added in share-disk mode 2, for a
		/// root node, for a root without a tag, for roots of types other than 1 or 4, or when there
		/// is no work-area root.
		/// </summary>
		private bool AddUpdateToWorkAreaMenuItem(TreeNode node, List<ToolStripMenuItem> items)
		{
			if (BIMHelper.IsShareDiskMode2)
			{
				return false;
			}

			TreeNode rootNode = GetRootNode(node);
			var designNodeTag = rootNode.Tag as DesignNodeTag;
			bool isSourceArea;
			if (node.Parent == null || designNodeTag == null)
			{
				isSourceArea = false;
			}
			else if (designNodeTag.GetCatalogType() == 1)
			{
				isSourceArea = true;
			}
			else
			{
				isSourceArea = designNodeTag.GetCatalogType() == 4;
			}

			if (isSourceArea)
			{
				TreeNode workAreaRootNode = GetWorkAreaRootNode();
				if (workAreaRootNode != null)
				{
					var toolStripMenuItem = new ToolStripMenuItem();
					toolStripMenuItem.Text = "更新为当前项目设计图纸(CAD底图替换) - " + workAreaRootNode.Text;
					// The handler captures node, so the click later locates that node's linked
					// file.
					toolStripMenuItem.Click += delegate { LocateWorkAreaFile(node); };
					items.Add(toolStripMenuItem);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A null node is ignored; otherwise its parents are handled by SelectedParentNodes, and
		/// then the node is selected and its tree focused.
		/// </summary>
		public void ExpandTreeNode(TreeNode node)
		{
			if (node == null)
			{
				return;
			}

			SelectedParentNodes(node);
			node.TreeView.SelectedNode = node;
			node.TreeView.Focus();
		}

		/// <summary>
		/// Under a type-1 root it follows the file row's XrefDataID. Under a type-4 root it follows
		/// CheckDataID, or DataUtility.GetLinkFileID when CheckDataID is DBNull. Under any other
		/// root it returns silently. The message names the first type-2 root, so one must exist
		/// when the message is shown.
		/// </summary>
		public void LocateWorkAreaFile(TreeNode node)
		{
			int num = 0;
			DataRow dataRow = null;
			TreeNode treeNode = GetRootNode(node);
			List<TreeNode> rootNode = GetRootNode(2);
			var designNodeTag = treeNode.Tag as DesignNodeTag;
			var designNodeTag2 = node.Tag as DesignNodeTag;
			DataRow fileRow = DataUtility.GetFileRow(designNodeTag2.GetFileID());
			if (designNodeTag.GetCatalogType() == 1)
			{
				// When XrefDataID is DBNull, dataRow stays null and the "not found" message is
				// shown.
				if (fileRow["XrefDataID"] != DBNull.Value)
				{
					num = Convert.ToInt32(fileRow["XrefDataID"]);
					dataRow = DataUtility.GetFileRow(num);
				}
			}
			else if (designNodeTag.GetCatalogType() == 4)
			{
				if (fileRow["CheckDataID"] == DBNull.Value)
				{
					num = DataUtility.GetLinkFileID(designNodeTag2.GetFileID());
				}
				else
				{
					num = Convert.ToInt32(fileRow["CheckDataID"]);
				}

				dataRow = DataUtility.GetFileRow(num);
			}
			else
			{
				return;
			}

			if (dataRow == null)
			{
				BIMHelper.ShowMessage(rootNode[0].Text + "  中不存在对应的文件图纸。");
				return;
			}

			// The linked row's filepath is resolved to a tree node and revealed.
			TreeNode treeNodeByPath = GetTreeNodeByPath(dataRow["filepath"].ToString(), true);
			ExpandTreeNode(treeNodeByPath);
		}

		/// <summary>
		/// Does nothing when the target type has no root. Zero linked rows shows a message, one row
		/// is used directly, and several rows open FrmSelectFiles2 for a choice. Cancelling that
		/// dialog leads to the same message.
		/// </summary>
		public void LocateCheckOrXrefAreaFile(TreeNode node, int to_CatalogType)
		{
			List<TreeNode> rootNode = GetRootNode(to_CatalogType);
			if (rootNode.Count == 0)
			{
				return;
			}

			DataRow dataRow = null;
			var designNodeTag = node.Tag as DesignNodeTag;
			DataSet workFileToFiles = DataUtility.GetWorkFileToFiles(designNodeTag.GetFileID(), to_CatalogType);
			if (workFileToFiles.Tables[0].Rows.Count == 0)
			{
				BIMHelper.ShowMessage(rootNode[0].Text + "  中不存在对应文件图纸。");
				return;
			}

			if (workFileToFiles.Tables[0].Rows.Count == 1)
			{
				dataRow = workFileToFiles.Tables[0].Rows[0];
			}
			else
			{
				using (var frmSelectFiles = new FrmSelectFiles2(workFileToFiles, "同一图纸匹配了多个文件"))
				{
					if (frmSelectFiles.ShowDialog() == DialogResult.OK)
					{
						dataRow = frmSelectFiles.GetSelectRow();
					}
				}
			}

			if (dataRow == null)
			{
				BIMHelper.ShowMessage(rootNode[0].Text + "  中不存在对应文件图纸。");
				return;
			}

			TreeNode treeNodeByPath = GetTreeNodeByPath(dataRow["filepath"].ToString(), true);
			ExpandTreeNode(treeNodeByPath);
		}

		/// <summary>
		/// Applies only to non-root nodes inside a type-2 root, adding up to two items that target
		/// the type-1 and type-4 roots. It returns true for such nodes even when neither target
		/// root exists and no item was added.
		/// </summary>
		private bool AddUpdateFromSourceAreaMenuItems(TreeNode node, List<ToolStripMenuItem> items)
		{
			if (BIMHelper.IsShareDiskMode2)
			{
				return false;
			}

			TreeNode rootNode = GetRootNode(node);
			var designNodeTag = node.Tag as DesignNodeTag;
			var designNodeTag2 = rootNode.Tag as DesignNodeTag;
			if (node.Parent != null && designNodeTag2 != null && designNodeTag2.GetCatalogType() == 2)
			{
				List<TreeNode> list = GetRootNode(1);
				List<TreeNode> rootNode2 = GetRootNode(4);
				if (list.Count > 0)
				{
					var toolStripMenuItem = new ToolStripMenuItem();
					toolStripMenuItem.Text = "更新为" + list[0].Text;
					toolStripMenuItem.Click += delegate { LocateCheckOrXrefAreaFile(node, 1); };
					items.Add(toolStripMenuItem);
				}

				if (rootNode2.Count > 0)
				{
					var toolStripMenuItem2 = new ToolStripMenuItem();
					toolStripMenuItem2.Text = "更新为" + rootNode2[0].Text;
					toolStripMenuItem2.Click += delegate { LocateCheckOrXrefAreaFile(node, 4); };
					items.Add(toolStripMenuItem2);
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// The branch is chosen by which shared menu the selected node uses. Multi-tab nodes get
		/// the multi-tab builders, and the extra catalog items are appended only for ordinary
		/// catalogs. Exceptions are logged and shown, so a menu-building failure does not
		/// propagate.
		/// </summary>
		internal void CheckCatalogAndFileMenuPermision()
		{
			try
			{
				TreeNode selectedNode = CatalogTreeView.SelectedNode;
				if (selectedNode == null || selectedNode.Tag == null)
				{
					return;
				}

				string wizardID = null;
				var designNodeTag = selectedNode.Tag as DesignNodeTag;
				string prjGuid = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
				if (selectedNode.ContextMenuStrip == FileContextMenu)
				{
					var designNodeTag2 = selectedNode.Parent.Tag as DesignNodeTag;
					if (CheckIsMultiTabNode(selectedNode))
					{
						ProjectMenu.CreateMultiTabFileMenus(selectedNode, FileContextMenu, prjGuid,
							designNodeTag.GetCatalogID(), designNodeTag.GetFileID(), ref wizardID);
					}
					else
					{
						ProjectMenu.CreateProjectFileMenus(selectedNode, FileContextMenu, prjGuid,
							designNodeTag.GetCatalogID(), designNodeTag.GetFileID(), ref wizardID);
					}
				}
				else if (selectedNode.ContextMenuStrip == CatalogNodeContextMenu)
				{
					if (CheckIsMultiTabNode(selectedNode))
					{
						ProjectMenu.CreateMultiTabCatalogMenus(selectedNode, CatalogNodeContextMenu, prjGuid,
							designNodeTag.GetCatalogID(), ref wizardID);
					}
					else
					{
						ProjectMenu.CreateProjectCatalogMenus(selectedNode, CatalogNodeContextMenu, prjGuid,
							designNodeTag.GetCatalogID(), ref wizardID);
						AppendCatalogExtraMenuItems(selectedNode);
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				BIMHelper.ShowMessage("在创建菜单时出错! " + ex.Message);
			}
		}

		/// <summary>
		/// When both rows are set, the file row wins because it is checked second. At least one row
		/// must be set, since the chosen row is read without a null check.
		/// </summary>
		public bool CheckCurrentUserIsOwner(TreeNode fileOrCatalogNode)
		{
			var designNodeTag = fileOrCatalogNode.Tag as DesignNodeTag;
			DataRow dataRow = null;
			if (designNodeTag.CatalogDataRow != null)
			{
				dataRow = designNodeTag.CatalogDataRow;
			}

			if (designNodeTag.FileDataRow != null)
			{
				dataRow = designNodeTag.FileDataRow;
			}

			return IsCreatedByCurrentUser(dataRow);
		}

		/// <summary>
		/// Matches on CreateUID when that column exists. When that fails or the column is absent,
		/// it compares with the uid column, which must then exist.
		/// </summary>
		private bool IsCreatedByCurrentUser(DataRow dataRow)
		{
			string uid = UserID;
			bool flag = false;
			bool flag2 = false;
			if (dataRow.Table.Columns.Contains("CreateUID"))
			{
				flag = uid.ToString() == dataRow["CreateUID"].ToString();
			}

			if (!flag)
			{
				flag2 = uid.ToString() == dataRow["uid"].ToString();
			}

			return flag || flag2;
		}

		/// <summary>
		/// Returns FileCatalogID from the file row if present, else from the catalog row; null when
		/// there is no tag and no row.
		/// </summary>
		public string GetCatalogID(TreeNode treeNode)
		{
			var designNodeTag = treeNode.Tag as DesignNodeTag;
			DataRow dataRow = null;
			if (designNodeTag != null && designNodeTag.CatalogDataRow != null)
			{
				dataRow = designNodeTag.CatalogDataRow;
			}

			if (designNodeTag != null && designNodeTag.FileDataRow != null)
			{
				dataRow = designNodeTag.FileDataRow;
			}

			return (dataRow == null) ? null : dataRow["FileCatalogID"].ToString();
		}

		/// <summary>
		/// Returns -1 when the node has no tag or no file row.
		/// </summary>
		public int GetFileID(TreeNode treeNode)
		{
			int result = -1;
			var designNodeTag = treeNode.Tag as DesignNodeTag;
			if (designNodeTag != null && designNodeTag.FileDataRow != null)
			{
				result = designNodeTag.GetFileID();
			}

			return result;
		}

		public bool CheckCurrentUserIsProjectOwner(TreeNode fileOrCatalogNode)
		{
			var designNodeTag = fileOrCatalogNode.Tag as DesignNodeTag;
			DataRow dataRow = null;
			if (designNodeTag.CatalogDataRow != null)
			{
				dataRow = designNodeTag.CatalogDataRow;
			}

			if (designNodeTag.FileDataRow != null)
			{
				dataRow = designNodeTag.FileDataRow;
			}

			return IsCurrentUserProjectOwner(dataRow);
		}

		/// <summary>
		/// A null owner set shows DataUtility's message and returns false. Otherwise it returns
		/// true as soon as any owner row's uid equals UserID.
		/// </summary>
		private bool IsCurrentUserProjectOwner(DataRow dataRow)
		{
			string message = null;
			string prjGuid = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
			DataSet dwgProjectOwner = DataUtility.GetDwgProjectOwner(prjGuid, UserID, BizGuid, dataRow, ref message);
			if (dwgProjectOwner == null)
			{
				BIMHelper.ShowMessage("无法获取项目负责人。 \n" + message);

				return false;
			}

			string uid = UserID;
			foreach (DataRow row in dwgProjectOwner.Tables[0].Rows)
			{
				if (uid.ToString() == row["uid"].ToString())
				{
					return true;
				}
			}

			return false;
		}

		private void RefreshCatalogViewMenu()
		{
			TreeNode selectedNode = CatalogTreeView.SelectedNode;
			if (selectedNode == null)
			{
				return;
			}

			ContextMenuStrip contextMenuStrip = selectedNode.ContextMenuStrip;
			// Only the ArchiveEntityContextMenu menu is refreshed. Every item is reset to visible and enabled first, so
			// no state left from a previous node carries over, and then only AddDataMenuItem is restricted, by
			// add permission.
			if (contextMenuStrip != ArchiveEntityContextMenu)
			{
				return;
			}

			foreach (ToolStripItem item in ArchiveEntityContextMenu.Items)
			{
				item.Visible = true;
				item.Enabled = true;
			}

			var designNodeTag = selectedNode.Tag as DesignNodeTag;
			// The selected node's tag must carry a ViewPermission here, since its AddEnabled is
			// read directly.
			PermissionInfo viewPermission = designNodeTag.ViewPermission;
			AddDataMenuItem.Enabled = viewPermission.AddEnabled;
		}
			//“保留所有最新图纸”“删除所有图纸”
		private void mmiKeepLatest_Click(object sender, EventArgs e)
		{
			// Both handlers run a ProjectMenu command on the selected node of the tree that raised
			// the menu, found through GetSourceTreeView(sender), not necessarily CatalogTreeView.
			ProjectMenu.ExecuteCmd(sender as ToolStripItem, "CatalogGetLatest", GetSourceTreeView(sender).SelectedNode);
		}

		private void mmiDeleteAll_Click(object sender, EventArgs e)
		{
			ProjectMenu.ExecuteCmd(sender as ToolStripItem, "BatchDeleteFile", GetSourceTreeView(sender).SelectedNode);
		}

		/// <summary>
		/// 作业文件夹节点的菜单：把图纸文件追加/更新到该文件夹
		/// </summary>
		private class dj
		{
			/// <summary>
			/// AddWfFileNode sets these before attaching dki and dkj, so the handlers always see
			/// the folder node and the texts shown on their menu items.
			/// </summary>
			public TreeNode folderNode;
			public string appendText;
			public string updateWfFileText;

			/// <summary>
			/// dki passes true and dkj passes false to BIMHelper.UpdateWfTaskFiles. Each uses its
			/// own menu text both to build the BIMFile and as the label argument.
			/// </summary>
			public void dki(object sender, EventArgs e)
			{
				BIMHelper.UpdateWfTaskFiles(new BIMFile(appendText), appendText, folderNode, true);
			}

			public void dkj(object sender, EventArgs e)
			{
				BIMHelper.UpdateWfTaskFiles(new BIMFile(updateWfFileText), updateWfFileText, folderNode, false);
			}
		}
	}
}
