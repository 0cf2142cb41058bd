/*
 * Prints a drawing from the design panel through a CAD session kit. Run picks the target: a node
 * of the current project (cached in SelectedNode), or, outside the project, the drawing active in
 * CAD with both IDs at -1. A catalog node is printed straight away. A file is opened first through
 * BIMOperator, whose AfterOpen event calls the same print callback. The fields carry the IDs, path
 * and action text from Run to that callback.
 */
using System;
using System.Windows.Forms;
using System.Collections;


using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 打印
    /// </summary>
    public class DrawingsPrintDialog : BaseCommand
    {
        //打印图纸

        string _ActionText;
        /// <summary>
        /// -1 means no file or catalog ID; Run sets both again on every call.
        /// </summary>
        int _FileId = -1;
        int _CatalogId = -1;
        string _Filepath;

        BIMSession _Kit;

        public DrawingsPrintDialog()
        {
            // One AutoCADKit per command instance serves both the active-drawing path lookup and
            // the print call.
            _Kit = new AutoCADKit();
        }

        public override void Run(object sender)
        {
            ToolStripItem btn = sender as ToolStripItem;
            _ActionText = btn.Text;

            // While the print dialog option is on, only one printing window may exist; a further
            // request shows the existing-window message and stops.
            if (BIMHelper.ShowDwgPrintDialog && BIMHelper.ExistPrintingForm)
            {
                BIMHelper.ShowMessage(BIMHelper.ExistPrintingMsg);
                return;
            }

            BIMDesignPanel.DesignNodeTag treeNodeTag = null;

            //当前项目或右键目录树菜单
            if (BIMHelper.IsCurrProjectFile || BIMHelper.IsCurrProjectMenu(btn))
            {
                //方法中部分操作会修改树结点的选中状态
                //所以这里先缓存选中状态
                if (SelectedNode == null)
                {
                    SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                }

                _Filepath = BIMDesignPanel.Instance.GetFilePath(SelectedNode);
                treeNodeTag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
                _FileId = treeNodeTag.GetFileID();
                _CatalogId = treeNodeTag.GetCatalogID();

                // A selected catalog has no file to open, so printing starts at once through the
                // callback with null arguments.
                if (treeNodeTag.CatalogDataRow != null)
                {
                    _OpenFileSucceessCallback(null, null);
                    return;
                }
            }
            else
            {
                // Drawings from outside the current project use file ID -1, catalog ID -1 and the
                // path of the active drawing.
                _FileId = -1;
                _CatalogId = -1;
                //非当前项目图纸  如从“我的项目”打开的图纸
                _Filepath = _Kit.GetCurrentDwgPath(); 

                if (string.IsNullOrEmpty(_Filepath))
                {
                    BIMHelper.ShowMessage("获取当前打开的图纸失败！");
                    return;
                }
            }

            #region 检查是否存在自动创建未发送的流程

            string flowName = null;
            string cc = null;
            string submitter = null;
            
            string info = null;

            //若创建了自动打印工作流的图框可打印
            if (!string.IsNullOrEmpty(_ActionText))
            {
                // Only menu text containing '|' triggers the print-flow lookup; any non-empty info
                // it returns is shown and ends the command before a file is opened.
                int pos = _ActionText.IndexOf('|');
                if (pos >= 0)
                {
                    DataUtility.GetToSketchPrintSetFlow(out flowName, out cc, out submitter, ref info);

                    if (!string.IsNullOrEmpty(info))
                    {
                        BIMHelper.ShowMessage(info);
                        return;
                    }
                }
            }

            #endregion

            BIMOperator kitoper = new BIMOperator(_FileId, _Filepath);
            if (treeNodeTag != null)
            {
                kitoper.FileRow = treeNodeTag.FileDataRow;
            }
            // The handler is attached before Open so it is in place when Open raises AfterOpen.
            kitoper.AfterOpen += new EventHandler<BIMOperator.CallBackEventArgs>(_OpenFileSucceessCallback);
            kitoper.Open();
        }

        //打开文件成功之后的回调（当前文件无需打开）
        void _OpenFileSucceessCallback(object sender, BIMOperator.CallBackEventArgs e)
        {
            string olderr = null;

            Hashtable err = null;

            // The kit is given the node and IDs before Print so it works on the drawing chosen in
            // Run; olderr goes in as null and err collects errors by reference.
            _Kit.CurrentNode = SelectedNode;
            _Kit.FileID = _FileId;
            _Kit.CatalogID = _CatalogId;

            _Kit.Print(_FileId, _CatalogId, _Filepath, true, olderr, true, ref err, _ActionText);
        }
    }
}
