using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using SYNEVAN.FenraDex.Plugins;
using SYNEVAN.CommonUtility.Plugins;
using SYNEVAN.CommonUtility.Plugins.CommonUtility.Forms;

namespace SYNEVAN.FenraDex.Forms
{
	public partial class BIMDesignPanel : UserControl
	{
		#region 目录页函数

		//快捷方式
		private void AddToMyDesign(TreeNode node)
		{

			DesignNodeTag tag = node.Tag as DesignNodeTag;
			int catalogID = tag.GetCatalogID();

			string selfUserID = WebService.s_UserID;
			string prj_guid = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
			string errMsg = null;

			FrmInput frm = new FrmInput();
			frm.Text = "输入快捷方式名称";
			frm.Input.Text = tag.CatalogDataRow["Catalog_Name"].ToString();

			// The shortcut is saved while the dialog closes, so a Cancel close adds nothing. The
			// name typed by the user becomes the shortcut name.
			frm.FormClosing += (ss, ee) =>
			   {
				   if (frm.DialogResult == DialogResult.OK)
				   {
					   bool isSuccess = DataUtility.AddToShortcut(selfUserID, catalogID, frm.Input.Text, out errMsg);
					   if (isSuccess)
					   {
						   TreeNode result = this.GetMyLinkTreeNode(tag.CatalogDataRow);

						  
						   if (result != null)
						   {
							   // The tree text shows the name plus the catalog full code without
							   // trailing backslashes. For example, "Beams" with "A\B\" is shown
							   // as "Beams  [A\B]".
							   result.Text = frm.Input.Text + "  [" + tag.CatalogDataRow["Catalog_FullCode"].ToString().TrimEnd('\\') + "]";
							   CatalogTreeView.Nodes.Add(result);
							   CatalogTreeView.Expand();
						   }

					   }
					   else
					   {
						   BIMHelper.ShowMessage("添加快捷方式失败，原因是:" + errMsg);
					   }
				   }

			   };


			frm.ShowDialog();

		}

		#endregion

		#region 作业模块函数

