/*
 * Adds a review point to the current drawing. Run first calls CheckEnableAdd, which accepts the
 * drawing if it is an open workflow task file or a real-time check file. Run then calls
 * SelectPoints, which asks for one or several rectangle corner pairs and a label point, drawing
 * temporary marks as it goes. When FrmCheckItems is confirmed, Run gathers file times, workflow
 * task data and a submit ID, records the point with CheckService and then draws it with
 * ECheckPoint.Add; cancelling the dialog removes the temporary marks. AddECheckPoint2 differs only
 * by turning on MultiPlacePoints, which makes SelectPoints loop over several rectangles.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using SYNEVAN.FenraDex.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using SYNEVAN.FenraDex.Forms.ECheck;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 一键规划指标校审，添加校审点
    /// </summary>
    public class AddECheckPoint : BaseCommand
    {
        /// <summary>
        /// Run reads this to choose how SelectPoints gathers rectangles: false gives one
        /// corner-pair pick, and the subclass returns true to keep picking until a pick fails.
        /// </summary>
        public virtual bool MultiPlacePoints
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 点击右键菜单“发布校审点”则运行此命令，向WEB端传送“发布校审点”功能中的“条文信息”和“图层指标信息“等等包含在FrmCheckItems对话框中的数据
        /// </summary>
        public override void Run(object sender)
        {
            try
            {
                //处理步骤
                //1：从工程树中选择指标点
                //2：弹出窗口Frmcheckitems供用户输入审查信息和选择审查条目
                //3：将信息写入XData和SQLServer，并绘制指标点


                //1：从工程树中选择指标点

                int fileid = 0;//图纸ID
                // CheckEnableAdd fills these locals through ref parameters; the zero, null and
                // false starting values remain wherever it leaves them unset, for example
                // fileVersionNo outside a workflow task when IsRealTimeCheckFile does not set it.
                int fileVersionNo = 0;//图纸的版本号

                string filename = null;//当前文件名称

                bool isWfTaskFile = false;//是否流程任务文件
                bool isRealTimeCheck = false;//是否实时校审文件

                // An empty path ends the command silently; otherwise CheckEnableAdd shows its own
                // message for most refusals, so none is shown here.
                string dwgfile = CadUtility.GetCurrentDwgPath();//当前文件全名
                //检查是否具有增加指标点的权限，若有，则返回图纸ID等信息
                if (string.IsNullOrEmpty(dwgfile) ||
                    !CheckEnableAdd(dwgfile,
                    ref fileid, ref filename, ref isWfTaskFile, ref isRealTimeCheck, ref fileVersionNo))
                {
                    return;
                }


                //两个用于存储点选/框选出的点，以便于画出校审点的矩形框
                double[] textPoint = null;//指标点所在的角点坐标
                // SelectPoints receives this list by ref and clears it before filling it, so each
                // run starts with no rectangles.
                List<PlacePoints> placePoints = new List<PlacePoints>();//图框对角点坐标

                //判断是“单点式校审”还是“矩形框式校审”
                //同时获得点选或者框选出的指标点
                bool rtn = SelectPoints(dwgfile, MultiPlacePoints,
                    ref placePoints, out textPoint, WebService.s_UserName, 0);

                // SelectPoints returns false when the check layer is missing, the first corner
                // pick fails, no rectangle was collected, or no label point was picked, and in the
                // last case it has already removed its temporary marks.
                if (!rtn)
                {
                    return;
                }
                //2：弹出窗口Frmcheckitems供用户输入审查信息和选择审查条目
                using (FrmCheckItems frm = new FrmCheckItems())
                {
                    // The dialog gets the screenshot mode for workflow files, the fonts read from
                    // the drawing and the value of DataUtility.GetCurrUserMainSpec before it is
                    // shown modally.
                    frm.ShowScreenshot(isWfTaskFile);
                    frm.TextFonts = ECheckPoint.GetWinFonts(dwgfile);
                    frm.CurrSpec = DataUtility.GetCurrUserMainSpec();
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        string fileCreationDateTime = null;
                        string lastModificationDateTime = null;

                        //根据时间参数设置，获取文件时间信息
                        string timeSource = BIMConfig.GetBIMValue("CheckPoint.TimeSource");
                        // File times are read only when the configured CheckPoint.TimeSource is
                        // "文件系统"; any other setting leaves both times null when they are passed to
                        // CheckService.
                        if (timeSource == "文件系统")
                        {
                            List<double[]> dlEntPts = new List<double[]>();
                            // Index 0 always exists here because SelectPoints returns true only
                            // after adding at least one rectangle; the first rectangle's two
                            // corners are passed to GetDwgProperty.
                            dlEntPts.Add(placePoints[0].Point1);
                            dlEntPts.Add(placePoints[0].Point2);
                            // prjName stays null when the project tab is hidden.
                            string prjName = BIMHelper.ShowProjectTab ? BIMDesignPanel.Instance.PrjNameDirectory : null;

                            CadUtility.GetDwgProperty(
                                true,
                                dwgfile,
                                prjName, false, null, dlEntPts, out lastModificationDateTime, out fileCreationDateTime);
                        }

                        string directMajorId = null;
                        string putOutTaskNo = null;//工作流中任务的编号
                        string checkDetpName = frm.GetCheckText();
                        // The same generated name goes to both CheckService.AddECheckPoint and
                        // ECheckPoint.Add, which ties the stored record to the drawn point.
                        string layerName = FrmCheckItems.NewBlockName();
                        string currSpaceName = DwgHelper.GetCurrentSpaceName();

                        int maxSubmitTimes = 0;
                        // Task number, major ID and the submit limit come from workflow data only;
                        // for a real-time check file they stay null, null and 0. A DBNull
                        // MAX_SUBMIT_TIMES or an empty first table throws, and the catch below
                        // reports it.
                        if (isWfTaskFile)
                        {
                            System.Data.DataRow drWfTask = BIMDesignPanel.Instance.GetWfTaskRow(dwgfile);
                            putOutTaskNo = drWfTask["TASK_NO"].ToString();
                            System.Data.DataSet ds = BIMDesignPanel.Instance.GetWfDataEntity(dwgfile);

                            directMajorId = ds.Tables[0].Rows[0]["MAJOR_ID"].ToString();
                            maxSubmitTimes = Convert.ToInt32(drWfTask["MAX_SUBMIT_TIMES"]);

                        }

                        // The submit ID depends on the file name, ID, version and submit limit, so
                        // a non-workflow file always passes 0 as the limit.
                        int currSubmitID = CheckService.GetCurrSubmitID(filename, fileid, fileVersionNo, maxSubmitTimes);
                        //1：保存数据表
                        string checkJson = ECheckPoint.GetECheckJSON(frm, placePoints, textPoint, currSpaceName);
                        // The record is stored before the point is drawn, so an exception here
                        // skips drawing and goes straight to the catch.
                        CheckService.AddECheckPoint(directMajorId,
                                           frm.GetCheckID(),
                                           checkDetpName,
                                           frm.GetCheckTypeID(),
                                           frm.GetCheckPlateID(),
                                           fileid, frm.GetColorIndex(), layerName, filename,
                                           putOutTaskNo, lastModificationDateTime,
                                           fileCreationDateTime, checkJson,
                                           frm.CheckScreenAffixID,
                                           currSubmitID);

                        ECheckPoint.Add(dwgfile, layerName,
                                            frm.GetShapeType(),
                                            placePoints, textPoint,
                                            frm.GetColorIndex(), checkDetpName,
                                            frm.GetTextStyle(), frm.GetTextFont(),
                                            frm.GetTextWidth(), frm.GetTextHeight(),
                                            currSpaceName);

                        // This runs on every confirmed add, including real-time check files that
                        // are not workflow files.
                        BIMDesignPanel.Instance.SetWfFileChanged(dwgfile, true);
                    }
                    else
                    {
                        // On cancel, the temporary rectangles and label mark that SelectPoints
                        // drew are removed, so none is left in the drawing.
                        if (placePoints != null && placePoints.Count > 0)
                        {
                            ECheckPoint.RemoveTempPlaces(dwgfile, placePoints);
                        }
                    }
                }
            }
            catch (System.Exception exp)
            {
                // Any failure in the steps above is logged and shown with its message; the command
                // then ends without retrying.
                Log.Write(exp);
                BIMHelper.ShowMessage("规划指标检查出错。" + exp.Message);
            }
        }


        /// <summary>
        /// 选择矩形框的对角点及校审点的位置
        /// </summary>
        public static bool SelectPoints(string dwgfile,
            bool multiPlacePoints,
            ref List<PlacePoints> placePoints,
            out double[] textPoint,
            string srcLayerName, int shapeype)
        {
            // textPoint is cleared first so that every early false return leaves it null.
            textPoint = null;
            // A caller's list is cleared, or a new one is created, so picks from an earlier run
            // never mix with this one.
            if (placePoints == null)
            {
                placePoints = new List<PlacePoints>();
            }
            else
            {
                placePoints.Clear();
            }

            //检查指标点的图层
            string checkLayer = ECheckPoint.GetCurrentCheckLayer();

            // The layer check comes before any picking, so no temporary marks exist yet and a
            // false return here needs no cleanup.
            if (!DwgHelper.ExitLayer(dwgfile, checkLayer))
            {
                BIMHelper.ShowMessage(string.Format("不存在图层<{0}>。", checkLayer));
                return false;
            }

            object p1 = null;
            object p2 = null;
            object pText = null;
            string scanName = "\r\n检查标记框对角点:";
            string scanName1 = "指出:", scanName2 = "检查标记框点击校审点的位置:";
            // Multi mode keeps asking for corner pairs until a pick fails: a failure on the first
            // round aborts with false, and a failure on a later round ends the loop and moves on
            // to the label point. From the second round on, the prompt also carries the extra
            // prompt texts.
            if (multiPlacePoints)
            {
                string pointPromp = "\r\n标记框对角点:";

                int i = 0;
                while (true)
                {
                    string tarPromp2 = scanName;
                    if (i > 0)
                    {
                        tarPromp2 = tarPromp2 + pointPromp + scanName2 + "\r\n";
                    }
                    if (!CadUtility.SelectCornerPoint(dwgfile, tarPromp2, scanName1, out p1,
                        out p2))
                    {
                        if (i == 0)
                        {
                            return false;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // i counts rounds, not stored rectangles, so a successful pick that returns
                    // null points still moves past the first-round abort rule.
                    ++i;
                    if (p1 != null && p2 != null)
                    {
                        // Both corners go through CheckUCSMatrix by ref before they are stored, so
                        // PlacePoints holds the adjusted values.
                        CadUtility.CheckUCSMatrix(dwgfile, ref p1);
                        CadUtility.CheckUCSMatrix(dwgfile, ref p2);
                        PlacePoints place = new PlacePoints(p1 as double[], p2 as double[]);
                        placePoints.Add(place);
                        // AddTempPlaces gets the whole list collected so far and no label point,
                        // so the temporary marks grow with each rectangle.
                        ECheckPoint.AddTempPlaces(dwgfile, srcLayerName,
                            shapeype,
                            placePoints, null);
                    }
                }
            }
            else
            {
                // Single mode makes exactly one corner-pair attempt; a failure returns before
                // anything is drawn.
                if (!CadUtility.SelectCornerPoint(dwgfile, scanName, scanName1, out p1,
                       out p2))
                {
                    return false;
                }
                if (p1 != null && p2 != null)
                {
                    CadUtility.CheckUCSMatrix(dwgfile, ref p1);
                    CadUtility.CheckUCSMatrix(dwgfile, ref p2);
                    PlacePoints place = new PlacePoints(p1 as double[], p2 as double[]);
                    placePoints.Add(place);
                    ECheckPoint.AddTempPlaces(dwgfile, srcLayerName,
                        shapeype,
                        placePoints, null);
                }
            }

            // This catches picks that reported success but returned null corners, which leaves the
            // list empty.
            if (placePoints.Count == 0)
            {
                return false;
            }

            // A null or Missing.Value result means no point was picked; the temporary marks are
            // removed before returning false, so callers never clean up after this path.
            pText = CadUtility.SelectPoint(dwgfile, scanName2);
            if (pText == null || pText == System.Reflection.Missing.Value)
            {
                ECheckPoint.RemoveTempPlaces(dwgfile, placePoints);
                return false;
            }
            CadUtility.CheckUCSMatrix(dwgfile, ref pText);
            textPoint = pText as double[];
            // The final call adds the label point to the temporary marks, and they stay in the
            // drawing for Run to use or remove.
            ECheckPoint.AddTempPlaces(dwgfile,
                srcLayerName, shapeype, placePoints, textPoint);
            return true;
        }

        /// <summary>
        /// Returns true in two cases. The first is a workflow task file whose task row exists,
        /// whose work item is open, whose check layer can be ensured and which passes
        /// IsVerifyWfTask. The second is a non-workflow file that IsRealTimeCheckFile accepts and
        /// whose layer can be ensured. The ref parameters carry the file ID, name, version and file
        /// kind back to Run.
        /// </summary>
        public static bool CheckEnableAdd(string dwgfile,
            ref int fileid,
            ref string filename,
            ref bool isWfTaskFile,
            ref bool isRealTimeCheck,
            ref int fileVersionNo)
        {
            BIMDesignPanel bimDesign = BIMDesignPanel.Instance;

            // Files that are neither workflow task files nor work-area files are refused with a
            // message.
            if (!bimDesign.IsWfTaskFile(dwgfile) &&
                !bimDesign.IsWorkAreaFile(dwgfile))
            {
                BIMHelper.ShowMessage("当前图纸文件不是任务中文件。请先生成成任务中文件。");
                return false;
            }

            string layerName = ECheckPoint.GetCurrentCheckLayer();

            isWfTaskFile = BIMDesignPanel.Instance.IsWfTaskFile(dwgfile);

            isRealTimeCheck = false;
            if (isWfTaskFile)
            {
                //数据行
                System.Data.DataRow drWfTask = BIMDesignPanel.Instance.GetWfTaskRow(dwgfile);
                if (drWfTask == null || !isWfTaskFile)
                {
                    BIMHelper.ShowMessage("没有在实时校审工作空间中打开文件。");
                    return false;
                }

                #region 判断工作项是否已经关闭
                // A closed work item refuses the add before the layer is touched.
                bool workItemIsClosed = FlowService.WorkItemIsClosed(BIMHelper.GetWorkItemID(drWfTask));
                if (workItemIsClosed)
                {
                    BIMHelper.ShowMessage("任务处于已关闭状态。");
                    return false;
                }
                #endregion

                // The layer is ensured before the IsVerifyWfTask test, so it may be created even
                // when that test then refuses the add.
                if (!ECheckPoint.CheckAndCreateLayer(dwgfile, layerName, true))
                {
                    return false;
                }

                if (!BIMHelper.IsVerifyWfTask(drWfTask))
                {
                    BIMHelper.ShowMessage("当前不是所有类型工作项允许发布指标的工作项对象。");
                    return false;
                }

                // For workflow files, the file ID, name and version all come from the workflow
                // file link.
                fileid = BIMDesignPanel.Instance.GetWfFileLinkFileID(dwgfile, out filename, out fileVersionNo);
                return true;
            }
            else
            {
                // Outside a workflow the file name is the path's last part, and
                // IsRealTimeCheckFile supplies the ID and version.
                filename = System.IO.Path.GetFileName(dwgfile);
                isRealTimeCheck = ECheckPoint.IsRealTimeCheckFile(dwgfile, out fileid, out fileVersionNo);
                if (isRealTimeCheck)
                {
                    if (!ECheckPoint.CheckAndCreateLayer(dwgfile, layerName, true))
                    {
                        return false;
                    }
                }
            }
            // A work-area file that is not a real-time check file ends here with false and no
            // message.
            return isRealTimeCheck;
        }
    }
    /// <summary>
    /// 在多边形内标注校审图框
    /// </summary>
    public class AddECheckPoint2 : AddECheckPoint
    {
        /// <summary>
        /// This is the only behavioural difference from the base command: SelectPoints loops for
        /// several rectangles.
        /// </summary>
        public override bool MultiPlacePoints
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Run only forwards to the base; the multi-rectangle behaviour comes from the virtual
        /// MultiPlacePoints that the base reads.
        /// </summary>
        public override void Run(object sender)
        {
            base.Run(sender);
        }
    }
}
