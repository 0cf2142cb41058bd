using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CADExt;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SYNEVAN.FenraDex {
    /// <summary>
    /// Description of AutoCADKit.
    /// </summary>
    public class AutoCADKit : BIMSession {
        public const string s_print_wcs_error = "当前图纸非世界坐标系，无法打印！请修改坐标系或在布局中插入图框后再次打印。";

        public const string s_split_wcs_error = "当前图纸非世界坐标系，无法拆图！请修改坐标系或在布局中插入图框后再次拆图。";

        public AutoCADKit() {
            MenuID = ProjectMenu.CurrentNavGuid;
        }

        #region 图块管理
        public override void DoCreateBlock() {
            using (new Progress("制作图块")) {
                FrmCreateBlock frm = new FrmCreateBlock(this);
                if (!string.IsNullOrEmpty(FormTitle)) {
                    frm.Text = FormTitle;
                }
                frm.Show();
            }
        }

        public override void DoInsertBlock(string dwgFilePath) {
            FrmInsertBlock frm = new FrmInsertBlock(this, dwgFilePath);
            IsDigitalPlot = BIMHelper.CheckIsDigitalPlotFile(dwgFilePath);
            frm.CheckAndNewBlockSerialNumber();
            if (!string.IsNullOrEmpty(FormTitle)) {
                frm.Text = FormTitle;
            }
            frm.Show();
        }
        #endregion

        #region 拆图处理

        public override void DoSplitDrawing(string dwgFilePath) {
#if !DEBUG
            if (!BIMConfig.AllowUCS && !DwgHelper.CheckIsWCS(dwgFilePath)) {
				BIMHelper.ShowMessage(s_split_wcs_error);
               return;
            }
#endif
            DataSet dsLayout;
            DataSet dsOtherLayer;
            string filePath = GetDwgProperty(true, dwgFilePath, out dsLayout, out dsOtherLayer);
            if (filePath == null) {
                return;
            }
            if (dsLayout.Tables[0].Rows.Count == 0) {
                BIMHelper.ShowMessage("请在DWG文件中插入布局（Tab页），然后在拆图功能中选取布局。");
                return;
            }
            FrmSplitDrawing frm = new FrmSplitDrawing(this, dwgFilePath, dsLayout, dsOtherLayer);
            if (!string.IsNullOrEmpty(FormTitle)) {
                frm.Text = FormTitle;
            }
            frm.Show();
        }
        #endregion

        #region 一键挂接
        public override void DoOneKeyBringup(string dwgFilePath) {
            try {
                FrmOneKeyBringup frm = new FrmOneKeyBringup(this, dwgFilePath);
                if (!string.IsNullOrEmpty(FormTitle)) {
                    frm.Text = FormTitle;
                }
                if (frm.Init()) {
                    frm.Show();
                } else {
                    frm.Dispose();
                }
            } catch (MsgException ex) {
                BIMHelper.ShowMessage(ex.Message);
            }
        }
        #endregion

        #region 工艺更新
        public override void DoBatchBringup() {
            DoBatchBringup(false);
        }

        public void DoBatchBringup(bool wfupdate) {
            // 用条件批量挂接 

            try {
                FrmOneKeyBringup frm = new FrmOneKeyBringup(this, null);
                frm.Batch = true;
                if (!string.IsNullOrEmpty(FormTitle)) {
                    frm.Text = FormTitle;
                }
                if (frm.Init()) {
                    if (IsUpdateWfFile) {
                        string sBatchSearchByWorkflow = BIMConfig.GetBIMValue("Batch_Search_By_Workflow");

                        if (sBatchSearchByWorkflow == "true") {
                            frm.SetUpdateWfFileHideBringupForm();
                            frm.btnOK_Click();
                        } else {
                            frm.Show();
                        }
                    } else {
                        frm.Show();
                    }
                } else {
                    frm.Dispose();
                }
            } catch (MsgException ex) {
                BIMHelper.ShowMessage(ex.Message);
            }
        }
        #endregion

        #region 条件处理
        public override void DoOneKeyConditions(string dwgFilePath) {
            try {
                FrmOneKeyBringup frm = new FrmOneKeyBringup(this, dwgFilePath);
                frm.GetCondition = true;
                if (!string.IsNullOrEmpty(FormTitle)) {
                    frm.Text = FormTitle;
                }
                if (frm.Init()) {
                    frm.Show();
                } else {
                    frm.Dispose();
                }
            } catch (MsgException ex) {
                BIMHelper.ShowMessage(ex.Message);
            }
        }
        #endregion

        #region 外部参照（专业，构件）
        public override void DoInsertExternalRef(string dwgFilePath, bool isComponent) {
            FrmInsertExternalRef frm = new FrmInsertExternalRef(this, dwgFilePath);
            frm.IsComponent = isComponent;
            frm.Text = isComponent ? "挂接构件(Z)" : "挂接专业(Y)";
            if (!string.IsNullOrEmpty(FormTitle)) {
                frm.Text = FormTitle;
            }
            frm.Show();
        }

        public override void DoInsertExternalRef(string dwgFilePath, TreeNode refFileNode) {
            BIMSession cAD = BIMSession.Create();
            BIMFile api = new BIMFile("fileserver3");
            string refFilePath = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.GetFilePath(refFileNode);
            if (!File.Exists(refFilePath)) {
                api.DownloadDwgFile(refFilePath);
            }
            FrmInsertExternalRef frm = new FrmInsertExternalRef(this, dwgFilePath, refFileNode);
            frm.IsComponent = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.IsWorkAreaFile(refFilePath);
            if (!string.IsNullOrEmpty(FormTitle)) {
                frm.Text = FormTitle;
            }
            frm.Show();
        }
        #endregion

        #region 图纸交付，专业条件交付
        public override void DoSubmitFile(bool show_dialog) {
            FrmSubmitFile frm = new FrmSubmitFile(this);
            if (!string.IsNullOrEmpty(FormTitle)) {
                frm.Text = FormTitle;
            }
            if (show_dialog) {
                frm.Show();
            } else {
                frm.ShowDialog();
            }
        }


        public override void DoSubmitEndProduct() {
            try {
                FrmSubmitEndProduct frm = new FrmSubmitEndProduct(this);
                if (!string.IsNullOrEmpty(FormTitle)) {
                    frm.Text = FormTitle;
                }
                if (frm.Init()) {
                    frm.Show();
                } else {
                    frm.Dispose();
                }
            } catch (MsgException ex) {
                BIMHelper.ShowMessage(ex.Message);
            }
        }
        #endregion

        #region 校审图纸处理（创建专业、归档上传、归档打印整理、校审提资）

        public override void DoCreateDwgDirectory() {
            FrmCreateDwgDirectory frm = new FrmCreateDwgDirectory(this);
            if (!string.IsNullOrEmpty(FormTitle)) {
                frm.Text = FormTitle;
            }
            frm.Show();
        }

        public override void DoCopyFiles() {
            FrmCopyFiles frm = new FrmCopyFiles(this);
            if (!string.IsNullOrEmpty(FormTitle)) {
                frm.Text = FormTitle;
            }
            frm.Show();
        }

        public override void DoBatchDwgPrint_Old(bool isFileToArch) {
            DoBatchDwgPrint_Old(null, false, isFileToArch);
        }

        public void DoBatchDwgPrint_Old(string myMenuid, bool wfupdate, bool isFileToArch) {
            try {
                FrmBatchDwgPrint frm = new FrmBatchDwgPrint(this, myMenuid, wfupdate, isFileToArch);
                if (!string.IsNullOrEmpty(FormTitle)) {
                    frm.Text = FormTitle;
                }
                frm.Show();
            } catch (MsgException ex) {
                BIMHelper.ShowMessage(ex.Message);
            }
        }
        #endregion

        #region 构件设计

        public override void DoSubmitComponent() {
            try {
                FrmSubmitComponent frm2 = new FrmSubmitComponent(this);
                if (!string.IsNullOrEmpty(FormTitle)) {
                    frm2.Text = FormTitle;
                }
                if (frm2.Init()) {
                    frm2.Show();
                } else {
                    frm2.Dispose();
                }
            } catch (MsgException ex) {
                BIMHelper.ShowMessage(ex.Message);
            }
        }
        #endregion

        #region 会签处理（会签文件查看，会签文件查看）

        public override void DoSignSheetFile() {
            try {
                FrmSignSheetFile frm = new FrmSignSheetFile(this);
                if (!string.IsNullOrEmpty(FormTitle)) {
                    frm.Text = FormTitle;
                }
                if (frm.Init()) {
                    frm.Show();
                } else {
                    frm.Dispose();
                }
            } catch (MsgException ex) {
                BIMHelper.ShowMessage(ex.Message);
            }
        }
        #endregion

        #region 图纸发布
        public override void DoMatchPlotFiles() {
            using (FolderBrowserDialog openFileDialog = new FolderBrowserDialog()) {
                openFileDialog.ShowNewFolderButton = false;
                openFileDialog.Description = "选择已经打印的PDF文件所在文件夹（仅支持单个打印的文件，不能选择合并文件）";
                if (openFileDialog.ShowDialog() == DialogResult.OK) {
                    FrmMatchPlotFiles frm = new FrmMatchPlotFiles(this, openFileDialog.SelectedPath);
                    if (!string.IsNullOrEmpty(FormTitle)) {
                        frm.Text = FormTitle;
                    }
                    frm.Show();
                }
            }
        }
        #endregion

    }

}
