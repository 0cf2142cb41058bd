/*
 * Dialog that takes the checked drawing files under a chosen design node and processes each one in
 * turn: it downloads the file, unzips it if needed and copies it to an output path. It then
 * re-points plot-file xrefs, uploads the copy, updates the file records and refreshes the design
 * tree. The constructor fills the checkbox tree from the node passed in, and the OK handler runs
 * the per-file pipeline through the BIMDesignPanel singleton. Any failure stops the loop, and
 * files already processed keep their new state.
 */
using static SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Commands;

namespace SYNEVAN.FenraDex.Forms
{
	public class FrmCreateUpgradedDwg : BaseForm
	{
		private TreeNode m_mainmenu = null;

		private TreeNode m_treeMainMenu = null;

		private List<TreeNode> m_selNodes = null;

		private IContainer components = null;

		private GroupBox groupBox1;

		private TextBox txtDrawingType;

		private Button btnOk;

		private GroupBox groupBox2;

		private TreeView treeViewFile;

		private Button btnCancel;

		private Panel panel_bottom;

		/// <summary>
		/// Requires selectedNode.Tag to be a DesignNodeTag. A file ID above zero marks the node as
		/// existing on the server, and that flag is passed to the tree builder.
		/// </summary>
		public FrmCreateUpgradedDwg(TreeNode selectedNode)
		{
			this.m_mainmenu = null;
			this.m_treeMainMenu = null;
			this.m_selNodes = null;
			this.components = null;
			this.InitializeComponent();
			this.m_mainmenu = selectedNode;
			DesignNodeTag tag = selectedNode.Tag as DesignNodeTag;
			bool bExistServer = tag.GetFileID() > 0;
			BIMHelper.CreateBySelectedNode(this.treeViewFile, selectedNode, false, bExistServer, false, null, out this.m_treeMainMenu);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			base.Close();
		}