		//输入：要定位的文件节点
		//输出：目标文件节点
		TreeNode WfFileLocateTo(TreeNode sourceFileNode, string wfFileLocateToDesignShowCheckItems, bool isShowQuestion = true, bool isOpenFileWhileNoESubmits = false)
		{
			//1.确定目标文件节点
			string wfFileLocateToDesignShow = wfFileLocateToDesignShowCheckItems.Split('&')[0];
			TreeNode wfFileNode = sourceFileNode;
			if (wfFileLocateToDesignShow == "选中文件")
			{
				return wfFileNode;
			}
			if (wfFileLocateToDesignShow == "作业目录")
			{
				wfFileNode = this.GetDirectoryTreeNode(sourceFileNode);
			}
			else if (wfFileLocateToDesignShow == "成果目录")
			{
				wfFileNode = GetWfTargetTreeNode(sourceFileNode);
			}

			// The lookup helpers return null when no directory or result node matches, and the
			// caller gets null as well.
			if (wfFileNode == null)
			{
				return null;
			}
			TreeNode waNode = wfFileNode.Parent;
			DesignNodeTag waTag = waNode.Tag as DesignNodeTag;
			// When the wa node's parent is a file node, the file is turned into a directory node
			// under its parent directory, with its children copied. The method then returns early
			// on this branch.
			if (waTag.GetNodeType() == NodeTags.FileNodeName)
			{
				TreeNode parentDirectoryNode = GetFileParentDirectoryTreeNode(waNode);
				if (parentDirectoryNode == null)
					return null;

				//文件节点转为目录节点，,“我的任务”中将文件转为目录
				TreeNode childNode = CreateWorkNodeImage(parentDirectoryNode, BIMHelper.GetDirectoryRow(), NodeTags.DirectoryNodeName);
				RecursiveCopyTreeNode(waNode, childNode);
				CatalogTreeView.BeginUpdate();
				// The new directory node is added under the parent of the current selection, not
				// under parentDirectoryNode.
				CatalogTreeView.SelectedNode.Parent.Nodes.Add(childNode);
				waNode = childNode;

				string selectDirectoryPath = GetDirectoryPath(parentDirectoryNode);
				TreeNode pWaNode = FindWaTargetNode(rootNode, BIMProjectPanel.Instance.PrjInitInfo, childNode.Tag as DesignNodeTag, DesignType.Wa);
				waTag.SelectDirectoryPath = pWaNode == null ? "" : GetDirectoryPath(pWaNode);

				CatalogTreeView.SelectedNode = parentDirectoryNode;   //把图纸目录展开，并设置为选中节点

				RefreshChildDirectoryLocate(parentDirectoryNode, waTag.SelectDirectoryPath);    //修改子目录定位

				DesignFullView.SetFocusedRowHandle(DesignFullView.LocateByValue("GotoNodeFullPath", selectDirectoryPath));
				// The short pause gives the grid time to move its focus before the tree is
				// redrawn.
				BIMHelper.Sleep(50);

				// EndUpdate must pair with the BeginUpdate above on every path. The early return
				// below calls it before returning.
				CatalogTreeView.EndUpdate();
				SelectCatalogTreeNode(waNode);
				wfFileNode = waNode;

				if (isOpenFileWhileNoESubmits == true)
				{
					string preWaDirectoryPath = GetPreWaDirectoryPath(waNode);
					// The preview file is opened only when a previous wa directory exists and the
					// matched wa node has an empty Name.
					if (preWaDirectoryPath != "" && pWaNode != null && string.IsNullOrEmpty(pWaNode.Name))
					{
						ShowPreWaFile(childNode, preWaDirectoryPath);
						return childNode;
					}
				}
				return childNode;

			}
			CatalogTreeView.BeginUpdate();
			TreeNode parentDirectoryNode2 = wfFileNode.Parent;
			DesignNodeTag parentDirectoryTag = parentDirectoryNode2.Tag as DesignNodeTag;
			if (parentDirectoryTag.GetNodeType() != NodeTags.DirectoryNodeName)
			{
				CatalogTreeView.EndUpdate();
				BIMHelper.ShowMessage("向上定位时，$" + parentDirectoryTag.GetFileName() + "$不是目录节点");
				return null;
			}

			string selectDirectoryPath2 = GetDirectoryPath(parentDirectoryNode2);
			waTag.SelectDirectoryPath = selectDirectoryPath2;

			CatalogTreeView.SelectedNode = parentDirectoryNode2;   //把图纸目录展开，并设置为选中节点

			RefreshChildDirectoryLocate(parentDirectoryNode2, selectDirectoryPath2);

			DesignFullView.SetFocusedRowHandle(DesignFullView.LocateByValue("GotoNodeFullPath", selectDirectoryPath2));
			BIMHelper.Sleep(50);

			CatalogTreeView.EndUpdate();
			SelectCatalogTreeNode(waNode);
			wfFileNode = waNode;

			if (isOpenFileWhileNoESubmits == true)
			{
				string preWaDirectoryPath2 = GetPreWaDirectoryPath(waNode);
				if (preWaDirectoryPath2 != "")
				{
					ShowPreWaFile(waNode, preWaDirectoryPath2);
					return waNode;
				}
			}

			//在目录树中选中作业文件，并打开对应的文件
			MethodInvoker showWaFileFunc = () =>
			{
				CatalogTreeView.Focus();
				CatalogTreeView.SelectedNode = waNode;
				var dwgFilePath = GetFilePath(waNode);
				MethodInvoker openWaFileFunc = () =>
				{
					BIMProjectPanel.Instance.TabCtr.SelectedTab = BIMProjectPanel.Instance.DesignPage;
					BIMOperator dwg = new BIMOperator(waTag.GetFileID(), dwgFilePath);
					dwg.Open();
				};

				if (BIMHelper.IsDWGFile(dwgFilePath))
				{
					// Only this exact check-item string, including the parts after '&', asks
					// whether to show the result drawing. Any other DWG case goes straight to
					// ShowWfDesignFile.
					if (wfFileLocateToDesignShowCheckItems == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(460798))
					{
						DialogResult result = DialogResult.Yes;
						if (isShowQuestion)
						{
							result = BIMHelper.ShowQuestion(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(460804));
						}
						if (result == DialogResult.Yes)
						{
							ShowWfDesignFile(waNode, wfFileNode, isOpenFileWhileNoESubmits);
						}
						else
						{
							openWaFileFunc();
						}
					}
					else
					{
						ShowWfDesignFile(waNode, wfFileNode, isOpenFileWhileNoESubmits);
					}
				}
				else
				{
					openWaFileFunc();
				}
			};
			// Selecting and opening the file is posted to the message queue, so it runs after
			// EndUpdate and after this method has already returned waNode to the caller.
			this.BeginInvoke(showWaFileFunc);
			return waNode;



		}

		#endregion;

		#region 上下文菜单处理程序
		void 打开文件所在文件夹(object ss, EventArgs ee)
		{
			TreeNode node = GetSourceTreeView(ss).SelectedNode;
			string designDirectroyPath = GetDirectoryPath(node);   //设计文件夹路径
			// The folder opened is the parent of the path that GetDirectoryPath returns, and it is
			// created first if it does not exist.
			string designDirectoryPath = System.IO.Path.GetDirectoryName(designDirectroyPath);     //设计文件夹路径

			BIMHelper.CreateDirectory(designDirectoryPath);       //如果设计中心的文件夹路径不存在，先创建
			System.Diagnostics.Process.Start(designDirectoryPath);

		}
		void 文件存放目录(object ss, EventArgs ee)
		{
			TreeNode node = GetSourceTreeView(ss).SelectedNode;
			string directoryPath = GetDirectoryPath(node);
			BIMHelper.CreateDirectory(directoryPath);       //如果设计中心的文件夹路径不存在，先创建
			System.Diagnostics.Process.Start(directoryPath);

		}

