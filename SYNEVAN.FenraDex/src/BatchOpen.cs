using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using acap = Autodesk.AutoCAD.ApplicationServices.Application;
using ac = Autodesk.AutoCAD.ApplicationServices;
using acd = Autodesk.AutoCAD.DatabaseServices;
using acdb = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using static SYNEVAN.FenraDex.BIMOperator;
using Exception = System.Exception;

namespace SYNEVAN.FenraDex
{
    public class BatchOpen
    {
        private DataTable _openFiles;
        private DataRow _dr;
        public event EventHandler OpenCompleted;
        public event EventHandler<CallBackEventArgs> BeforeOpen;
        public event EventHandler<CallBackEventArgs> AfterOpen;
        private List<string> _openList;
        public List<string> OpenList
        {
            get { return _openList; }
        }
        private List<string> _activeList;
        public List<string> ActiveList
        {
            get { return _activeList; }
        }

        private Progress _progress = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="openFiles"></param>
        public BatchOpen( DataTable openFiles)
        {
            _openList = new List<string>();
            _activeList = new List<string>();
            this._openFiles = openFiles;
            _progress = new Progress(Properties.Resources.ZBJCWZZJWJN);
        }

        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            // Both lists are cleared so a repeated Start reports only the current run.
            _openList.Clear();
            _activeList.Clear();
            //循环进行打开文档操作
            if (_openFiles != null && _openFiles.Rows.Count > 0)
            {
                DataRow dr = _openFiles.Rows[0];
                FirstQueueCAD(dr);
            }
        }

        private void FirstQueueCAD(DataRow row)
        {
            if (CD.CancelExport) return;
            // An exception here is logged and shown but does not advance the queue, so the
            // remaining rows are not processed and OpenCompleted is not raised.
            try
            {
                _dr = row;
                int index = Convert.ToInt32(row["Index"]);
                string fileName = row["FullName"].ToString();
                if (Path.GetExtension(fileName).Equals(".dwg", StringComparison.OrdinalIgnoreCase))
                {
                    if (!BIMHelper.IsOpenInCadApp(fileName))
                    {
                        // Names are stored in lower case so later comparisons ignore case; this
                        // list holds only files this batch opened itself.
                        _openList.Add(fileName.ToLower());
                        BIMOperator op = new BIMOperator(index, fileName);
                        op.BeforeOpen += new EventHandler<CallBackEventArgs>(op_BeforeOpen);
                        op.AfterOpen += new EventHandler<CallBackEventArgs>(op_AfterOpen);
                        op.Open();
                    }
                    else
                    {
                        // Drawings already open are recorded separately and never added to the
                        // list that CloseOpenList closes.
                        _activeList.Add(fileName.ToLower());
                        MoveNextQueue();
                    }
                }
                else
                {
                    // Files without a .dwg extension are skipped but still move the queue forward.
                    MoveNextQueue();
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(Properties.Resources.DGZCJSCWCWYY + ex.Message);
            }
        }

        private void op_BeforeOpen(object sender, CallBackEventArgs e)
        {
            //转发打开前通知
            if (BeforeOpen != null)
            {
                BeforeOpen(sender, e);
            }
        }

        /// <summary>
        /// 进度开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void progress_Starting(object sender, CancelEventArgs e)
        {
            if (!e.Cancel)
            {
                _progress = new Progress(Properties.Resources.OpeningProgressText);
            }
        }

        /// <summary>
        /// 进度结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void progress_Finished(object sender, EventArgs e)
        {
            _progress.Dispose();
        }

        /// <summary>
        /// CAD图形打开成功后的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void op_AfterOpen(object sender, CallBackEventArgs e)
        {
            if (AfterOpen != null)
            {
                AfterOpen(sender, e);
            }
            // Advancing happens only after the opened document reports back, so files open
            // strictly one at a time rather than in a loop.
            MoveNextQueue();
        }

        /// <summary>
        /// 关闭正在打开的列表
        /// </summary>
        public void CloseOpenList()
        {
            // Only files opened by this batch are closed; ones the user already had open stay
            // open.
            BIMOperator.Close(_openList);
        }

        /// <summary>
        /// 移至下一个文档
        /// </summary>
        private void MoveNextQueue()
        {
            // Cancelling stops the chain here without disposing the progress window and without
            // raising OpenCompleted.
            if (CD.CancelExport) return;
            // The position is recovered from the stored current row, so _dr must always be the row
            // just handled; inserting or removing rows during a run shifts which row comes next.
            int index = _openFiles.Rows.IndexOf(_dr);
            // The last row ends the batch whether it was opened, already open or skipped as a
            // non-drawing file.
            if (index == _openFiles.Rows.Count - 1)
            {
                _progress.Dispose();
                if (OpenCompleted != null)
                {
                    OpenCompleted(this, System.EventArgs.Empty);
                }
            }
            else
            {
                index++;
                DataRow dr = _openFiles.Rows[index];
                FirstQueueCAD(dr);
            }
        }

    }

}