		/// <summary>
		/// Checks the selection and the entered name first, then processes each checked node in
		/// order. The dialog closes with OK only when every node succeeds.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			try
			{
				BIMHelper.GetCheckedFiles(this.treeViewFile, null, ref this.m_selNodes);
				if (this.m_selNodes.Count == 0)
				{
					BIMHelper.ShowMessage("没有选中的文件目录！");
					this.treeViewFile.Focus();
				}
				else
				{
					if (this.txtDrawingType.Text.Trim().Length == 0)
					{
						BIMHelper.ShowMessage("没有输入图纸名称！");
						this.txtDrawingType.Focus();
					}
					else
					{
						BIMDesignPanel instance = BIMDesignPanel.Instance;
						BIMFile bimfile = new BIMFile(this.Text);
						string localPrjNameDirectory = instance.LocalPrjNameDirectory;
						using (Progress progress = new Progress(this.m_selNodes.Count, "正在生成【" + this.Text + "】文件，请稍候..."))
						{
							foreach (TreeNode item in this.m_selNodes)
							{
								progress.Next();
								int nextport_PrjDesignFileVersionList = 0;
								string strError = null;
								string drawingType = null;
								string strOutputPath = null;
								string filePath = instance.GetFilePath(item);
								DesignNodeTag tag = item.Tag as DesignNodeTag;
								int fileID = tag.GetFileID();
								// Derives the output path and the drawing type from the source
								// path; drawingType is stored later with the new file info.
								CreateUpgradedDwg.GetToFilePath(filePath, out strOutputPath, out drawingType);
								// fileID is passed by ref, so later calls use whatever value the
								// download leaves, while UpdateFromFileInfo reads the ID again
								// from the tag.
								bool success = bimfile.DownloadDwgFile(filePath, ref fileID);
								if (!success)
								{
									// A failed download ends the whole run without a message and
									// leaves the dialog open.
									return;
								}
								bool isZipFile = BIMHelper.IsZipFile(filePath);
								if (isZipFile)
								{
									// After unzipping, filePath points at the extracted file. The
									// output keeps its folder and base name but takes a .dwg
									// extension, so out\A.zip becomes out\A.dwg.
									BIMHelper.UnZip(filePath, ref filePath);
									strOutputPath = Path.Combine(Path.GetDirectoryName(strOutputPath), Path.GetFileNameWithoutExtension(strOutputPath) + ".dwg");
								}
								if (!DwgHelper.CheckReadDwgFile(filePath, false))
								{
									BIMHelper.ShowMessage("图纸文件正在打开，必须先关闭。");
									return;
								}
								// Closes any open copy of the output drawing before overwriting it
								// with the source file.
								CadUtility.Close(strOutputPath);
								FileService.CopyFile(filePath, strOutputPath);
								bool isPlotAreaFile = instance.IsPlotAreaFile(filePath);
								if (isPlotAreaFile)
								{
									// For plot-area files, the xref paths in the output copy are
									// rewritten against the local project directory before upload.
									List<string> zipXrefPaths = CreateModifiedDwg.GetZipXrefPaths(bimfile, filePath, tag.FileDataRow);
									CadUtility.UpdatePlotFileXrefPath(strOutputPath, localPrjNameDirectory, zipXrefPaths, true);
								}
								// On success the new version ID is written into
								// nextport_PrjDesignFileVersionList, and the file-info update uses
								// it.
								bool success2 = bimfile.UploadDwgFile(strOutputPath, ref nextport_PrjDesignFileVersionList, ref strError);
								if (success2)
								{
									string remoteFilePath = null;
									string relativePath = null;
									// Marks the source with draw type 2 and the entered name,
									// renames it using its relative path, then records the new
									// version with type 3.
									DataUtility.UpdateFileDrawType(fileID, 2, this.txtDrawingType.Text);
									DataUtility.GetDeletedFileName(filePath, out relativePath, out remoteFilePath);
									DeletePlotFile.RenamePath(fileID, filePath, relativePath);
									DataUtility.UpdateFromFileInfo(nextport_PrjDesignFileVersionList, tag.GetFileID(), 3, this.txtDrawingType.Text.Trim(), drawingType, ref strError);
									// The output folder's node is looked up first and refreshed
									// only if the tree contains it.
									TreeNode tNode = instance.GetTreeNodeByPath(Path.GetDirectoryName(strOutputPath));
									instance.ReflashNode(item.Parent.FullPath, false, false);
									if (tNode != null)
									{
										instance.ReflashNode(tNode);
									}
								}
								else
								{
									progress.Dispose();
									BIMHelper.ShowMessage(this.Text + "生成过程中出现错误：" + strError);
									return;
								}
							}
						}
						// Brings the form back to the front after the progress display, before
						// showing the completion message.
						Activate();
						BIMHelper.ShowMessage(this, this.Text + "已完成！");
						base.DialogResult = DialogResult.OK;
						base.Close();
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged and reported, and the dialog stays open.
				Log.Write(ex);
				BIMHelper.ShowMessage(this, this.Text + "出现错误，错误信息：" + ex.Message);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmCreateUpgradedDwg));
			this.groupBox1 = new GroupBox();
			this.txtDrawingType = new TextBox();
			this.btnOk = new Button();
			this.groupBox2 = new GroupBox();
			this.treeViewFile = new TreeView();
			this.btnCancel = new Button();
			this.panel_bottom = new Panel();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.panel_bottom.SuspendLayout();
			base.SuspendLayout();
			this.groupBox1.Controls.Add(this.txtDrawingType);
			this.groupBox1.Dock = DockStyle.Fill;
			this.groupBox1.Location = new Point(375, 0);
			this.groupBox1.Margin = new Padding(4, 4, 4, 4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new Padding(4, 4, 4, 4);
			this.groupBox1.Size = new Size(741, 488);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "图纸名称（输入新增加图纸名称）";
			this.txtDrawingType.Dock = DockStyle.Fill;
			this.txtDrawingType.ImeMode = ImeMode.On;
			this.txtDrawingType.Location = new Point(4, 25);
			this.txtDrawingType.Margin = new Padding(4, 4, 4, 4);
			this.txtDrawingType.Multiline = true;
			this.txtDrawingType.Name = "txtDrawingType";
			this.txtDrawingType.ScrollBars = ScrollBars.Both;
			this.txtDrawingType.Size = new Size(733, 459);
			this.txtDrawingType.TabIndex = 4;
			this.btnOk.Location = new Point(411, 15);
			this.btnOk.Margin = new Padding(4, 4, 4, 4);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(112, 39);
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "生成(&G)";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.groupBox2.Controls.Add(this.treeViewFile);
			this.groupBox2.Dock = DockStyle.Left;
			this.groupBox2.Location = new Point(0, 0);
			this.groupBox2.Margin = new Padding(4, 4, 4, 4);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Padding = new Padding(4, 4, 4, 4);
			this.groupBox2.Size = new Size(375, 488);
			this.groupBox2.TabIndex = 9;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "修改底图文件(集成设计时DWF文档的目录)";
			this.treeViewFile.CheckBoxes = true;
			this.treeViewFile.Dock = DockStyle.Fill;
			this.treeViewFile.Location = new Point(4, 25);
			this.treeViewFile.Margin = new Padding(4, 4, 4, 4);
			this.treeViewFile.Name = "treeViewFile";
			this.treeViewFile.Size = new Size(367, 459);
			this.treeViewFile.TabIndex = 0;
			this.btnCancel.Location = new Point(593, 15);
			this.btnCancel.Margin = new Padding(4, 4, 4, 4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(112, 39);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "关闭(&C)";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.panel_bottom.Controls.Add(this.btnCancel);
			this.panel_bottom.Controls.Add(this.btnOk);
			this.panel_bottom.Dock = DockStyle.Bottom;
			this.panel_bottom.Location = new Point(0, 488);
			this.panel_bottom.Margin = new Padding(4, 4, 4, 4);
			this.panel_bottom.Name = "panel_bottom";
			this.panel_bottom.Size = new Size(1116, 68);
			this.panel_bottom.TabIndex = 7;
			base.AutoScaleDimensions = new SizeF(9f, 18f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(1116, 556);
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.groupBox2);
			base.Controls.Add(this.panel_bottom);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.Icon = (Icon)resources.GetObject("$this.Icon");
			base.Margin = new Padding(6, 6, 6, 6);
			base.MaximizeBox = false;
			base.Name = "FrmCreateUpgradedDwg";
			this.Text = "生成提升版后的图纸目录";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.panel_bottom.ResumeLayout(false);
			base.ResumeLayout(false);
		}
	}
}