		void 作业文件存放目录(object ss, EventArgs ee)
		{
			TreeNode node = GetSourceTreeView(ss).SelectedNode;
			string workDirectroyPath = GetWfTaskFilePath(node);   //设计文件夹路径       
			// This opens the folder that contains the task file. The folder is created first so
			// that Process.Start has something to open.
			string workDirectoryPath = System.IO.Path.GetDirectoryName(workDirectroyPath);     //设计文件夹路径
			BIMHelper.CreateDirectory(workDirectoryPath);       //如果设计中心的文件夹路径不存在，先创建
			System.Diagnostics.Process.Start(workDirectoryPath);

		}
		#endregion;

		#region 打开文件操作
#if false // built once, in BIMDesignPanel.DragDropAndShortcuts.cs
		//判断node节点的父节点的Parent节点是否为此Catalog_Guid，确定打开的是作业文件还是图纸文件
		private void ShowWfDesignFile(TreeNode waNode, TreeNode wfFileNode, bool isOpenFileWhileNoESubmits)
		{

			var dwgFilePath = GetFilePath(waNode);
			MethodInvoker ErrorWfFileFunc = () =>
			   {
				   //如果waFilePath不为""，则打开该作业文件
				   if (!isOpenFileWhileNoESubmits)            //为false，直接打开空文件
				   {
					   BIMProjectPanel.Instance.TabCtr.SelectedTab = BIMProjectPanel.Instance.DesignPage;
					   BIMOperator dwg1 = new BIMOperator(((DesignNodeTag)waNode.Tag).GetFileID(), dwgFilePath);
					   dwg1.Open();
				   }
				   return;
			   };


			//判断节点是否为作业节点，若为作业节点转到wa节点，若非作业节点直接打开（显示对比文件）
			if (BIMHelper.IsDWGFile(dwgFilePath))  //节点为dwg文件
			{
				DesignNodeTag waTag = waNode.Tag as DesignNodeTag;
				TreeNode wfNode = wfFileNode;
				int workFileId = -1;
				string workFileName = "";
				var isFind = false;
				if (wfNode != null)    //找到了对应的晒图文件
				{
					dwgFilePath = PublicDataExchange.ItemDataNode(wfNode, "A_DirectoryPath") + GetName(wfNode);//晒图文件节点全路径；wf_guid  + /name   
					DesignNodeTag wfFileTag = wfNode.Tag as DesignNodeTag;
					workFileId = wfFileTag.GetCatalogID();
					workFileName = GetName(wfNode);  //晒图文件节点名称
					isFind = true;
				}
				List<System.Data.DataRow> checkAffixRows;
				// The out arguments replace the ID and name taken from the wf node above, so the
				// submit callback uses the values returned here, not the catalog ID of wfNode.
				var isSuccess = GetWfFileOcheckItem(waTag, out workFileId, out workFileName, out checkAffixRows);
				if (isSuccess == true)
				{
					// A submit item exists, but no wf node was found. The user is warned only when
					// isOpenFileWhileNoESubmits is false, and ErrorWfFileFunc opens the blank
					// drawing in that case.
					if (isFind == false)
					{
						if (isOpenFileWhileNoESubmits == false)     //为true打开E上传名文件
						{
							BIMHelper.ShowMessage(waTag.CatalogDataRow["Catalog_Name"].ToString() + "晒图文件未上传");
						}
						ErrorWfFileFunc();
						return;
					}

					BIMProjectPanel.Instance.TabCtr.SelectedTab = BIMProjectPanel.Instance.DesignPage;
					BIMOperator dwg = new BIMOperator(((DesignNodeTag)waNode.Tag).GetFileID(), dwgFilePath);
					// -1 here means no work file ID was returned, so the drawing opens without the
					// submit callback.
					if (workFileId != -1)
					{
						dwg.CallBack += (s, e) =>
					{
						// This runs after the drawing is opened through BIMOperator and submits
						// the checked copy with the check attachment rows collected above.
						DesignSubmitFile(dwgFilePath, workFileId, workFileName, checkAffixRows, true);
					};
					}
					dwg.Open();
				}
				else  //无E版文件
				{
					// With no E version and isOpenFileWhileNoESubmits false, nothing is opened and
					// no message is shown.
					if (isOpenFileWhileNoESubmits == false)
					{
						return;    //为false，有无E上传，都不打开
					}
					ErrorWfFileFunc();
					return;

				}
			}
			else  //节点为非Dwg文件
			{
				//由于文件为非dwg文件，调用打开dwg文件的WPF窗口打开文件，dwg会调用文件成果上传窗口
				BIMProjectPanel.Instance.TabCtr.SelectedTab = BIMProjectPanel.Instance.DesignPage;
				BIMOperator dwg = new BIMOperator(((DesignNodeTag)waNode.Tag).GetFileID(), dwgFilePath);
				dwg.Open();
				return;
			}




		}
#endif

		#endregion;
	}
}
