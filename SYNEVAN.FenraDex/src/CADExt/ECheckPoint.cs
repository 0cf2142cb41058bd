namespace SYNEVAN.FenraDex.CADExt
{
    using System;
    using System.Collections.Generic;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;
    using System.IO;
    using SYNEVAN.FenraDex.Forms;
    using System.Data;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using System.ComponentModel;
    using SYNEVAN.FenraDex.Forms.ECheck;

    /// <summary>
    /// 检查点。
    /// </summary>
    /// <remarks>
    /// DwgTransManager.CreateLayerTransaction
    /// </remarks>
    internal class ECheckPoint
    {
        /// <summary>
        /// 校审文字中代表当前图块名的占位符
        /// </summary>
        internal const string CurrBlockNameTag = "CurrBlockName";
        internal const string POINT_FLAG = "POINT_FLAG";

        #region 属性

        /// <summary>
        /// 是否拷贝后的名字
        /// </summary>
        internal const string c_CopyFlag = "_Copy_";

        /// <summary>
        /// Name of the text style that RemoveECheckStyle erases from a drawing's text style table
        /// when review layers are removed.
        /// </summary>
        internal const string c_ECheckStyle = "ECheck";

        /// <summary>
        /// Suffix that marks review layers and review block names; GetCurrentCheckLayer appends it,
        /// and the layer and block scans in this class find marks by testing names for it with
        /// Contains, so user "li" works on layer "li_ECheck" and copy layers such as
        /// "li_ECheck_Copy__153012" still match.
        /// </summary>
        internal const string c_ECheckSuffix = "_ECheck";

        /// <summary>
        /// 可选字体
        /// </summary>
        private static List<string> s_FontNames = new List<string>();

        /// <summary>
        /// 发生变化的图层
        /// </summary>
        private static Dictionary<string, List<string>> s_changedLayers = new Dictionary<string, List<string>>();

        /// <summary>
        /// 实时校审文件记录缓存
        /// </summary>
        private static Dictionary<string, DataRow> s_ctFileRows = new Dictionary<string, DataRow>();

        /// <summary>
        /// 校审点位置缓存
        /// </summary>
        private static Dictionary<string, Point3d> s_eCheckPointPositions = new Dictionary<string, Point3d>();

        #endregion

        #region 公共方法

        /// <summary>
        /// 获取是否使用截屏
        /// </summary>
        public static bool UseScreenshot
        {
            // Read from the BIM configuration on every access, not cached; only the exact string
            // "1" turns screenshots on, so "true", " 1" or an empty value all read as off.
            get { return BIMConfig.GetBIMValue("ECheck_Affix") == "1"; }
        }

        /// <summary>
        /// 是否使用上传多个附件
        /// </summary>
        public static bool UseUploadAffixs
        {
            // Same rule as UseScreenshot: only the exact configured value "1" enables uploading
            // several attachments through UploadAffixs.
            get { return BIMConfig.GetBIMValue("ECheck_UploadAffixs") == "1"; }
        }

        /// <summary>
        /// 获取截屏附件ID
        /// </summary>
        /// <param name="fileNamePrefix"></param>
        /// <returns></returns>
        public static string GetScreenshotAffixID(string fileNamePrefix)
        {
            CadApp.Active(true); // 激活CAD
            string fileid_ver = null;
            string imageid = null;

            // The one-second pause blocks the calling thread before the capture form is created;
            // when this runs on the CAD thread the application does not respond during that
            // second.
            System.Threading.Thread.Sleep(1000);
            using (var frm = new FrmScreen())
            {
                // The capture file name is the prefix, an underscore, fourteen digits of local
                // time to the second and ".png", e.g. prefix "A" gives "A_" plus the timestamp
                // plus ".png"; two captures in the same second get the same name.
                frm.FileName = fileNamePrefix + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
                // Only an OK dialog result with a non-empty image path leads to an upload; a
                // cancelled dialog or an empty path skips it and the method returns null.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    if (!string.IsNullOrEmpty(frm.ImagePath))
                    {
                        var bf = new BIMFile("上传截屏");
                        using (var progress = new Progress(bf.UploadStep, "正在上传截屏图片到服务器..."))
                        {
                            string proj_id = "截屏";
                            // Upload3 fills imageid and fileid_ver through ref; only imageid is
                            // returned, and the project id sent is the fixed text "截屏" rather than
                            // the current project id.
                            bf.Upload3(progress, frm.ImagePath, proj_id, ref imageid, ref fileid_ver);
                        }
                    }
                }
            }

            // Null when the dialog was cancelled, no image path was set, or the upload left
            // imageid unassigned; callers must treat null as no attachment.
            return imageid;
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        public static void ClearCache()
        {
            // Only the file-row cache that IsRealTimeCheckFile fills is emptied; the changed-layer
            // lists and the cached block positions are kept.
            s_ctFileRows.Clear();
        }

        /// <summary>
        /// 获取当前校审层名称
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentCheckLayer()
        {
            // The default check layer is the signed-in user name plus "_ECheck", e.g. user "li"
            // gives "li_ECheck".
            return GetCurrentCheckLayer(WebService.s_UserName);
        }

        /// <summary>
        /// 获取当前校审层名称
        /// </summary>
        /// <param name="srcLayerName"></param>
        /// <returns></returns>
        public static string GetCurrentCheckLayer(string srcLayerName)
        {
            // Appends the suffix without looking at the input, so a name already ending in
            // "_ECheck" gets it a second time, e.g. "li_ECheck" becomes "li_ECheck_ECheck";
            // CheckECheckLayer calls this only after testing that the suffix is absent.
            return srcLayerName + c_ECheckSuffix;
        }

        /// <summary>
        /// 检测cad文件
        /// </summary>
        /// <param name="dwgfile"></param>
        /// <returns></returns>
        public static string CheckDwgFile(string dwgfile)
        {
            // The extension comparison is ordinal and case-sensitive, so "a.ZIP" is returned
            // unchanged and is not unpacked; only a lower-case ".zip" path is replaced.
            if (string.Equals(Path.GetExtension(dwgfile), ".zip"))
            {
                // UnZip receives the path by ref and may overwrite it with the unpacked file's
                // path; whatever value it leaves in dwgfile is what the caller gets back.
                BIMHelper.UnZip(dwgfile, ref dwgfile);
            }
            return dwgfile;
        }

        /// <summary>
        /// Parses an "x,y,z" string into three doubles; null or empty input gives null. Fewer than
        /// three comma parts throw IndexOutOfRangeException and non-numeric parts throw
        /// FormatException. double.Parse uses the current culture, the same culture the ToString
        /// calls in GetPlacePointsStr and GetECheckJSON write with, so strings round-trip on one
        /// machine, e.g. "10,5,0" gives {10, 5, 0}.
        /// </summary>
        private static double[] GetPoint(string pointStr)
        {
            if (string.IsNullOrEmpty(pointStr))
            {
                return null;
            }
            else
            {
                var ptss = pointStr.Split(',');
                return new double[] { double.Parse(ptss[0]), double.Parse(ptss[1]), double.Parse(ptss[2]) };
            }
        }

        /// <summary>
        /// 获取校审点位置
        /// </summary>
        /// <param name="placePoints_str"></param>
        /// <returns></returns>
        public static List<PlacePoints> GetPlacePoints(string placePoints_str)
        {
            // Never returns null: null or empty input gives an empty list, which Add then rejects
            // because it needs at least one place.
            var placePoints = new List<PlacePoints>();
            if (!string.IsNullOrEmpty(placePoints_str))
            {
                // Places are separated by '|' and each place is "point1;point2", e.g.
                // "0,0,0;10,5,0|20,20,0;30,25,0" yields two places, the first from (0,0,0) to
                // (10,5,0).
                var ppss = placePoints_str.Split('|');
                for (int i = 0; i < ppss.Length; i++)
                {
                    var pointStr = ppss[i];
                    string[] pss = pointStr.Split(';');
                    double[] point1 = GetPoint(pss[0]);
                    // A place string without ';' leaves pss with one element, so pss[1] throws
                    // IndexOutOfRangeException and the whole parse fails.
                    double[] point2 = GetPoint(pss[1]);

                    // A half that is empty becomes a null array in PlacePoints, e.g. "0,0,0;"
                    // gives Point1 {0,0,0} and a null Point2; code that reads Point2[0] later then
                    // throws NullReferenceException.
                    placePoints.Add(new PlacePoints(point1, point2));
                }
            }
            return placePoints;
        }

        /// <summary>
        /// 获取校审点位置
        /// </summary>
        /// <param name="checkPointData"></param>
        /// <param name="placePoints"></param>
        /// <param name="textPoint"></param>
        public static void GetPoints(Dictionary<string, object> checkPointData, ref List<PlacePoints> placePoints, out double[] textPoint)
        {
            // textPoint stays null unless the data holds a parsable text point; with null data the
            // caller's placePoints list is left exactly as it was, neither created nor cleared.
            textPoint = null;
            if (checkPointData != null)
            {
                // A null list is replaced by a new one and an existing list is cleared and reused,
                // so the caller's reference, passed by ref, ends up holding only the new places.
                if (placePoints == null)
                {
                    placePoints = new List<PlacePoints>();
                }
                else
                {
                    placePoints.Clear();
                }

                // Data with "placePoints_str" can describe several places; without it the separate
                // keys point1_str and point2_str always form exactly one place.
                if (checkPointData.ContainsKey("placePoints_str")) // 具体校审点
                {
                    // A key that is present with a null value becomes a null string here, which
                    // GetPlacePoints turns into an empty list of places.
                    string placePoints_str = checkPointData["placePoints_str"] == null ? null : checkPointData["placePoints_str"].ToString();
                    string textPoint_str = checkPointData.ContainsKey("textPoint_str") ? checkPointData["textPoint_str"].ToString() : null;
                    var pp = GetPlacePoints(placePoints_str);
                    // AddRange copies the parsed places into the caller's list instance instead of
                    // swapping the reference, which keeps the ref semantics described above.
                    placePoints.AddRange(pp.ToArray());
                    textPoint = GetPoint(textPoint_str);
                }
                else
                {
                    string point1_str = checkPointData.ContainsKey("point1_str") ? checkPointData["point1_str"].ToString() : null;
                    string point2_str = checkPointData.ContainsKey("point2_str") ? checkPointData["point2_str"].ToString() : null;
                    string textPoint_str = checkPointData.ContainsKey("textPoint_str") ? checkPointData["textPoint_str"].ToString() : null;
                    double[] point1 = GetPoint(point1_str);
                    double[] point2 = GetPoint(point2_str);
                    // One place is added in this branch even when both point keys are missing, so
                    // the result is a list with one place holding null arrays rather than an empty
                    // list.
                    placePoints.Add(new PlacePoints(point1, point2));
                    textPoint = GetPoint(textPoint_str);
                }
            }
        }

        /// <summary>
        /// 添加校审块内容
        /// </summary>
        /// <param name="username">当前用户名</param>
        /// <param name="dwgfile">dwg文件路径</param>
        /// <param name="blockName">块参照名称</param>
        /// <param name="srcLayerName">源需要添加到的图层名称</param>
        /// <param name="eChecText">校审文字</param>
        /// <param name="eCheckJSON">校审点JSON</param>
        public static bool Add(string username, string dwgfile, string blockName, string srcLayerName, string eChecText, string eCheckJSON, DataRow echeckRow)
        {
            // Returns false without opening the drawing when the file does not exist or when the
            // block name, text or JSON is empty; a .zip path passes this test because the zip file
            // itself exists.
            if (!File.Exists(dwgfile))
            {
                return false;
            }

            if (string.IsNullOrEmpty(blockName))
            {
                return false;
            }

            if (string.IsNullOrEmpty(eChecText))
            {
                return false;
            }

            if (string.IsNullOrEmpty(eCheckJSON))
            {
                return false;
            }

            #region 解析JSON

            double[] textPoint = null;
            var placePoints = new List<PlacePoints>();
            // The JSON is read into a loose key/value map, so numbers arrive as whatever type the
            // JSON library chooses; the Convert calls below normalise them to int, short and
            // double.
            var checkPointData = JsonUtil.DeserializeObject<Dictionary<string, object>>(eCheckJSON);
            GetPoints(checkPointData, ref placePoints, out textPoint);
            #endregion

            // Each optional key has a fallback: shape 0, colour index 0, null style and font, zero
            // width and height, and a null space name that the inner Add turns into the current
            // model space.
            int shapeype = checkPointData.ContainsKey("shape_type") ? Convert.ToInt32(checkPointData["shape_type"]) : 0;
            short colorIndex = checkPointData.ContainsKey("color_index") ? Convert.ToInt16(checkPointData["color_index"]) : (short)0;
            string textStyle = checkPointData.ContainsKey("text_style") ? checkPointData["text_style"].ToString() : null;
            string textFont = checkPointData.ContainsKey("text_font") ? checkPointData["text_font"].ToString().ToString() : null;
            double textWidth = checkPointData.ContainsKey("text_width") ? Convert.ToDouble(checkPointData["text_width"]) : 0;
            double textHeight = checkPointData.ContainsKey("text_height") ? Convert.ToDouble(checkPointData["text_height"]) : 0;
            string spaceName = checkPointData.ContainsKey("spaceName") ? checkPointData["spaceName"].ToString() : null;

            // A missing text point or an empty place list returns false before any lock or
            // transaction is taken; the other values are not validated here.
            if (textPoint == null)
            {
                return false;
            }

            if (placePoints.Count == 0)
            {
                return false;
            }

            // Returns true once the inner Add has been called, regardless of its own result, so a
            // drawing that could not be found or a layer that could not be created is still
            // reported as success here.
            Add(username, dwgfile, blockName, srcLayerName, shapeype, placePoints, textPoint, colorIndex, eChecText, textStyle, textFont, textWidth, textHeight, spaceName, echeckRow);
            return true;
        }

        /// <summary>
        /// 获取校审点的颜色
        /// </summary>
        /// <param name="text"></param>
        /// <param name="echeckRow"></param>
        /// <param name="colorIndex"></param>
        /// <returns></returns>
        private static short GetColorIndex(string text, DataRow echeckRow, short colorIndex)
        {
            // Precedence: a pass text first gives colour 90 through GetPassColorIndex(1, 90); then
            // a row whose E_Check column is exactly "通过" gives 90; then a non-empty Color_Index on
            // the row; otherwise the passed colour stays. E.g. text "通过" ignores the row entirely,
            // while text "gap" with Color_Index "3" gives 3.
            bool isPassPoint = IsPassECheckPoint(text);
            if (isPassPoint)
            {
                colorIndex = GetPassColorIndex(1, 90);
            }
            else if (echeckRow != null)
            {
                if (echeckRow.Table.Columns.Contains("E_Check"))
                {
                    isPassPoint = echeckRow["E_Check"].ToString() == "通过";
                }
                else
                {
                    isPassPoint = false;
                }
                if (isPassPoint)
                {
                    colorIndex = 90;
                }
                else if (echeckRow.Table.Columns.Contains("Color_Index") && echeckRow["Color_Index"].ToString().Length > 0)
                {
                    // short.Parse throws FormatException on non-numeric Color_Index text, unlike
                    // GetColorIndex(DataRow), which uses TryParse and never throws on that column.
                    colorIndex = short.Parse(echeckRow["Color_Index"].ToString());
                }
            }

            return colorIndex;
        }

        /// <summary>
        /// 添加校审点，图层为登陆用户名+_ECheck
        /// </summary>
        /// <param name="dwgfile">文档路径</param>
        /// <param name="blockName">块参照名</param>
        /// <param name="shapeype">符号类型 0多段线；1矩形；2椭圆</param>
        /// <param name="placePoints">校审点位置</param>
        /// <param name="textPoint">文字位置</param>
        /// <param name="colorIndex">颜色</param>
        /// <param name="text">文字内容</param>
        /// <param name="textStyle">内容样式名称</param>
        /// <param name="textFont">字体</param>
        /// <param name="textWidth">文字宽度</param>
        /// <param name="textHeight">文字高度</param>
        /// <param name="spaceName">CAD布局名称</param>
        public static bool Add(string dwgfile, string blockName, int shapeype, List<PlacePoints> placePoints, double[] textPoint,
            short colorIndex, string text, string textStyle, string textFont, double textWidth, double textHeight, string spaceName)
        {
            // The signed-in user name is used both as the author prefix for the text and as the
            // source layer name, so the mark lands on that user's "_ECheck" layer; no row is
            // passed, so only a pass text can change the colour.
            return Add(WebService.s_UserName, dwgfile, blockName, WebService.s_UserName, shapeype, placePoints, textPoint,
                colorIndex, text, textStyle, textFont, textWidth, textHeight, spaceName, null);
        }

        /// <summary>
        /// 添加校审点，图层为登陆用户名+_ECheck
        /// </summary>
        /// <param name="username">当前用户名</param>
        /// <param name="dwgfile">文档路径</param>
        /// <param name="blockName">块参照名</param>
        /// <param name="toLayerName">图层名称</param>
        /// <param name="shapeype">符号类型 0多段线；1矩形；2椭圆</param>
        /// <param name="placePoints">校审点位置</param>
        /// <param name="textPoint">文字位置</param>
        /// <param name="colorIndex">颜色</param>
        /// <param name="text">文字内容</param>
        /// <param name="textStyle">内容样式名称</param>
        /// <param name="textFont">字体</param>
        /// <param name="textWidth">文字宽度</param>
        /// <param name="textHeight">文字高度</param>
        /// <param name="spaceName">CAD布局名称</param>
        public static bool Add(string username, string dwgfile, string blockName, string toLayerName, int shapeype, List<PlacePoints> placePoints, double[] textPoint,
            short colorIndex, string text, string textStyle, string textFont, double textWidth, double textHeight, string spaceName, DataRow echeckRow)
        {
            // A .zip path is replaced by the path of its unpacked drawing before anything is
            // looked up.
            dwgfile = CheckDwgFile(dwgfile);
            // A "pass" text or a "通过" row overrides the given colour with 90; otherwise a
            // non-empty Color_Index column on the row wins.
            colorIndex = GetColorIndex(text, echeckRow, colorIndex);

            // All edits to one drawing go through the same per-file monitor, so concurrent callers
            // are serialised per file.
            object syncObj = DwgLocker.GetGlobalLocker(dwgfile);
            // The monitor is entered before the try so that the Exit in finally only ever runs for
            // a monitor this thread actually holds.
            Monitor.Enter(syncObj);
            try
            {
                try
                {
                    // A null document returns false before the document lock or any transaction is
                    // created, so nothing in the drawing changes.
                    var arxDoc = DwgHelper.GetArxDocument(dwgfile);
                    if (arxDoc == null)
                    {
                        return false;
                    }

                    #region 修改文档
                    // The document lock is taken before the transaction and released after it,
                    // since nested using blocks dispose in reverse order.
                    using (var dwgLocker = new DwgLocker(arxDoc))
                    using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                    {
                        try
                        {
                            // May rewrite toLayerName to the "_ECheck" layer and may create that
                            // layer; on failure it has already committed the transaction and shown
                            // a message.
                            if (!CheckECheckLayer(arxDoc.Database, trans, ref toLayerName))
                            {
                                return false;
                            }

                            // 设置新的位置信息
                            ClearTempEntities(trans, placePoints);
                            // Counts the outlines that have the text at or left of their left
                            // edge; comparing it with placePoints.Count below chooses the MText
                            // attachment.
                            int eCheck_Count = 0;
                            // Collects everything for the block definition in drawing order: for
                            // each place its outline first, then its leader (or the arrow strokes
                            // around the leader for shape 4), and finally the MText.
                            List<Entity> entities = new List<Entity>();

                            // 计算校审点矩形的最小坐标（用于定位块参照的位置）
                            var minPoint = GetMinPoint(placePoints);
                            // The text point is stored relative to minPoint because the block
                            // reference is inserted at minPoint; e.g. text at (120,80) with
                            // minPoint (100,50) is stored at (20,30) inside the block and lands
                            // back at (120,80) in the drawing.
                            var textPoint2 = new Point3d(textPoint[0] - minPoint.X, textPoint[1] - minPoint.Y, 0);

                            // Each place contributes at most one outline and exactly one leader;
                            // shape 4 contributes no outline but three lines, which GetECheckPoint
                            // later relies on when it counts lines in threes.
                            foreach (var place in placePoints)
                            {
                                double[] point1 = place.Point1;
                                double[] point2 = place.Point2;

                                // 根据校审点位置生成校审矩形，并添加到队列中
                                // 计算校审点矩形的最小坐标（用于定位块参照的位置）
                                double mix = Math.Min(point1[0], point2[0]);
                                double max = Math.Max(point1[0], point2[0]);
                                double miy = Math.Min(point1[1], point2[1]);
                                double may = Math.Max(point1[1], point2[1]);
                                // Each outline is rebuilt from its normalised corners, so point1
                                // and point2 may arrive in any order; e.g. (10,5) and (2,9) give a
                                // box from (2,5) to (10,9) before minPoint is subtracted.
                                var p1 = new Point3d(mix - minPoint.X, miy - minPoint.Y, 0);
                                var p2 = new Point3d(max - minPoint.X, may - minPoint.Y, 0);
                                // Both anchors stay at the block origin for shape values outside 0
                                // to 4, so an unknown shape draws no outline and its leader starts
                                // at minPoint in the drawing.
                                Point3d tLine_point = new Point3d();
                                Point3d fLine_point = new Point3d();
                                // For shapes 0 and 1 the leader anchors are the top-right corner
                                // (tLine) and top-left corner (fLine) of the box, e.g. box
                                // (0,0)-(20,10) gives (20,10) and (0,10); the value 4 is passed on
                                // to CreatePolylineArcs unchanged.
                                if (shapeype == 0)
                                {
                                    var pl = DwgHelper.CreatePolylineArcs(p1, p2, 4);
                                    tLine_point = new Point3d(p2.X, p2.Y, 0);
                                    fLine_point = new Point3d(p1.X, p2.Y, 0);
                                    entities.Add(pl);
                                }
                                else if (shapeype == 1)
                                {
                                    var pl = DwgHelper.CreateRectangle(p1, p2);
                                    tLine_point = new Point3d(p2.X, p2.Y, 0);
                                    fLine_point = new Point3d(p1.X, p2.Y, 0);
                                    entities.Add(pl);
                                }
                                else
                                {
                                    if (shapeype == 2)
                                    {
                                        var el = DwgHelper.CreateEllipse(p1, p2);
                                        // Halving the Y coordinate divides the block-relative top
                                        // edge by two, which matches the vertical middle only when
                                        // the outline's bottom sits at minPoint.Y.
                                        tLine_point = new Point3d(p2.X, p2.Y / 2d, 0);
                                        fLine_point = new Point3d(p1.X, p2.Y / 2d, 0);
                                        entities.Add(el);
                                    }
                                    else if (shapeype == 3)
                                    {
                                        var el = DwgHelper.CreateCircle(p1, p2);
                                        // For a circle the anchors are the rightmost and leftmost
                                        // points of its horizontal diameter, taken from the circle
                                        // that was created rather than from the box corners.
                                        tLine_point = new Point3d(el.Center.X + el.Radius, el.Center.Y, 0);
                                        fLine_point = new Point3d(el.Center.X - el.Radius, el.Center.Y, 0);
                                        entities.Add(el);
                                    }
                                    else if (shapeype == 4)
                                    {
                                        // Shape 4 creates no outline here; only the anchors are
                                        // set, using the same halved-Y rule as the ellipse branch.
                                        tLine_point = new Point3d(p2.X, p2.Y / 2d, 0);
                                        fLine_point = new Point3d(p1.X, p2.Y / 2d, 0);
                                    }
                                }

                                // Starts with the right-side anchor, which is kept when the text
                                // lies to the right of the outline's left edge.
                                var tl_p1 = tLine_point;
                                // When the text lies left of or on the left edge of this outline,
                                // the leader starts from the left-side point and the outline is
                                // counted as "text on the left".
                                if (textPoint[0] <= Math.Min(point1[0], point2[0]))
                                {
                                    eCheck_Count++;
                                    tl_p1 = fLine_point;
                                }
                                // For polyline and rectangle outlines with the text below them,
                                // the leader start is dropped by the outline height so it leaves
                                // from the bottom edge rather than the top.
                                if ((shapeype == 0 || shapeype == 1) && textPoint[1] < Math.Min(point1[1], point2[1]))
                                {
                                    tl_p1 = new Point3d(tl_p1.X, tl_p1.Y - Math.Abs(point1[1] - point2[1]), 0);
                                }
                                // The leader runs from the chosen anchor to the block-relative
                                // text point, which is also where the MText is located, so leader
                                // and text meet.
                                var line = new Line();
                                line.StartPoint = tl_p1;
                                line.EndPoint = textPoint2;
                                if (shapeype == 4)
                                {
                                    // Shape 4 draws no outline, only an arrow: two 30-degree side
                                    // strokes, each a tenth of the leader length, rotated about
                                    // the leader start.
                                    double angle = Math.PI / 6d;
                                    var line_side1 = new Line();
                                    line_side1.StartPoint = tl_p1;
                                    // The side stroke end is the point at 10% along the leader,
                                    // rotated +30 degrees about the leader start.
                                    line_side1.EndPoint = line.GetPointAtDist(line.Length * 0.1).TransformBy(Matrix3d.Rotation(angle, Vector3d.ZAxis, tl_p1));
                                    var line_side2 = new Line();
                                    line_side2.StartPoint = tl_p1;
                                    // The second stroke is the same point rotated by -30 degrees,
                                    // so the two strokes open symmetrically around the leader and
                                    // form an arrowhead at its start.
                                    line_side2.EndPoint = line.GetPointAtDist(line.Length * 0.1).TransformBy(Matrix3d.Rotation(angle * -1d, Vector3d.ZAxis, tl_p1));
                                    entities.Add(line_side1);
                                    // The leader is placed between the two side strokes, so each
                                    // shape-4 place adds exactly three Line entities to the
                                    // definition.
                                    entities.Add(line);
                                    entities.Add(line_side2);
                                }
                                else
                                {
                                    entities.Add(line);
                                }
                            }

                            // 创建MText实体
                            var mt = new MText();
                            mt.Width = textWidth;
                            mt.Location = textPoint2;
                            mt.TextHeight = textHeight;
                            // Adds the "user：" prefix unless the text already starts with it, so a
                            // text loaded back from a block does not gain the prefix twice.
                            SetContents(mt, username, text);
                            // The text anchors bottom-right only when every outline has the text
                            // to its left; one outline with the text to its right switches it to
                            // bottom-left.
                            mt.Attachment = eCheck_Count == placePoints.Count ?
                                AttachmentPoint.BottomRight : AttachmentPoint.BottomLeft;
                            // The text style is looked up or created inside the same transaction
                            // from the given style name and font, before the MText is added to the
                            // definition.
                            mt.TextStyle = DwgHelper.CreateTextStyle(arxDoc.Database, trans, textStyle, textFont);
                            entities.Add(mt);

                            // Every entity, the MText included, gets the final colour, and the
                            // block reference below gets it too.
                            foreach (var entity in entities)
                            {
                                entity.ColorIndex = colorIndex;
                            }

                            // 创建块参照
                            BlockTableRecord ownerBlockRecord = null;
                            // An empty space name places the mark in the current model space;
                            // otherwise the named layout is fetched and its block record is opened
                            // for write as the owner.
                            if (string.IsNullOrEmpty(spaceName))
                            {
                                ownerBlockRecord = BlockHelper.GetCurrModelSpaceBlock(trans, arxDoc.Database, OpenMode.ForWrite);
                            }
                            else
                            {
                                var layout = DwgHelper.GetLayout(arxDoc.Database, trans, spaceName, false);
                                ownerBlockRecord = trans.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite) as BlockTableRecord;
                            }
                            // All outlines, leaders and the text go into one block definition
                            // named blockName; the block name is what later lookups, updates and
                            // server rows key on.
                            var blockid = BlockHelper.CreateBlock(arxDoc.Database, trans, blockName, entities);
                            // Inserting at minPoint moves every block-relative entity back to its
                            // drawing coordinates, the inverse of the subtraction done when the
                            // entities were built.
                            var blkRef = new BlockReference(minPoint, blockid);
                            blkRef.ColorIndex = colorIndex;
                            blkRef.Layer = toLayerName;
                            // Only drawings that report using a UCS matrix have CheckUCSMatrix
                            // applied to the new reference before it is appended.
                            if (CadUtility.IsUseUCSMatrix(arxDoc.Database))
                            {
                                CadUtility.CheckUCSMatrix(arxDoc.Database, blkRef);
                            }

                            // The reference must be appended to its owner record before
                            // AddNewlyCreatedDBObject registers it with the transaction; in the
                            // other order the object has no database.
                            ownerBlockRecord.AppendEntity(blkRef);
                            trans.AddNewlyCreatedDBObject(blkRef, true);
                            // Records the insertion point so a later position comparison does not
                            // report this fresh block as moved.
                            CacheECheckPosition(blkRef);
                        }
                        finally
                        {
                            // The transaction is committed in finally even after an early return
                            // or exception, so partial changes made before a failure are kept.
                            trans.Commit();
                        }
                    }
                    #endregion
                }
                catch (System.Exception e)
                {
                    Log.Write(e);
                }
            }
            finally
            {
                Monitor.Exit(syncObj);
            }

            // Returns true also when an exception was caught and logged; only a missing document
            // or layer returns false.
            return true;
        }

        /// <summary>
        /// 添加校审点的临时区域，提交成功后会移除。<see cref="ECheckPoint.Add"/>
        /// </summary>
        /// <param name="dwgfile">文档路径</param>
        /// <param name="toLayerName">图层名称</param>
        /// <param name="shapeype">符号类型 0多段线；1矩形；2椭圆</param>
        /// <param name="placePoints">校审点位置</param>
        /// <param name="textPoint">文字位置</param>
        public static void AddTempPlaces(string dwgfile, string toLayerName, int shapeype, List<PlacePoints> placePoints, double[] textPoint)
        {
            // Draws a preview of the places straight into the drawing, without a block, and
            // records the entities on each place so that a later Add or RemoveTempPlaces can erase
            // them by ObjectId.
            dwgfile = CheckDwgFile(dwgfile);

            object syncObj = DwgLocker.GetGlobalLocker(dwgfile);
            Monitor.Enter(syncObj);

            try
            {
                var arxDoc = DwgHelper.GetArxDocument(dwgfile);
                if (arxDoc == null)
                {
                    return;
                }

                #region 修改文档
                using (var dwgLocker = new DwgLocker(arxDoc))
                using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                {
                    try
                    {
                        // A review layer that is missing and cannot be created stops the preview
                        // before anything is drawn; the transaction is still committed in finally.
                        if (!CheckECheckLayer(arxDoc.Database, trans, ref toLayerName))
                        {
                            return;
                        }

                        // 设置新的位置信息
                        ClearTempEntities(trans, placePoints);
                        int eCheck_Count = 0;
                        Point3d textPoint2 = new Point3d();
                        List<Entity> entities = new List<Entity>();
                        // With a null text point only the outlines are drawn, with no leaders, and
                        // eCheck_Count stays 0.
                        if (textPoint != null)
                        {
                            // Temporary places use absolute drawing coordinates, unlike Add,
                            // because they are appended straight into the drawing without a block.
                            textPoint2 = new Point3d(textPoint[0], textPoint[1], 0);
                        }

                        foreach (var place in placePoints)
                        {
                            double[] point1 = place.Point1;
                            double[] point2 = place.Point2;

                            // 根据校审点位置生成校审矩形，并添加到队列中
                            // 计算校审点矩形的最小坐标（用于定位块参照的位置）
                            double mix = Math.Min(point1[0], point2[0]);
                            double max = Math.Max(point1[0], point2[0]);
                            double miy = Math.Min(point1[1], point2[1]);
                            double may = Math.Max(point1[1], point2[1]);
                            // Corners are normalised as in Add but not shifted by a minimum point,
                            // because the preview is not placed inside a block.
                            var p1 = new Point3d(mix, miy, 0);
                            var p2 = new Point3d(max, may, 0);
                            Point3d tLine_point = new Point3d();
                            Point3d fLine_point = new Point3d();
                            // Shape 4 has no outline in the final block, but the preview still
                            // draws a rounded polyline so the area is visible.
                            if (shapeype == 0 || shapeype == 4)
                            {
                                var pl = DwgHelper.CreatePolylineArcs(p1, p2, 4);
                                tLine_point = new Point3d(p2.X, p2.Y, 0);
                                fLine_point = new Point3d(p1.X, p2.Y, 0);
                                entities.Add(pl);
                            }
                            else if (shapeype == 1)
                            {
                                var pl = DwgHelper.CreateRectangle(p1, p2);
                                tLine_point = new Point3d(p2.X, p2.Y, 0);
                                fLine_point = new Point3d(p1.X, p2.Y, 0);
                                entities.Add(pl);
                            }
                            else
                            {
                                if (shapeype == 2)
                                {
                                    var el = DwgHelper.CreateEllipse(p1, p2);
                                    tLine_point = new Point3d(p2.X, p2.Y / 2d, 0);
                                    fLine_point = new Point3d(p1.X, p2.Y / 2d, 0);
                                    entities.Add(el);
                                }
                                else if (shapeype == 3)
                                {
                                    var el = DwgHelper.CreateCircle(p1, p2);
                                    tLine_point = new Point3d(el.Center.X + el.Radius, el.Center.Y, 0);
                                    fLine_point = new Point3d(el.Center.X - el.Radius, el.Center.Y, 0);
                                    entities.Add(el);
                                }
                            }

                            // 创建校审提资的连线
                            if (textPoint != null)
                            {
                                var tl_p1 = tLine_point;
                                if (textPoint[0] <= Math.Min(point1[0], point2[0]))
                                {
                                    eCheck_Count++;
                                    tl_p1 = fLine_point;
                                }
                                if ((shapeype == 0 || shapeype == 1) && textPoint[1] < Math.Min(point1[1], point2[1]))
                                {
                                    tl_p1 = new Point3d(tl_p1.X, tl_p1.Y - Math.Abs(point1[1] - point2[1]), 0);
                                }
                                var line = new Line();
                                line.StartPoint = tl_p1;
                                line.EndPoint = textPoint2;
                                entities.Add(line);
                            }

                            // Preview entities use the colour for passFlag 2, which is colour
                            // index 1.
                            int passFlag = 2;
                            int eCheckCS = GetPassColorIndex(passFlag, 1);
                            // The loop runs over the whole accumulated list on every place, so a
                            // later place's TempEntities also holds entities of earlier places;
                            // ClearTempEntities tolerates the repeats through its per-entity
                            // catch.
                            foreach (var en in entities)
                            {
                                en.ColorIndex = eCheckCS;
                                // Each preview entity is remembered on its place so
                                // ClearTempEntities can erase it later by ObjectId.
                                place.TempEntities.Add(en);
                            }
                        }

                        // All preview entities are appended in one call after the loop; an entity
                        // only gets a real ObjectId once it is in the database, and
                        // ClearTempEntities needs those ids.
                        DwgHelper.AppendEntities(arxDoc.Database, trans, entities);
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
                #endregion
            }
            catch (System.Exception e)
            {
                Log.Write(e);
            }
            finally
            {
                Monitor.Exit(syncObj);
            }
        }

        /// <summary>
        /// 清除临时区域的实体
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="placePoints"></param>
        private static void ClearTempEntities(DwgTransaction trans, List<PlacePoints> placePoints)
        {
            // Erases each recorded preview through the caller's transaction; it takes no document
            // lock itself, so callers must already hold the lock and commit afterwards.
            try
            {
                foreach (var place in placePoints)
                {
                    if (place.TempEntities != null && place.TempEntities.Count > 0)
                    {
                        foreach (var entity in place.TempEntities)
                        {
                            try
                            {
                                // Failures on single entities are swallowed so one already-erased
                                // preview does not stop the rest from being removed.
                                var entity2 = trans.GetObject(entity.Id, OpenMode.ForWrite) as Entity;
                                if (entity2 != null)
                                {
                                    // Erase(true) marks the object erased inside the transaction;
                                    // the erase is kept only when the caller commits.
                                    entity2.Erase(true);
                                }
                            }
                            catch { }
                        }
                        // The list is cleared even when some erases failed, so the same ids are
                        // not tried again.
                        place.TempEntities.Clear();
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Write(e);
            }
        }

        /// <summary>
        /// 移除临时区域的实体
        /// </summary>
        /// <param name="dwgfile"></param>
        /// <param name="placePoints"></param>
        public static void RemoveTempPlaces(string dwgfile, List<PlacePoints> placePoints)
        {
            // Follows the same lock, transaction and commit pattern as AddTempPlaces, but only
            // erases the previews recorded on the places and clears their lists.
            dwgfile = CheckDwgFile(dwgfile);

            object syncObj = DwgLocker.GetGlobalLocker(dwgfile);
            Monitor.Enter(syncObj);

            try
            {
                var arxDoc = DwgHelper.GetArxDocument(dwgfile);
                if (arxDoc == null)
                {
                    return;
                }

                #region 修改临时区域的文档内容
                using (var dwgLocker = new DwgLocker(arxDoc))
                using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                {
                    try
                    {
                        ClearTempEntities(trans, placePoints);
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
                #endregion
            }
            catch (System.Exception e)
            {
                Log.Write(e);
            }
            finally
            {
                Monitor.Exit(syncObj);
            }
        }

        /// <summary>
        /// 检测校审层
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="toLayerName">校审层名称</param>
        public static bool CheckECheckLayer(Database db, DwgTransaction trans, ref string toLayerName)
        {
            // The check is a plain case-sensitive Contains; a name already holding "_ECheck"
            // anywhere is used as given.
            if (!toLayerName.Contains(c_ECheckSuffix))
            {
                // 为了防止在线私插的时候传进来的图层是报审图层，这里把它重置为当前用户的校审层
                toLayerName = GetCurrentCheckLayer(toLayerName);
            }

            // 获取校审层，如果没有则添加一个
            var layer = DwgHelper.GetLayer(db, trans, toLayerName);
            if (layer == null)
            {
                // The layer is created outside this transaction and then read again through it.
                CadUtility.CreateOnlineCheckLayer(db.Filename, toLayerName, null, true, false);
                layer = DwgHelper.GetLayer(db, trans, toLayerName);
            }

            if (layer == null)
            {
                trans.Commit();
                BIMHelper.ShowMessage(string.Format("图层[{0}]不存在！", toLayerName));
                // False makes Add and AddTempPlaces stop before drawing; the transaction has
                // already been committed above and the user has seen the message.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取校审点集合最左下角点
        /// </summary>
        /// <param name="placePoints"></param>
        /// <returns></returns>
        public static Point3d GetMinPoint(List<PlacePoints> placePoints)
        {
            // With an empty list the result is (double.MaxValue, double.MaxValue, 0); callers are
            // expected to pass at least one place.
            double xv = double.MaxValue;
            double yv = double.MaxValue;

            // Both corners of every place are scanned, so the result is the lower-left of the box
            // around all places, e.g. places (5,8)-(2,9) and (4,1)-(7,3) give (2,1,0); Z is always
            // 0.
            foreach (var place in placePoints)
            {
                xv = Math.Min(xv, place.Point1[0]);
                yv = Math.Min(yv, place.Point1[1]);
                xv = Math.Min(xv, place.Point2[0]);
                yv = Math.Min(yv, place.Point2[1]);
            }
            return new Point3d(xv, yv, 0);
        }

        /// <summary>
        /// 获取校审点集合最右上角点
        /// </summary>
        /// <param name="placePoints"></param>
        /// <returns></returns>
        public static Point3d GetMaxPoint(List<PlacePoints> placePoints)
        {
            // With an empty list the result is (double.MinValue, double.MinValue, 0).
            double xv = double.MinValue;
            double yv = double.MinValue;

            // Mirrors GetMinPoint, e.g. places (5,8)-(2,9) and (4,1)-(7,3) give (7,9,0); Z is
            // always 0.
            foreach (var place in placePoints)
            {
                xv = Math.Max(xv, place.Point1[0]);
                yv = Math.Max(yv, place.Point1[1]);
                xv = Math.Max(xv, place.Point2[0]);
                yv = Math.Max(yv, place.Point2[1]);
            }
            return new Point3d(xv, yv, 0);
        }

        /// <summary>
        /// 获取ObjectId值
        /// </summary>
        /// <param name="dwgfile"></param>
        /// <param name="blockName"></param>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public static long GetObjectID(string dwgfile, string blockName, string layerName)
        {
            // 0 stands for not found: a missing document, a missing block or a caught exception
            // all return 0.
            long id = 0;

            dwgfile = CheckDwgFile(dwgfile);

            object syncObj = DwgLocker.GetGlobalLocker(dwgfile);
            Monitor.Enter(syncObj);
            try
            {
                var arxDoc = DwgHelper.GetArxDocument(dwgfile);
                if (arxDoc == null)
                {
                    return id;
                }

                #region 修改文档
                using (var dwgLocker = new DwgLocker(arxDoc))
                using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                {
                    try
                    {
                        var blkRef = BlockHelper.GetBlockReference(dwgfile, arxDoc.Database, trans, OpenMode.ForRead, blockName, layerName);
                        if (blkRef == null)
                        {
                            return id;
                        }

                        // The reference's ObjectId is turned into a long through DwgHelper;
                        // GetSpaceName(string, long) accepts such a value and turns it back with
                        // DwgHelper.GetObjectId.
                        id = DwgHelper.GetObjectId(blkRef);
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
                #endregion
            }
            catch (System.Exception e)
            {
                Log.Write(e);
            }
            finally
            {
                Monitor.Exit(syncObj);
            }

            return id;
        }

        public static void ClearChangedLayers(string filepath)
        {
            // Empties the file's list but keeps its key; lookups use the exact path string, so a
            // differently spelled path to the same file is a separate entry.
            if (s_changedLayers.ContainsKey(filepath))
            {
                s_changedLayers[filepath].Clear();
            }
        }

        public static void SetChangeEntityLayer(string filepath, string layerName)
        {
            if (!s_changedLayers.ContainsKey(filepath))
            {
                // Per-file list of layers whose marks were removed; IsSubmitingEntityLayer treats
                // a listed layer as needing submission.
                s_changedLayers[filepath] = new List<string>();
            }

            // Duplicates are rejected with an exact, case-sensitive comparison, so "LI_ECheck" and
            // "li_ECheck" can both be stored.
            if (!s_changedLayers[filepath].Contains(layerName))
            {
                s_changedLayers[filepath].Add(layerName);
            }
        }

        public static bool IsLayerChanged(string filepath, string layerName)
        {
            // A file that was never recorded returns false; otherwise the stored names are scanned
            // one by one.
            if (s_changedLayers.ContainsKey(filepath))
            {
                foreach (var item in s_changedLayers[filepath])
                {
                    // Layer names are compared ignoring case here, while SetChangeEntityLayer
                    // stores them with exact-case deduplication.
                    if (string.Equals(item, layerName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 删除校审点
        /// </summary>
        /// <param name="dwgfile"></param>
        /// <param name="blockName"></param>
        /// <param name="layerName"></param>
        public static void Remove(string dwgfile, string blockName, string layerName)
        {
            // Deletes one mark completely: every entity in its definition, the block reference and
            // then the definition itself, and records its layer as changed.
            dwgfile = CheckDwgFile(dwgfile);

            object syncObj = DwgLocker.GetGlobalLocker(dwgfile);
            Monitor.Enter(syncObj);
            try
            {
                try
                {
                    var arxDoc = DwgHelper.GetArxDocument(dwgfile);
                    if (arxDoc == null)
                    {
                        return;
                    }

                    using (var dwgLocker = new DwgLocker(arxDoc))
                    using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                    {
                        try
                        {
                            // Opened for write because it is erased below; a null result returns
                            // early, but the transaction is still committed by the finally.
                            var blkRef = BlockHelper.GetBlockReference(dwgfile, arxDoc.Database, trans, OpenMode.ForWrite, blockName, layerName);
                            if (blkRef == null)
                            {
                                return;
                            }

                            var bldtr = trans.GetObject(blkRef.BlockTableRecord, OpenMode.ForWrite) as BlockTableRecord;

                            #region 修改文档
                            // The layer is recorded as changed before anything is erased, so the
                            // removal is picked up at submit time.
                            SetChangeEntityLayer(dwgfile, blkRef.Layer);

                            // Entities inside the definition are erased first, then the reference,
                            // then the definition record, so nothing is left pointing at an erased
                            // definition.
                            foreach (var objId in bldtr)
                            {
                                var entity = trans.GetObject(objId, OpenMode.ForWrite) as Entity;
                                if (entity == null)
                                {
                                    continue;
                                }

                                entity.Erase(true);
                            }

                            blkRef.Erase(true);
                            // The block definition is erased too, since every mark has its own
                            // definition named after it.
                            bldtr.Erase(true);
                            #endregion
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Log.Write(e);
                }
            }
            finally
            {
                Monitor.Exit(syncObj);
            }
        }

        /// <summary>
        /// 设置校审图层
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="id"></param>
        /// <param name="colorIndex"></param>
        /// <param name="text"></param>
        /// <param name="textStyle"></param>
        /// <returns></returns>
        private static bool SetECheckLayer(Database db, DwgTransaction trans, ObjectId id, short colorIndex, string text, string textStyle)
        {
            // Takes the per-database monitor; callers that already hold the per-file monitor on
            // the same object re-enter it, as Monitor locks are re-entrant.
            object syncObj = DwgLocker.GetGlobalLocker(db);
            Monitor.Enter(syncObj);

            try
            {
                // Returns false for an id that is not a block reference, and any exception inside
                // also gives false instead of propagating.
                var blkRef = trans.GetObject(id, OpenMode.ForWrite) as BlockReference;
                if (blkRef == null)
                {
                    return false;
                }

                var bldtr = trans.GetObject(blkRef.BlockTableRecord, OpenMode.ForWrite) as BlockTableRecord;

                foreach (var objId in bldtr)
                {
                    var entity = trans.GetObject(objId, OpenMode.ForWrite) as Entity;
                    if (entity == null)
                    {
                        continue;
                    }

                    // Every entity in the definition takes the new colour, not only the text, so
                    // outlines and leaders change together.
                    entity.ColorIndex = colorIndex;

                    if (entity is MText)
                    {
                        // Uses the two-argument SetContents overload whose second argument is a
                        // username prefix.
                        SetContents(entity as MText, WebService.s_UserName, text);
                    }
                }

                blkRef.ColorIndex = colorIndex;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                Monitor.Exit(syncObj);
            }
        }

        /// <summary>
        /// "通过"颜色为洋红
        /// </summary>
        /// <param name="passFlag">0:默认；1：通过；2：批注</param>
        /// <param name="default_color">默认颜色</param>
        /// <returns></returns>
        public static short GetPassColorIndex(int passFlag, short default_color)
        {
            // passFlag 1 gives 90, 2 gives 1, any other value the default, e.g. (0, 7) returns 7
            // and (2, 7) returns 1.
            short color = default_color;
            if (passFlag == 1)
            {
                color = 90;
            }
            else if (passFlag == 2)
            {
                color = 1;
            }
            return color;
        }

        /// <summary>
        /// "解决"颜色为洋红
        /// </summary>
        /// <param name="resolveFlag">0:默认；1：已解决；2：未解决；3：替代解决方案</param>
        /// <param name="default_color">默认颜色</param>
        /// <returns></returns>
        public static short GetResolveColorIndex(int resolveFlag, short default_color)
        {
            // resolveFlag 1 gives 40, 2 gives 1, 3 gives 6, any other value the default, e.g. (0,
            // 5) returns 5.
            short color = default_color;
            if (resolveFlag == 1)
            {
                color = 40;
            }
            else if (resolveFlag == 2)
            {
                color = 1;
            }
            else if (resolveFlag == 3)
            {
                color = 6;
            }
            return color;
        }

        /// <summary>
        /// 获取颜色
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static short GetColorIndex(DataRow dr)
        {
            // The Status, E_Check and Color_Index columns must exist or the indexer throws; empty
            // Status or E_Check values count as 0, and non-numeric text makes Convert.ToInt32
            // throw FormatException.
            string pass_str = dr["Status"].ToString();
            string mark_pass_str = dr["E_Check"].ToString();
            int status = string.IsNullOrEmpty(pass_str) ? 0 : Convert.ToInt32(pass_str);
            int e_check = string.IsNullOrEmpty(mark_pass_str) ? 0 : Convert.ToInt32(mark_pass_str);

            // Both sides of this test are the same condition, so it reduces to E_Check == 1, which
            // always gives 90.
            if (e_check == 1 && e_check == 1)
            {
                return 90;
            }

            // Colour 1 is the fallback when Color_Index is empty or not a short and no status maps
            // to another colour.
            short colorIndex = 1;
            string colorIndex_str = dr["Color_Index"].ToString();
            // A parsable Color_Index takes priority over the E_Check and Status mappings below.
            if (!string.IsNullOrEmpty(colorIndex_str) && short.TryParse(colorIndex_str, out colorIndex))
            {
                return colorIndex;
            }

            // Reached with colorIndex 1 when Color_Index is empty, but with 0 when it is non-empty
            // and unparsable, because TryParse writes 0 when it fails; e.g. "x" leaves 0 unless
            // E_Check or Status replace it. Then E_Check 2 gives 1, and Status 1, 2 or 3 give 40,
            // 1 or 6, e.g. E_Check 0 with Status 3 gives 6.
            if (e_check == 1 || e_check == 2)
            {
                colorIndex = GetPassColorIndex(e_check, colorIndex);
            }
            else if (status == 1 || status == 2 || status == 3)
            {
                colorIndex = GetResolveColorIndex(status, colorIndex);
            }
            return colorIndex;
        }

        /// <summary>
        /// 修改校审点
        /// </summary>
        /// <param name="dwgfile"></param>
        /// <param name="dsData"></param>
        public static bool Update(string dwgfile, DataSet dsData)
        {
            // Null block and layer names make the four-argument Update refresh every review block
            // in the drawing.
            return Update(dwgfile, dsData, null, null);
        }

        /// <summary>
        /// 修改校审点
        /// </summary>
        /// <param name="dwgfile">文件完整路径</param>
        /// <param name="dsData">校审数据集</param>
        /// <param name="blockName">块名称为空，表示所有</param>
        /// <param name="layerName">图层名称为空，表示所有</param>
        public static bool Update(string dwgfile, DataSet dsData, string blockName, string layerName)
        {
            dwgfile = CheckDwgFile(dwgfile);

            object syncObj = DwgLocker.GetGlobalLocker(dwgfile);
            Monitor.Enter(syncObj);

            try
            {
                bool isSave = false;
                // These checks run after the monitor has been taken; the outer finally still
                // releases it on each early return.
                if (dsData == null)
                {
                    return false;
                }

                // Only the first table is read; a DataSet without tables throws here, and an empty
                // first table returns false.
                if (dsData.Tables[0].Rows.Count == 0)
                {
                    return false;
                }

                var arxDoc = DwgHelper.GetArxDocument(dwgfile);
                if (arxDoc == null)
                {
                    return false;
                }

                using (var dwgLocker = new DwgLocker(arxDoc))
                using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                {
                    try
                    {
                        List<BlockReference> blockRefs = null;
                        if (string.IsNullOrEmpty(blockName))
                        {
                            // Without a block name every reference found by the "_ECheck" suffix
                            // is taken, and the layer filter is applied in the loop below.
                            blockRefs = BlockHelper.GetBlockReferences(dwgfile, arxDoc.Database, trans, OpenMode.ForRead, c_ECheckSuffix);
                        }
                        else
                        {
                            // With a block name the layer is not passed to the lookup, but the
                            // loop below still skips the reference when its layer differs from
                            // layerName.
                            var blkRef = BlockHelper.GetBlockReference(dwgfile, arxDoc.Database, trans, OpenMode.ForRead, blockName);
                            if (blkRef == null)
                            {
                                return false;
                            }

                            blockRefs = new List<BlockReference>();
                            blockRefs.Add(blkRef);
                        }

                        foreach (var blkRef in blockRefs)
                        {
                            // The layer comparison ignores case, and an empty layerName accepts
                            // every layer.
                            if (!string.IsNullOrEmpty(layerName) && !string.Equals(blkRef.Layer, layerName, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }

                            string blkName = BlockHelper.GetBlockName(blkRef);
                            // Single quotes in the block name are doubled so the DataTable filter
                            // expression stays valid.
                            var rows = dsData.Tables[0].Select("BlockName='" + EscapeFilterValue(blkName) + "'");
                            // Only the first matching row is used; a deleted first row skips this
                            // block.
                            if (rows.Length == 0 || rows[0].RowState == DataRowState.Deleted)
                            {
                                continue;
                            }

                            var echeckRow = rows[0];
                            string textContents = echeckRow["TextContents"].ToString();
                            string textStyle = echeckRow["TextStyle"].ToString();

                            short colorIndex = GetColorIndex(echeckRow);
                            // textContents and textStyle are passed into the parameters named text
                            // and textStyle in that order.
                            isSave |= SetECheckLayer(arxDoc.Database, trans, blkRef.ObjectId, colorIndex, textContents, textStyle);
                        }
                    }
                    catch (System.Exception e)
                    {
                        // An exception ends the loop, but the transaction is still committed, so
                        // blocks refreshed before the failure keep their new colour and text.
                        Log.Write(e);
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
                return isSave;
            }
            finally
            {
                Monitor.Exit(syncObj);
            }
        }

        /// <summary>
        /// 修改文件
        /// </summary>
        /// <param name="username"></param>
        /// <param name="dwgfile"></param>
        /// <param name="blockName"></param>
        /// <param name="layerName"></param>
        /// <param name="textContents"></param>
        /// <param name="textStyle"></param>
        /// <param name="textFont"></param>
        /// <param name="textWidth"></param>
        /// <param name="textHeight"></param>
        /// <returns></returns>
        public static bool Update(string username, string dwgfile, string blockName, string layerName, string textContents,
            string textStyle, string textFont, double textWidth, double textHeight)
        {
            // Rewrites only the text part of one mark: width, height, contents and style of the
            // first MText found inside its definition; outlines and colour are left alone.
            dwgfile = CheckDwgFile(dwgfile);

            object syncObj = DwgLocker.GetGlobalLocker(dwgfile);
            Monitor.Enter(syncObj);
            try
            {
                bool isSave = false;
                var arxDoc = DwgHelper.GetArxDocument(dwgfile);
                if (arxDoc == null)
                {
                    return false;
                }

                using (var dwgLocker = new DwgLocker(arxDoc))
                using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                {
                    try
                    {
                        // The reference is opened for read; the definition and its MText are
                        // opened for write separately below.
                        var blkRef = BlockHelper.GetBlockReference(dwgfile, arxDoc.Database, trans, OpenMode.ForRead, blockName, layerName);
                        if (blkRef == null)
                        {
                            return false;
                        }

                        var bldtr = trans.GetObject(blkRef.BlockTableRecord, OpenMode.ForWrite) as BlockTableRecord;

                        #region 修改文档
                        foreach (var objId in bldtr)
                        {
                            var mt = trans.GetObject(objId, OpenMode.ForWrite) as MText;
                            if (mt == null)
                            {
                                continue;
                            }

                            mt.Width = textWidth;
                            mt.TextHeight = textHeight;
                            SetContents(mt, username, textContents);
                            // The style is looked up or created for the given name and font, then
                            // assigned through SetTextStyleId rather than by setting TextStyle
                            // directly.
                            DwgHelper.SetTextStyleId(arxDoc.Database, trans, mt, DwgHelper.CreateTextStyle(arxDoc.Database, trans, textStyle, textFont));
                            isSave = true;
                            // Only the first MText inside the block is updated.
                            break;
                        }
                        #endregion

                    }
                    catch (System.Exception e)
                    {
                        Log.Write(e);
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
                // True only when an MText was found and all its updates ran without an exception;
                // a missing block or a block without text gives false.
                return isSave;
            }
            finally
            {
                Monitor.Exit(syncObj);
            }
        }

        /// <summary>
        /// 设置校审点的内容
        /// </summary>
        /// <param name="mText"></param>
        /// <param name="username"></param>
        /// <param name="text"></param>
        public static void SetContents(MText mText, string username, string text)
        {
            string prefix = username + "：";
            // The prefix uses the full-width colon "：", which GetContents also searches for to
            // strip it; e.g. user "li" and text "gap" become "li：gap", and "li：gap" is left
            // unchanged.
            if (!text.StartsWith(prefix))
            {
                mText.Contents = prefix + text;
            }
            else
            {
                mText.Contents = text;
            }
        }

        /// <summary>
        /// 获取控制点显示的内容
        /// </summary>
        /// <param name="mText"></param>
        /// <returns></returns>
        public static string GetContents(MText mText)
        {
            // Reads plain text through DwgHelper, then cuts only at the first full-width colon,
            // e.g. "li：a：b" for user li gives "a：b".
            string text = DwgHelper.GetMTextText(mText);

            // 移除前缀
            if (!string.IsNullOrEmpty(text))
            {
                int index = text.IndexOf("：");
                // index > 0 means a non-empty name stands before the colon; a colon at position 0
                // keeps the text as it is.
                if (index > 0)
                {
                    // The name before the colon is trimmed before comparison, so "li ：x" still
                    // counts as written by user li.
                    string username = text.Substring(0, index).Trim();
                    if (string.Equals(username, WebService.s_UserName, StringComparison.OrdinalIgnoreCase))
                    {
                        // The prefix is stripped for the signed-in user, or when the layer name
                        // contains the prefix name, so foreign notes on other layers keep their
                        // author.
                        text = text.Substring(index + 1);
                    }
                    else if (!string.IsNullOrEmpty(mText.Layer) && mText.Layer.IndexOf(username, StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        text = text.Substring(index + 1);
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// 获取校审点的内容、颜色、文字样式、文字宽度
        /// </summary>
        /// <param name="dwgfile">图纸文件路径</param>
        /// <param name="blockName">块参照名称将为空，表示所有</param>
        /// <param name="layerName">图层名称，可为空</param>
        /// <returns></returns>
        public static Dictionary<string, object> Get(string dwgfile, string blockName, string layerName)
        {
            dwgfile = CheckDwgFile(dwgfile);

            object syncObj = DwgLocker.GetGlobalLocker(dwgfile);
            Monitor.Enter(syncObj);
            try
            {
                // Never returns null: a missing document, block or text gives an empty map. The
                // keys are text_width, text_height, text_contents and, when a style is found,
                // text_style and text_font, the same keys Add reads from its JSON.
                var data = new Dictionary<string, object>();

                var arxDoc = DwgHelper.GetArxDocument(dwgfile);
                if (arxDoc == null)
                {
                    return data;
                }

                using (var dwgLocker = new DwgLocker(arxDoc))
                using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                {
                    try
                    {
                        var blkRef = BlockHelper.GetBlockReference(dwgfile, arxDoc.Database, trans, OpenMode.ForRead, blockName, layerName);
                        if (blkRef == null)
                        {
                            return data;
                        }

                        var bldtr = trans.GetObject(blkRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;

                        #region 修改文档
                        foreach (var objId in bldtr)
                        {
                            var mt = trans.GetObject(objId, OpenMode.ForRead) as MText;
                            if (mt == null)
                            {
                                continue;
                            }

                            data["text_width"] = mt.Width;
                            data["text_height"] = mt.TextHeight;
                            data["text_contents"] = GetContents(mt);
                            var mtStyle = DwgHelper.GetTextStyleRecord(trans, mt);
                            if (mtStyle != null)
                            {
                                data["text_style"] = mtStyle.Name;
                                data["text_font"] = mtStyle.Font.TypeFace;
                            }
                            // Values come from the first MText only.
                            break;
                        }
                        #endregion
                    }
                    catch (System.Exception e)
                    {
                        Log.Write(e);
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }

                return data;
            }
            finally
            {
                Monitor.Exit(syncObj);
            }
        }

        /// <summary>
        /// 获取校审点的JSON数据
        /// </summary>
        /// <param name="frm">[必填]</param>
        /// <param name="placePoints">[必填]</param>
        /// <param name="textPoint">[必填]</param>
        /// <param name="spaceName">[必填]</param>
        /// <returns></returns>
        public static string GetECheckJSON(FrmCheckItems frm, List<PlacePoints> placePoints, double[] textPoint, string spaceName)
        {
            // Reads every value from the form's getters and passes them to the string overload,
            // which builds the JSON.
            return GetECheckJSON(frm.GetCheckText(), frm.GetShapeType(), frm.GetColorIndex(), frm.GetTextStyle(), frm.GetTextFont(), frm.GetTextWidth(), frm.GetTextHeight(), placePoints, textPoint, spaceName);
        }

        /// <summary>
        /// 获取校审点的JSON数据
        /// </summary>
        /// <param name="placePoints"></param>
        /// <returns></returns>
        public static string GetPlacePointsStr(List<PlacePoints> placePoints)
        {
            var pts = new List<string>();
            foreach (var place in placePoints)
            {
                // Format is "x,y,z;x,y,z" per place, places joined by "|"; GetPlacePoints parses
                // exactly this, e.g. "0,0,0;10,5,0|20,20,0;30,25,0" yields two places.
                pts.Add(place.Point1[0].ToString() + "," + place.Point1[1].ToString() + "," + place.Point1[2].ToString() + ";" + place.Point2[0].ToString() + "," + place.Point2[1].ToString() + "," + place.Point2[2].ToString());
            }
            return DataUtility.Join(pts, "|");
        }

        /// <summary>
        /// 获取校审点的JSON数据
        /// </summary>
        /// <param name="text"></param>
        /// <param name="shapeType"></param>
        /// <param name="colorIndex"></param>
        /// <param name="textStyle"></param>
        /// <param name="textFont"></param>
        /// <param name="textWidth"></param>
        /// <param name="textHeight"></param>
        /// <param name="placePoints"></param>
        /// <param name="textPoint"></param>
        /// <param name="spaceName"></param>
        /// <returns></returns>
        public static string GetECheckJSON(string text, int shapeType, short colorIndex, string textStyle, string textFont, double textWidth, double textHeight,
            List<PlacePoints> placePoints, double[] textPoint, string spaceName)
        {
            // A pass text forces colour 90 into the JSON, so Add later draws it in 90 even when no
            // row is passed.
            if (IsPassECheckPoint(text))
            {
                colorIndex = 90;
            }

            // The key names are the ones Add and GetPoints read back: placePoints_str,
            // textPoint_str, shape_type, color_index, text_style, text_font, text_width,
            // text_height and spaceName.
            var data = new Dictionary<string, object>();
            data["placePoints_str"] = GetPlacePointsStr(placePoints);
            // textPoint must hold three values; the same "x,y,z" format is read back by GetPoint.
            data["textPoint_str"] = textPoint[0].ToString() + "," + textPoint[1].ToString() + "," + textPoint[2].ToString();
            data["shape_type"] = shapeType;
            data["color_index"] = colorIndex;
            data["text_style"] = textStyle;
            data["text_font"] = textFont;
            data["text_width"] = textWidth;
            data["text_height"] = textHeight;
            data["spaceName"] = spaceName;
            return JsonUtil.SerializeObject(data);
        }

        /// <summary>
        /// 获取校审点的JSON数据
        /// </summary>
        /// <param name="dwgCheckRow"></param>
        /// <returns></returns>
        public static string GetECheckJSON(DataRow dwgCheckRow)
        {
            var data = new Dictionary<string, object>();
            // The three skip tests compare column names case-sensitively, so a column named
            // "Check_ID" would still be serialised.
            foreach (DataColumn col in dwgCheckRow.Table.Columns)
            {
                // check_id
                if (string.Equals(col.ColumnName, "check_id"))
                {
                    continue;
                }

                if (string.Equals(col.ColumnName, "WorkItemId"))
                {
                    continue;
                }

                if (string.Equals(col.ColumnName, "modified_date"))
                {
                    continue;
                }

                // Only int, string, DateTime and double columns are serialised; id columns and
                // modified_date are left out.
                if (col.DataType == typeof(int) || col.DataType == typeof(string) || col.DataType == typeof(DateTime) || col.DataType == typeof(double))
                {
                    data[col.ColumnName] = dwgCheckRow[col.ColumnName];
                }
            }
            return JsonUtil.SerializeObject(data);
        }

        /// <summary>
        /// 获取的块参照中的实体位置
        /// </summary>
        /// <param name="blkRefPoint"></param>
        /// <param name="entityPoint"></param>
        /// <returns></returns>
        public static string GetBlockEntityLocation(Point3d blkRefPoint, Point3d entityPoint)
        {
            // E.g. a block at (100,50,2) with an entity at (20,30,5) gives "120,80,5", because
            // minPoint.Z is computed but not used in the result.
            var minPoint = new Point3d(blkRefPoint.X + entityPoint.X, blkRefPoint.Y + entityPoint.Y, blkRefPoint.Z + entityPoint.Z);
            // X and Y are offset by the block position, but Z is the entity's own block-relative
            // Z.
            return minPoint.X.ToString() + "," + minPoint.Y.ToString() + "," + entityPoint.Z.ToString();
        }

        /// <summary>
        /// 复制后的校审块名字的去掉后缀
        /// </summary>
        /// <param name="blockName"></param>
        /// <returns></returns>
        public static string GetOriginalName(string blockName)
        {
            string origName = blockName;
            int index = blockName.IndexOf(c_CopyFlag);
            // index > 0 keeps a name that starts with "_Copy_" unchanged; e.g.
            // "A_ECheck_Copy_20240101_1" becomes "A_ECheck".
            if (index > 0)
            {
                origName = blockName.Substring(0, index);
            }
            return origName;
        }

        /// <summary>
        /// 获取指定dwg中所有校审点记录
        /// </summary>
        /// <param name="dwgfile"></param>
        /// <param name="currCheckLayer">true：当前校审层；false：所有校审层</param>
        /// <returns></returns>
        public static DataTable GetECheckPoints(string dwgfile, bool currCheckLayer)
        {
            // Unlike most path-based methods here, the path does not go through CheckDwgFile, so a
            // .zip path is looked up as given.
            object syncObj = DwgLocker.GetGlobalLocker(dwgfile);
            Monitor.Enter(syncObj);

            try
            {
                DataTable dt = null;
                var arxDoc = DwgHelper.GetArxDocument(dwgfile);
                if (arxDoc == null)
                {
                    // Returns null, not an empty table, when the document is missing; an exception
                    // inside the read also leaves dt null.
                    return null;
                }

                using (var dwgLocker = new DwgLocker(arxDoc))
                using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                {
                    try
                    {
                        dt = GetECheckPoints(arxDoc.Database, trans, currCheckLayer);
                    }
                    catch (System.Exception e)
                    {
                        Log.Write(e);
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }

                return dt;
            }
            finally
            {
                Monitor.Exit(syncObj);
            }
        }

        /// <summary>
        /// 获取指定dwg中所有校审点记录
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="currCheckLayer"></param>
        /// <returns></returns>
        public static DataTable GetECheckPoints(Database db, DwgTransaction trans, bool currCheckLayer)
        {
            var checkBlocks = new List<string>();
            var dt = GetTable();
            // true maps to mode 1, exactly the user's check layer; false maps to mode 0, which
            // still keeps only layers whose names start with the user's check layer name.
            var blockRefs = GetECheckPoints2(db, trans, currCheckLayer ? 1 : 0);
            foreach (var blkRef in blockRefs)
            {
                // Blocks whose text is empty are read but not added to the table.
                AddECheckPointRow(trans, dt, blkRef, checkBlocks);
            }
            return dt;
        }

        /// <summary>
        /// 删除存在的校审点
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="deleted_names"></param>
        public static void RemoveECheckPoints(Database db, DwgTransaction trans, List<string> deleted_names)
        {
            if (deleted_names.Count == 0)
            {
                return;
            }

            // Walks every block definition, opening each for write, and erases all references of
            // definitions whose name is in the list; the definitions themselves stay in the
            // drawing.
            var bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
            foreach (ObjectId btrId in bt)
            {
                try
                {
                    var btr = (BlockTableRecord)trans.GetObject(btrId, OpenMode.ForWrite, false);
                    if (deleted_names.Contains(btr.Name))
                    {
                        // Direct references only, erased ones excluded, so references nested
                        // inside other blocks are not visited.
                        ObjectIdCollection refIds = btr.GetBlockReferenceIds(true, false);
                        foreach (ObjectId blockRefId in refIds)
                        {
                            // Erases a block reference from the database
                            var blkRef = trans.GetObject(blockRefId, OpenMode.ForWrite, false) as BlockReference;
                            if (blkRef == null)
                            {
                                continue;
                            }
                            blkRef.Erase(true);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // A failure on one definition is logged and the walk continues with the next
                    // one.
                    Log.Write(e);
                }
            }
        }

        /// <summary>
        /// 获取当前CAD中的校审点总数
        /// </summary>
        /// <param name="dwgFilePath">避免重复添加</param>
        /// <returns></returns>
        public static List<string> GetECheckNames(string dwgFilePath)
        {
            var checkBlocks = new List<string>();
            // Takes no monitor, unlike the editing methods; a missing document gives an empty
            // list.
            var arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            if (arxDoc == null)
            {
                return checkBlocks;
            }

            using (var dwgLocker = new DwgLocker(arxDoc))
            using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
            {
                try
                {
                    checkBlocks = GetECheckNames(arxDoc.Database, trans);
                }
                finally
                {
                    trans.Commit();
                }
            }
            return checkBlocks;
        }

        /// <summary>
        /// 获取当前CAD中的校审点总数
        /// </summary>
        /// <returns></returns>
        public static List<string> GetECheckNames(Database db, DwgTransaction trans)
        {
            List<string> checkBlocks = new List<string>();
            var bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
            foreach (var btrId in bt)
            {
                var btr = (BlockTableRecord)trans.GetObject(btrId, OpenMode.ForRead, false);
                // Case-sensitive match on "_ECheck"; definitions without any direct, non-erased
                // reference are skipped, so unused definitions are not counted.
                if (btr.Name.Contains(c_ECheckSuffix))
                {
                    ObjectIdCollection refIds = btr.GetBlockReferenceIds(true, false);
                    if (refIds.Count > 0)
                    {
                        checkBlocks.Add(btr.Name);
                    }
                }
            }
            return checkBlocks;
        }

        /// <summary>
        /// 清理闲置校审点块定义
        /// </summary>
        /// <param name="db"></param>
        private static void PurgeECheckBlocks(Database db)
        {
            if (db == null)
            {
                return;
            }

            // The locker is built from the database file name; when the purge erases nothing the
            // early return still goes through finally and commits.
            using (var dwgLocker = new DwgLocker(db.Filename))
            using (var trans = new DwgTransaction(db, dwgLocker))
            {
                try
                {
                    if (!PurgeECheckBlocks(db, trans))
                    {
                        return;
                    }
                }
                finally
                {
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// 清理闲置校审点块定义
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        private static bool PurgeECheckBlocks(Database db, DwgTransaction trans)
        {
            int count = 0;
            var bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
            foreach (var btrId in bt)
            {
                // Every definition is opened for write, even those whose name does not contain the
                // suffix.
                var btr = (BlockTableRecord)trans.GetObject(btrId, OpenMode.ForWrite, false);
                if (btr.Name.Contains(c_ECheckSuffix))
                {
                    ObjectIdCollection refIds = btr.GetBlockReferenceIds(true, false);
                    if (refIds.Count > 0)
                    {
                        foreach (ObjectId blockRefId in refIds)
                        {
                            // Erases a block reference from the database
                            var blkRef = trans.GetObject(blockRefId, OpenMode.ForWrite, false) as BlockReference;
                            if (blkRef == null)
                            {
                                continue;
                            }
                            blkRef.Erase(true);
                            count++;
                        }
                    }
                    // Every definition whose name contains "_ECheck" is erased after its
                    // references, whether or not it had any.
                    btr.Erase(true);
                    count++;
                }
            }
            // count adds references and definitions together, e.g. one definition with two
            // references counts 3; true means at least one object was erased.
            return count > 0;
        }

        /// <summary> 添加校审记录集
        /// </summary>
        /// <param name="arxDoc"></param>
        /// <param name="copyECheckPoints"></param>
        /// <returns></returns>
        public static DataTable AddCopyECheckPoints(Document arxDoc, List<BlockReference> copyECheckPoints)
        {
            var dt = GetTable();
            // Returns an empty table without opening a transaction when nothing was selected.
            if (copyECheckPoints.Count == 0)
            {
                return dt;
            }

            using (var dwgLocker = new DwgLocker(arxDoc))
            using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
            {
                try
                {
                    // Copies are re-created with colour index 1 unless the text is a pass text;
                    // the ColorIndex value read into the row is not used for this.
                    short colorIndex = 1;
                    string dwgfile = arxDoc.Name;
                    var modifieBlocks = new List<string>();
                    var exists_block_names = new List<string>();
                    var delete_blk_refs = new List<BlockReference>();
                    // One timestamp is taken for the whole call, as a 14-digit yyyyMMddHHmmss
                    // number, so all copies made here share it.
                    long modifiedDate = Convert.ToInt64(DateTime.Now.ToString("yyyyMMddHHmmss"));

                    // 获取所有校审点
                    var eCheckPoints = BlockHelper.GetBlockReferences(arxDoc.Name, arxDoc.Database, trans, OpenMode.ForRead, c_ECheckSuffix);
                    foreach (var copyECheckPoint in copyECheckPoints)
                    {
                        foreach (var eCheckPoint in eCheckPoints)
                        {
                            // Name equality is exact and case-sensitive; BlockReference.Name is
                            // the definition name, which a pasted copy shares with the reference
                            // it was copied from.
                            if (!string.Equals(eCheckPoint.Name, copyECheckPoint.Name))
                            {
                                continue;
                            }

                            // The selected block itself is skipped; only other references to the
                            // same definition, i.e. pasted copies, are re-created.
                            if (eCheckPoint.Handle.Value == copyECheckPoint.Handle.Value)
                            {
                                continue;
                            }

                            string spaceName = GetSpaceName(arxDoc.Database, trans, eCheckPoint);
                            // Read before Add so the row holds the copy's current placement, text
                            // and style from the old definition; rows with text are also added to
                            // dt here.
                            var row = AddECheckPointRow(trans, dt, eCheckPoint, exists_block_names);
                            var blkRef = trans.GetObject(eCheckPoint.Id, OpenMode.ForWrite) as Entity;

                            // The new name is original name + "_Copy_" + timestamp + "_" + running
                            // number, so several copies made in one call stay distinct, e.g.
                            // "..._Copy_20240101120000_1", "_2".
                            string blockName = GetOriginalName(eCheckPoint.Name) + c_CopyFlag + modifiedDate.ToString() + "_" + (modifieBlocks.Count + 1).ToString();
                            // Place and text positions in the row are absolute, since
                            // GetECheckPoint adds the block position, so the new mark is built
                            // where the copy sits.
                            var placePoints = GetPlacePoints(row["PlacePointsStr"].ToString());

                            // Recreated through Add with its own transaction while this one is
                            // still open on the same document.
                            Add(dwgfile, blockName, Convert.ToInt32(row["ShapeType"]), placePoints, GetPoint(row["TextPointStr"].ToString()),
                                colorIndex, row["TextContents"].ToString(), row["TextStyle"].ToString(), row["TextFont"].ToString(),
                                Convert.ToDouble(row["TextWidth"]), Convert.ToDouble(row["TextHeight"]), spaceName);

                            // 移除重复校审点数据集
                            exists_block_names.Add(blockName);
                            // The list size feeds the running number, so the n-th copy in this
                            // call ends in "_n".
                            modifieBlocks.Add(blockName);

                            // 复制校审点数据集信息设置
                            row["BlockName"] = blockName;

                            // 移除该块，以免重复添加
                            blkRef.Erase(true);
                        }
                    }
                }
                finally
                {
                    trans.Commit();
                }
            }
            return dt;
        }

        private static DataTable GetTable()
        {
            // The column names match the keys GetECheckPoint fills, so AddECheckPointRow can copy
            // values by key; any key without a column would make that copy throw.
            var dt = new DataTable();
            dt.Columns.Add("BlockName", typeof(string)); // 块参照名称
            dt.Columns.Add("LayerName", typeof(string)); // 图层名称
            dt.Columns.Add("PlacePointsStr", typeof(string));
            dt.Columns.Add("TextPointStr", typeof(string));
            dt.Columns.Add("ShapeType", typeof(int));
            dt.Columns.Add("ColorIndex", typeof(int));
            dt.Columns.Add("TextStyle", typeof(string));
            dt.Columns.Add("TextFont", typeof(string));
            dt.Columns.Add("TextWidth", typeof(double));
            dt.Columns.Add("TextHeight", typeof(double));
            dt.Columns.Add("TextContents", typeof(string));
            return dt;
        }

        public static Dictionary<string, object> GetECheckPoint(DwgTransaction trans, BlockReference blkRef)
        {
            string context = null;
            var locations = new List<string>();
            var data = new Dictionary<string, object>();
            // blkRef.Name is the name of the referenced definition, which is the mark's block name
            // used in server rows.
            data["BlockName"] = blkRef.Name;
            data["LayerName"] = blkRef.Layer;
            var bldtr = trans.GetObject(blkRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
            var lines = new List<Line>();
            // Every entity in the definition is inspected; when several MTexts exist, the last one
            // read provides the text values.
            foreach (var objId in bldtr)
            {
                bool hasType = false;
                var entity = trans.GetObject(objId, OpenMode.ForRead) as Entity;
                if (entity is MText)
                {
                    var mt = entity as MText;
                    var mStyle = DwgHelper.GetTextStyleRecord(trans, mt);
                    context = GetContents(mt);
                    data["TextContents"] = context;
                    data["TextWidth"] = mt.Width;
                    data["TextHeight"] = mt.TextHeight;
                    data["ColorIndex"] = mt.ColorIndex;
                    // The text point is turned back into drawing coordinates by adding the block
                    // position, the inverse of the subtraction in Add.
                    data["TextPointStr"] = GetBlockEntityLocation(blkRef.Position, mt.Location);
                    data["TextStyle"] = mStyle == null ? "" : mStyle.Name;
                    data["TextFont"] = mStyle == null ? "" : mStyle.Font.TypeFace;
                }
                else if (entity is Polyline)
                {
                    // 确定类型
                    var pl = entity as Polyline;
                    // A polyline with more than four vertices is read back as the rounded shape 0,
                    // four or fewer as rectangle 1.
                    data["ShapeType"] = pl.NumberOfVertices > 4 ? 0 : 1;
                    hasType = true;
                }
                else if (entity is Ellipse)
                {
                    // 确定类型
                    data["ShapeType"] = 2;
                    hasType = true;
                }
                else if (entity is Circle)
                {
                    // 确定类型
                    data["ShapeType"] = 3;
                    hasType = true;
                }
                else if (entity is Line)
                {
                    lines.Add(entity as Line);
                }

                // Each outline adds one place from its extents; the extents are block-relative, so
                // the block position is added to both corners, e.g. extents (0,0)-(20,10) in a
                // block at (100,50) give "100,50,0;120,60,0".
                if (hasType)
                {
                    var extents = DwgHelper.GetExtents3d(entity);
                    string point1 = GetBlockEntityLocation(blkRef.Position, extents.MinPoint);
                    string point2 = GetBlockEntityLocation(blkRef.Position, extents.MaxPoint);
                    locations.Add(point1 + ";" + point2);
                }
            }

            // No outline found and a line count divisible by three is read as an arrow (shape 4),
            // which has a leader and two side strokes per place.
            if ((locations.Count == 0 || !data.ContainsKey("ShapeType")) && lines.Count % 3 == 0)
            {
                data["ShapeType"] = 4; // 箭头
                // With no lines at all the divisibility test still passes, and minx and miny then
                // stay at double.MaxValue, so the second point is shifted from that value.
                double minx = double.MaxValue;
                double miny = double.MaxValue;
                foreach (var entity in lines)
                {
                    minx = Math.Min(minx, Math.Min(entity.StartPoint.X, entity.EndPoint.X));
                    miny = Math.Min(miny, Math.Min(entity.StartPoint.Y, entity.EndPoint.Y));
                }
                // The arrow place is stored from the block origin to the lowest line corner, both
                // shifted by the block position.
                string point1 = GetBlockEntityLocation(blkRef.Position, new Point3d(0, 0, 0));
                string point2 = GetBlockEntityLocation(blkRef.Position, new Point3d(minx, miny, 0));
                locations.Add(point1 + ";" + point2);
            }

            // Places are joined with "|" in definition order, the format GetPlacePoints parses.
            data["PlacePointsStr"] = DataUtility.Join(locations, "|");
            return data;
        }

        private static DataRow AddECheckPointRow(DwgTransaction trans, DataTable dt, BlockReference blkRef, List<string> exists_block_names)
        {
            string context = null;
            // A key without a matching column would make row[key] throw; every key GetECheckPoint
            // sets has a column in GetTable.
            DataRow row = dt.NewRow();
            var data = GetECheckPoint(trans, blkRef);
            foreach (var key in data.Keys)
            {
                row[key] = data[key];
                if (string.Equals(key, "TextContents", StringComparison.OrdinalIgnoreCase))
                {
                    context = row[key].ToString();
                }
            }

            // Rows without text are built but not added to the table; they are still returned to
            // the caller.
            if (!string.IsNullOrEmpty(context))
            {
                // exists_block_names gets each name once and only for rows that are kept.
                if (!exists_block_names.Contains(blkRef.Name))
                {
                    exists_block_names.Add(blkRef.Name);
                }
                dt.Rows.Add(row);
            }
            return row;
        }

        /// <summary>
        /// 检查选中文件是否需要保存的历史文件
        /// </summary>
        /// <param name="dwgCheckPath"></param>
        /// <returns></returns>
        public static bool CheckIsHistoryFile(string dwgCheckPath)
        {
            if (string.IsNullOrEmpty(dwgCheckPath))
            {
                return false;
            }
            // A plain, case-sensitive substring test against the temp directory path.
            return dwgCheckPath.Contains(BIMHelper.TempDirectory);
        }

        /// <summary>
        /// 删除校审层
        /// </summary>
        /// <param name="dwgCheckPath"></param>
        public static bool RemoveECheckLayers(string dwgCheckPath, bool autoSave)
        {
            // isClose reports whether GetDatabase opened the database for this call, in which case
            // it is disposed in finally.
            bool isClose = false;
            Database db = null;

            try
            {
                bool isSave = false;
                dwgCheckPath = ECheckPoint.CheckDwgFile(dwgCheckPath);
                CadUtility.ActivateDocument(dwgCheckPath);
                using (var dwgLocker = new DwgLocker(dwgCheckPath))
                {
                    db = DwgHelper.GetDatabase(dwgCheckPath, out isClose, true);
                    using (var trans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            var deleteLayers = ECheckPoint.GetECheckLayers(db, trans, true);
                            // The text style is removed even when no review layer exists, and that
                            // alone makes isSave true.
                            isSave = RemoveECheckStyle(db, trans);
                            // Layers are deleted and every "_ECheck" definition purged only when
                            // at least one review layer was found.
                            if (deleteLayers.Count > 0)
                            {
                                // The single | keeps both operands evaluated, so layers are
                                // deleted and blocks purged even when isSave is already true.
                                isSave = DwgHelper.DeleteLayers(db, trans, deleteLayers) | isSave;
                                isSave = PurgeECheckBlocks(db, trans) | isSave;
                            }
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                    // 保存校审点图纸
                    if (isSave & autoSave)
                    {
                        // Saved only when something was removed and autoSave is set.
                        DwgHelper.SaveAs(db, dwgCheckPath);
                    }
                }

                // The result says whether anything was removed, not whether the file was saved.
                return isSave;
            }
            catch (System.Exception e)
            {
                Log.Write(e);
                return false;
            }
            finally
            {
                if (isClose && db != null)
                {
                    db.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取校审层集合
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="toUpper">转大写</param>
        /// <returns></returns>
        public static List<string> GetECheckLayers(Database db, DwgTransaction trans, bool toUpper)
        {
            var list = new List<string>();
            var layers = DwgHelper.GetLayerNames(db, trans, null, true);
            foreach (string layerName in layers)
            {
                // Case-insensitive match anywhere in the name, e.g. "li_echeck_Copy_" matches;
                // toUpper changes only the returned names, not the test.
                if (!string.IsNullOrEmpty(layerName) && layerName.ToLower().Contains(c_ECheckSuffix.ToLower()))
                {
                    if (toUpper)
                    {
                        list.Add(layerName.ToUpper());
                    }
                    else
                    {
                        list.Add(layerName);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 获取校审层集合
        /// </summary>
        /// <param name="dwgCheckPath"></param>
        /// <returns></returns>
        public static List<string> GetECheckLayers(string dwgCheckPath, bool toUpper)
        {
            var list = new List<string>();
            // Same filter as the database overload, but the layer names are read through the file
            // path.
            var layers = DwgHelper.GetLayerNames(dwgCheckPath);
            foreach (string layerName in layers)
            {
                if (!string.IsNullOrEmpty(layerName) && layerName.ToLower().Contains(c_ECheckSuffix.ToLower()))
                {
                    if (toUpper)
                    {
                        list.Add(layerName.ToUpper());
                    }
                    else
                    {
                        list.Add(layerName);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 获取校审层集合
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="currUserLayer">当前用户图纸</param>
        /// <param name="toUpper">转大写</param>
        /// <returns></returns>
        public static List<string> GetECheckLayers(Database db, DwgTransaction trans, bool currUserLayer, bool toUpper)
        {
            var list = new List<string>();
            string userName = WebService.s_UserName;
            var layers = DwgHelper.GetLayerNames(db, trans, null, false);
            foreach (string layerName in layers)
            {
                if (!string.IsNullOrEmpty(layerName) && layerName.ToLower().Contains(c_ECheckSuffix.ToLower()))
                {
                    // This user filter is a case-sensitive Contains of the user name inside the
                    // layer name.
                    if (currUserLayer && !layerName.Contains(userName))
                    {
                        continue;
                    }

                    if (toUpper)
                    {
                        list.Add(layerName.ToUpper());
                    }
                    else
                    {
                        list.Add(layerName);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 检测是否包含校审点
        /// </summary>
        /// <param name="dwgfile"></param>
        /// <returns></returns>
        public static bool ExistsECheckPoints(string dwgfile)
        {
            // Tests for review layers, not block references, so a drawing with only an empty
            // review layer still counts as having marks.
            var layers = GetECheckLayers(dwgfile, true);
            return layers.Count > 0;
        }

        public static bool CheckIsECheckEntity(Entity entity)
        {
            var blkRef = entity as BlockReference;
            if (blkRef == null)
            {
                return false;
            }

            string name = BlockHelper.GetBlockName(blkRef);
            // Case-insensitive test on the block name, while GetSelectECheckPoints tests the layer
            // name case-sensitively.
            return !string.IsNullOrEmpty(name) && name.ToUpper().Contains(ECheckPoint.c_ECheckSuffix.ToUpper());
        }

        /// <summary>
        /// 检验校审层
        /// </summary>
        /// <param name="srcLayerName"></param>
        /// <param name="newLayerName"></param>
        /// <param name="layerNames_all"></param>
        public static void CheckECheckLayers(string srcLayerName, string newLayerName, string latest_toLayer, List<string> layerNames_all, List<string> delLayers, Dictionary<string, string> toLayers)
        {
            // Changes all three lists in place: renames go into toLayers, old names into
            // delLayers, and new names are appended to layerNames_all.
            var new_layerNames = new List<string>();
            foreach (string layerName in layerNames_all)
            {
                // Names already holding "_Copy_" are left as they are and are neither renamed nor
                // deleted.
                if (layerName.Contains(c_CopyFlag))
                {
                    continue;
                }

                // Only names with exactly one underscore are renamed; e.g. "li_ECheck" maps to
                // "li_Copy_ECheck" and the old name is queued for deletion.
                string[] lns = layerName.Split('_');
                // Names with more or fewer than one underscore, e.g. "a_b_ECheck", are neither
                // renamed nor queued for deletion.
                if (!toLayers.ContainsKey(layerName) && lns.Length == 2)
                {
                    string newLn = lns[0] + c_CopyFlag + lns[1];
                    // When the new name is already taken by an earlier layer, this layer gets no
                    // mapping but is still queued for deletion.
                    if (!new_layerNames.Contains(newLn))
                    {
                        toLayers[layerName] = newLn;
                        new_layerNames.Add(newLn);
                    }

                    if (!delLayers.Contains(layerName))
                    {
                        delLayers.Add(layerName);
                    }
                }
            }

            if (new_layerNames.Count > 0)
            {
                layerNames_all.AddRange(new_layerNames);
            }

            if (!string.IsNullOrEmpty(newLayerName))
            {
                if (layerNames_all.Contains(newLayerName))
                {
                    layerNames_all.Remove(newLayerName);
                }
                // The new layer is moved to the front of the list.
                layerNames_all.Insert(0, newLayerName);

                // srcLayerName is queued for deletion without a duplicate check, so it can appear
                // twice in delLayers.
                delLayers.Add(srcLayerName);
                if (!string.IsNullOrEmpty(latest_toLayer))
                {
                    toLayers[srcLayerName] = latest_toLayer;
                    // Both the source and the new layer are redirected to the latest layer.
                    toLayers[newLayerName] = latest_toLayer;
                }
            }
        }

        public static List<string> GetWinFonts(string dwgFilePath)
        {
            string message = null;
            var winFonts = new List<string>();
            // The "标准" entry comes first and is added only when the drawing's current text style
            // passes CheckStandardStyle.
            if (CheckStandardStyle(dwgFilePath, out message))
            {
                winFonts.Add("标准");
            }

            var allWinFonts = DwgHelper.GetWinFonts();
            // Only names from s_FontNames that are installed in Windows are returned, in
            // s_FontNames order.
            foreach (var item in s_FontNames)
            {
                if (allWinFonts.Contains(item))
                {
                    winFonts.Add(item);
                }
            }
            return winFonts;
        }

        /// <summary>
        /// 删除mark文字样式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        public static bool RemoveECheckStyle(Database db, DwgTransaction trans)
        {
            bool isRemoved = false;
            // The table is opened for write even when no style is removed.
            var textStyleTable = trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;
            if (textStyleTable.Has(c_ECheckStyle) && DwgHelper.CheckObjectId(textStyleTable[c_ECheckStyle]))
            {
                var textStyleTableRecord = trans.GetObject(textStyleTable[c_ECheckStyle], OpenMode.ForWrite) as TextStyleTableRecord;
                textStyleTableRecord.Erase(true);
                isRemoved = true;
            }
            return isRemoved;
        }

        /// <summary>
        /// 检查字体样式
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="message"></param>
        public static bool CheckTextStyle(string dwgFilePath, out string message)
        {
            message = null;
            bool isClose = false;
            Database db = null;
            try
            {

                // The lock is taken on the path before the database is opened; the database is
                // disposed only when this call opened it.
                using (var dwgLocker = new DwgLocker(dwgFilePath))
                {
                    db = DwgHelper.GetDatabase(dwgFilePath, out isClose);
                    using (var trans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            string ecStyleName = DwgHelper.ECHECK_STYLE;
                            var tst = trans.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                            // When the drawing's current text style is missing, the "ECheck" style
                            // becomes current if it exists.
                            if (db.Textstyle.IsNull || db.Textstyle.IsErased)
                            {
                                if (tst.Has(ecStyleName))
                                {
                                    // Setting db.Textstyle changes the drawing within this
                                    // transaction and is kept by the commit; no message is set, so
                                    // the check passes.
                                    db.Textstyle = tst[ecStyleName];
                                }
                                else
                                {
                                    message = "未检测到文字样式, 请检查！";
                                }
                            }
                            else
                            {
                                string reason = null;
                                var winFonts = DwgHelper.GetWinFonts();
                                var cadFontDirPaths = DwgHelper.GetCadFontDirPaths();
                                var txsr = trans.GetObject(db.Textstyle, OpenMode.ForRead) as TextStyleTableRecord;
                                if (!DwgHelper.CheckTextStyleTableRecord(txsr, winFonts, cadFontDirPaths, out reason))
                                {
                                    if (tst.Has(ecStyleName) && !string.Equals(txsr.Name, ecStyleName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // An invalid current style is replaced by the "ECheck"
                                        // style unless the current style already is that style.
                                        db.Textstyle = tst[ecStyleName];
                                    }
                                    else
                                    {
                                        // The invalid style's name and reason form the message,
                                        // ending in CRLF so a second entry can follow.
                                        message = txsr.Name + " " + reason + "！\r\n";
                                    }
                                }

                                // The "ECheck" style is validated as well, even right after it has
                                // been made current above.
                                if (tst.Has(ecStyleName) && DwgHelper.CheckObjectId(tst[ecStyleName]))
                                {
                                    txsr = trans.GetObject(tst[ecStyleName], OpenMode.ForRead) as TextStyleTableRecord;
                                    if (!DwgHelper.CheckTextStyleTableRecord(txsr, winFonts, cadFontDirPaths, out reason))
                                    {
                                        message += txsr.Name + " " + reason + "！\r\n";
                                    }
                                }

                                if (!string.IsNullOrEmpty(message))
                                {
                                    // The closing advice is appended only when some error text was
                                    // produced.
                                    message += "（请在修改完毕后上传图纸！）";
                                }
                            }
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }
            }
            finally
            {
                if (isClose && db != null)
                {
                    db.Dispose();
                }
            }
            // True when no problem was found or a fallback style was applied silently.
            return string.IsNullOrEmpty(message);
        }

        /// <summary>
        /// 检查字体样式
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="message"></param>
        public static bool CheckStandardStyle(string dwgFilePath, out string message)
        {
            message = null;
            bool isClose = false;
            Database db = null;
            try
            {

                using (var dwgLocker = new DwgLocker(dwgFilePath))
                {
                    db = DwgHelper.GetDatabase(dwgFilePath, out isClose);
                    using (var trans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            // Checks only the current style, applies no fallback and changes
                            // nothing in the drawing; a missing style or a failed check becomes
                            // the message.
                            if (db.Textstyle.IsNull || db.Textstyle.IsErased)
                            {
                                message = "未检测到文字样式, 请检查！";
                            }
                            else
                            {
                                string reason = null;
                                var winFonts = DwgHelper.GetWinFonts();
                                var cadFontDirPaths = DwgHelper.GetCadFontDirPaths();
                                var tst = trans.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                                var txsr = trans.GetObject(db.Textstyle, OpenMode.ForRead) as TextStyleTableRecord;
                                if (!DwgHelper.CheckTextStyleTableRecord(txsr, winFonts, cadFontDirPaths, out reason))
                                {
                                    message = txsr.Name + " " + reason + "！";
                                }
                            }
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }
            }
            finally
            {
                if (isClose && db != null)
                {
                    db.Dispose();
                }
            }
            return string.IsNullOrEmpty(message);
        }

        private static List<string> GetBlockNames(List<BlockReference> blockRefs)
        {
            var blockNames = new List<string>();
            foreach (var blkRef in blockRefs)
            {
                // Empty names are dropped, so the list can be shorter than blockRefs.
                string name = BlockHelper.GetBlockName(blkRef);
                if (!string.IsNullOrEmpty(name))
                {
                    blockNames.Add(name);
                }
            }
            return blockNames;
        }

        /// <summary>
        /// 转义筛选表达式中的值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeFilterValue(string value)
        {
            // Doubles single quotes for DataTable filter literals, e.g. "a'b" becomes "a''b"; null
            // stays null, and concatenating null into the filter gives an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取校审数据
        /// </summary>
        /// <param name="eCheckPoints">[必填]</param>
        /// <param name="from_dwgfile"></param>
        /// <param name="to_dwgfile"></param>
        /// <param name="srcLayerName"></param>
        public static void CheckAndAppendCurrUserEChecks(DataSet eCheckPoints, string from_dwgfile, string to_dwgfile, string srcLayerName, bool isFirstOpen)
        {
            // Three steps fill the target drawing: blocks with server updates are moved, matching
            // marks are cloned from the source drawing, then the remaining rows are drawn with
            // Add; names handled in one step are skipped in the next.
            object syncObj = DwgLocker.GetGlobalLocker(to_dwgfile);
            Monitor.Enter(syncObj);
            try
            {
                // Null, table-less or row-less sets return at once, before the document is looked
                // up.
                if ((eCheckPoints == null || eCheckPoints.Tables.Count == 0) || eCheckPoints.Tables[0].Rows.Count == 0)
                {
                    return;
                }

                var arxDoc = DwgHelper.GetArxDocument(to_dwgfile);
                if (arxDoc == null)
                {
                    return;
                }

                // isFile needs both a non-empty path and an existing file.
                bool isFile = !string.IsNullOrEmpty(from_dwgfile) && File.Exists(from_dwgfile);
                // Repeats the empty check above, so it never lets an empty set reach here.
                if ((eCheckPoints == null || eCheckPoints.Tables.Count == 0) || eCheckPoints.Tables[0].Rows.Count == 0)
                {
                    if (!isFile)
                    {
                        return;
                    }
                }

                using (var dwgLocker = new DwgLocker(arxDoc))
                {
                    Database check_db2 = null;
                    bool isClose2 = false;
                    // The source drawing is only opened on later opens; on the first open only
                    // server rows are used to create marks.
                    if (!isFirstOpen & isFile)
                    {
                        check_db2 = DwgHelper.GetDatabase(from_dwgfile, out isClose2);
                    }

                    // This transaction is on the target document; check_trans2 below is a separate
                    // transaction on the source database.
                    using (var check_trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                    {
                        try
                        {
                            var blockNames = new List<string>();
                            var blockRefs = new List<BlockReference>();
                            var rows = eCheckPoints.Tables[0].Select(string.Empty);
                            // After the empty checks above rows.Length is above 0, so the target's
                            // review references are read and repositioned every time.
                            if (check_db2 != null || rows.Length > 0)
                            {
                                blockRefs = BlockHelper.GetBlockReferences(to_dwgfile, arxDoc.Database, check_trans, OpenMode.ForRead, ECheckPoint.c_ECheckSuffix);
                                blockNames = GetBlockNames(blockRefs);
                                // 转移图纸中的开放了的校审点
                                ChangeEChecksPosition(check_trans, blockRefs, eCheckPoints);
                            }

                            if (check_db2 != null)
                            {
                                using (var check_trans2 = new DwgTransaction(check_db2))
                                {
                                    try
                                    {
                                        var blockRefs2 = BlockHelper.GetBlockReferences(from_dwgfile, check_db2, check_trans2, OpenMode.ForRead, ECheckPoint.c_ECheckSuffix);

                                        if (blockRefs2.Count > 0)
                                        {
                                            int count = 0;
                                            var foundEChecks = new List<string>();
                                            var copyEntities = new Dictionary<string, ObjectIdCollection>();
                                            foreach (var blkRef2 in blockRefs2)
                                            {
                                                // 转移当前用户的校审点
                                                string blockName = BlockHelper.GetBlockName(blkRef2);
                                                // Marks already present in the target are skipped,
                                                // so running this again adds nothing twice.
                                                if (blockNames.Contains(blockName))
                                                {
                                                    continue;
                                                }

                                                // A source mark is cloned only when a server row
                                                // with the same block name exists.
                                                var rows2 = eCheckPoints.Tables[0].Select("BlockName='" + EscapeFilterValue(blockName) + "'");
                                                if (rows2.Length == 0)
                                                {
                                                    continue;
                                                }

                                                count++;
                                                // GetSpaceName returns null for a reference owned by
                                                // no layout, and a null key makes the Dictionary
                                                // throw, which ends the cloning through the catch
                                                // below.
                                                string spaceName = GetSpaceName(check_db2, check_trans2, blkRef2);
                                                if (!copyEntities.ContainsKey(spaceName))
                                                {
                                                    copyEntities[spaceName] = new ObjectIdCollection();
                                                }
                                                copyEntities[spaceName].Add(blkRef2.ObjectId);
                                                foundEChecks.Add(blockName);
                                                // Caching the source position under the block name
                                                // lets later position checks treat the cloned mark
                                                // as unmoved.
                                                ECheckPoint.CacheECheckPosition(blkRef2);
                                            }

                                            if (count > 0)
                                            {
                                                foreach (var spaceName in copyEntities.Keys)
                                                {
                                                    var copyEntity = copyEntities[spaceName];
                                                    if (copyEntity.Count > 0)
                                                    {
                                                        using (var idMapping = new IdMapping())
                                                        {
                                                            // The source layout name is resolved in the target
                                                            // document with GetLayout(…, true) before cloning
                                                            // into it.
                                                            var toLayout = DwgHelper.GetLayout(arxDoc.Database, check_trans, spaceName, true);
                                                            // Clones are grouped per layout so each mark lands
                                                            // in the layout it came from; duplicate records such
                                                            // as layers keep the target's version.
                                                            check_db2.WblockCloneObjects(copyEntity, toLayout.BlockTableRecordId, idMapping, DuplicateRecordCloning.Ignore, false);
                                                            // Copied names are added so the row loop below does
                                                            // not create the same marks again from server data.
                                                            blockNames.AddRange(foundEChecks.ToArray());
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (System.Exception e)
                                    {
                                        Log.Write(e);
                                    }
                                    finally
                                    {
                                        // The source transaction commits and the source database
                                        // is disposed when this call opened it, also after an
                                        // exception.
                                        check_trans2.Commit();
                                        if (isClose2)
                                        {
                                            check_db2.Dispose();
                                        }
                                    }
                                }
                            }

                            #region 创建校审记录

                            if (rows.Length > 0)
                            {
                                var file_ids = new List<int>();
                                foreach (DataRow row in rows)
                                {
                                    // Rows with an empty file_id are left out of the checker
                                    // lookup.
                                    int file_id = row["file_id"].ToString().Length > 0 ? Convert.ToInt32(row["file_id"]) : 0;
                                    if (file_id > 0)
                                    {
                                        file_ids.Add(file_id);
                                    }
                                }

                                // A fixed task id of "-1" is sent together with the collected file
                                // ids to fetch the checker data.
                                string wftask_id = "-1";
                                var dt_checkers = CheckService.GetECheckSubmits2(wftask_id, file_ids);
                                foreach (DataRow row in rows)
                                {
                                    string layerName = srcLayerName;
                                    string blockName = row["BlockName"].ToString();
                                    string contents = row["TextContents"].ToString();

                                    // Skips marks that already exist in the target or were just
                                    // cloned from the source.
                                    if (blockNames.Contains(blockName))
                                    {
                                        continue;
                                    }

                                    // check_file_id is matched against the checker table's file_id
                                    // column in an unquoted filter, so it must be numeric text or
                                    // Select throws.
                                    if (dt_checkers != null && row["check_file_id"].ToString().Length > 0)
                                    {
                                        var dt_checker = dt_checkers.Tables[0].Select("file_id=" + row["check_file_id"].ToString());
                                        if (dt_checker.Length > 0)
                                        {
                                            // When the checker is known, the mark is placed on
                                            // that checker's layer, under that checker's name,
                                            // instead of srcLayerName.
                                            layerName = dt_checker[0]["Check_UserName"].ToString();
                                        }
                                    }
                                    // The layer name is passed as user name too, so the text
                                    // prefix and the layer both follow the checker. The JSON holds
                                    // only the two position keys, so shape 0, colour from the row,
                                    // and the default style and size are used. Add opens its own
                                    // transaction on to_dwgfile while check_trans is still open.
                                    Add(layerName, to_dwgfile, blockName, layerName, contents, JsonUtil.SerializeObject(new Dictionary<string, object>
                                        { { "placePoints_str", row["PlacePointsStr"].ToString() }, { "textPoint_str", row["TextPointStr"].ToString() } }), row);
                                }
                            }
                            #endregion
                        }
                        finally
                        {
                            check_trans.Commit();
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(syncObj);
            }
        }

        /// <summary>
        /// 检测是否是实时校审图纸
        /// </summary>
        /// <param name="checkDwgFile"></param>
        /// <returns></returns>
        public static bool IsRealTimeCheckFile(string checkDwgFile)
        {
            int fileid = 0;
            int fileVersionNo = 0;
            return IsRealTimeCheckFile(checkDwgFile, out fileid, out fileVersionNo);
        }

        /// <summary>
        /// 检测是否是实时校审图纸
        /// </summary>
        /// <param name="checkDwgFile"></param>
        /// <returns></returns>
        public static bool IsRealTimeCheckFile(string checkDwgFile, out int fileid, out int fileVersionNo)
        {
            // Both outputs stay -1 when no file row is known.
            fileid = -1;
            fileVersionNo = -1;
            DataRow fileRow = null;
            bool isRt = IsRealTimeCheckFile(checkDwgFile, out fileRow);
            if (fileRow != null)
            {
                // file_id and file_ver_no must hold numeric values, or Convert.ToInt32 throws.
                fileid = Convert.ToInt32(fileRow["file_id"]);
                fileVersionNo = Convert.ToInt32(fileRow["file_ver_no"]);
            }
            return isRt;
        }

        /// <summary>
        /// 检测是否是实时校审图纸
        /// </summary>
        /// <param name="checkDwgFile"></param>
        /// <returns></returns>
        public static bool IsRealTimeCheckFile(string checkDwgFile, out DataRow fileRow)
        {
            fileRow = null;
            // Files opened from a workflow task or lying outside the project directory are never
            // real-time; the directory prefix test ignores case.
            var bimPanel = BIMDesignPanel.Instance;

            // 流程图纸任务中打开的文件
            if (bimPanel.IsWfTaskFile(checkDwgFile))
            {
                return false;
            }

            if (!checkDwgFile.StartsWith(bimPanel.PrjNameDirectory, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // File rows are cached per path until ClearCache; a null row is cached too and stays
            // null.
            if (!s_ctFileRows.ContainsKey(checkDwgFile))
            {
                // The cache key is the exact, case-sensitive path string, unlike the
                // case-insensitive prefix test above.
                s_ctFileRows[checkDwgFile] = DataUtility.GetFileRow(WebService.s_Proj_id, checkDwgFile, true);
            }

            fileRow = s_ctFileRows[checkDwgFile];
            // A file counts as real-time review only when it belongs to another user.
            return fileRow == null ? false : fileRow["user_id"].ToString() != WebService.s_UserID;
        }

        /// <summary>
        /// 提交校审记录
        /// </summary>
        /// <param name="dwgCheckPoints"></param>
        /// <param name="wfDataEntity"></param>
        /// <param name="linkFileID"></param>
        /// <param name="linkFileName"></param>
        public static void CheckAndSubmitECheckRows(DataTable dwgCheckPoints, DataSet wfDataEntity, int linkFileID,
            string linkFileName, int checkVersionNo, int workitemId)
        {
            if (dwgCheckPoints == null)
            {
                return;
            }

            if (dwgCheckPoints.Rows.Count == 0)
            {
                return;
            }

            // The id is taken from the first row of the first table; a data entity with no rows
            // throws here.
            string dataentity_id = null;
            if (wfDataEntity != null)
            {
                // 校审数据集的ID，校审记录中需要关联
                dataentity_id = wfDataEntity.Tables[0].Rows[0]["id"].ToString();
            }

            // 查找重复的校审点
            List<string> blockNames = new List<string>();
            // blockNames ends up holding each distinct name once, plus its original name when that
            // differs, e.g. a name with "_Copy_" after "A_ECheck" adds both itself and "A_ECheck".
            foreach (DataRow row in dwgCheckPoints.Rows)
            {
                string blockName = row["BlockName"].ToString();
                if (!blockNames.Contains(blockName))
                {
                    blockNames.Add(blockName);
                }

                // 加载的截图文件中的校审点名称是原名称
                string origName = GetOriginalName(blockName);
                // Both the current and the original block name are sent, so a renamed copy still
                // matches its server record.
                if (!blockNames.Contains(origName))
                {
                    blockNames.Add(origName);
                }
            }

            // 版本流水
            CheckService.CheckAndSubmitECheckRows(dwgCheckPoints, dataentity_id,
                linkFileID, linkFileName, blockNames, checkVersionNo, workitemId);
        }

        /// <summary>
        /// 获取选中的校审点块参照
        /// </summary>
        /// <param name="arxDoc"></param>
        /// <returns></returns>
        public static List<BlockReference> GetSelectECheckPoints(Document arxDoc)
        {
            var copyECheckPoints = new List<BlockReference>();

            // SelectImplied reads the pick-first selection already made in the editor; no prompt
            // is shown, so an empty selection returns an empty list.
            PromptSelectionResult selectionRet = arxDoc.Editor.SelectImplied();
            if (selectionRet != null && selectionRet.Value != null && selectionRet.Value.Count > 0)
            {
                #region 修改文档
                using (var dwgLocker = new DwgLocker(arxDoc))
                {
                    var ents = selectionRet.Value.GetObjectIds();
                    using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                    {
                        try
                        {
                            foreach (var id in ents)
                            {
                                try
                                {
                                    var blkRef = trans.GetObject(id, OpenMode.ForRead) as BlockReference;
                                    // Kept only when the layer contains "_ECheck", case-sensitive;
                                    // a failure on one id is logged and the other ids are still
                                    // checked.
                                    if (blkRef != null && blkRef.Layer.Contains(c_ECheckSuffix))
                                    {
                                        copyECheckPoints.Add(blkRef);
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Log.Write(e);
                                }
                            }
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }
                #endregion
            }
            return copyECheckPoints;
        }

        public static string GetSpaceName(Database db, DwgTransaction trans, BlockReference eCheckPoint)
        {
            var layouts = (DBDictionary)trans.GetObject(db.LayoutDictionaryId, OpenMode.ForRead);
            foreach (var entry in layouts)
            {
                var layout = (Layout)trans.GetObject(entry.Value, OpenMode.ForRead);
                // Matches the layout whose block record owns the reference and returns its layout
                // dictionary key; a reference nested in another block returns null.
                if (layout.BlockTableRecordId == eCheckPoint.OwnerId)
                {
                    return entry.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// 检查是否存在需要提交的数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="trans"></param>
        /// <param name="layerName"></param>
        /// <param name="dbECheckPoints"></param>
        /// <param name="eCheckNames"></param>
        /// <returns></returns>
        private static bool IsSubmitingEntityLayer(string filePath, DwgTransaction trans, string layerName, DataSet dbECheckPoints, List<string> eCheckNames,
            List<BlockReference> layerPoints, List<string> unWfSubmitNames)
        {
            // First rule: a layer on which a mark was removed in this file is always submitted.
            if (IsLayerChanged(filePath, layerName))
            {
                return true;
            }

            // A layer needs submitting when its open server records (Status 0, 1 or 2) differ in
            // count or names from the marks in the drawing.
            var rows = dbECheckPoints.Tables[0].Select("Check_UserName='" + EscapeFilterValue(layerName) + "' and Status in(0, 1, 2)");
            // E.g. two open rows for the layer but three marks in the drawing returns true at
            // once.
            if (rows.Length != eCheckNames.Count)
            {
                return true;
            }

            foreach (var row in rows)
            {
                string blockName = row["BlockName"].ToString();
                if (!eCheckNames.Contains(blockName))
                {
                    return true;
                }
                // A mark listed as an unsubmitted workflow mark forces submission.
                if (unWfSubmitNames != null && unWfSubmitNames.Contains(blockName))
                {
                    return true;
                }
            }

            // Then every mark in the drawing needs a server row and, when that row holds a
            // location, must match it on block name, place string, layer and colour.
            foreach (var pt in layerPoints)
            {
                rows = dbECheckPoints.Tables[0].Select("BlockName='" + EscapeFilterValue(pt.Name) + "'");
                if (rows.Length == 0)
                {
                    return true;
                }

                string wf_node_name = rows[0]["wf_node_name"].ToString();
                // Marks still at node "设计:未提交" are always submitted.
                if (wf_node_name == "设计:未提交")
                {
                    return true;
                }

                string location_str = rows[0]["location"].ToString();
                if (!string.IsNullOrEmpty(location_str))
                {
                    var pt2 = GetECheckPoint(trans, pt);
                    if (!pt2.ContainsKey("BlockName"))
                    {
                        // 调整过数据，之前存储的是BlockName
                        return false;
                    }

                    // Values are compared as their ToString texts through GetDictionaryValue, so
                    // any difference in number formatting between the stored JSON and the drawing
                    // counts as a change.
                    var location_data = JsonUtil.DeserializeObject<Dictionary<string, object>>(location_str);
                    string blockName = rows[0]["BlockName"].ToString();
                    // Older location JSON may carry the placement under "placePoints_str" instead of
                    // "PlacePointsStr".
                    string curPoint = location_data.ContainsKey("PlacePointsStr") ? GetDictionaryValue(location_data, "PlacePointsStr") : GetDictionaryValue(location_data, "placePoints_str");

                    if (GetDictionaryValue(pt2, "BlockName") != blockName)
                    {
                        return true;
                    }

                    if (GetDictionaryValue(pt2, "PlacePointsStr") != curPoint)
                    {
                        return true;
                    }

                    if (GetDictionaryValue(pt2, "LayerName") != GetDictionaryValue(location_data, "LayerName"))
                    {
                        return true;
                    }

                    if (GetDictionaryValue(pt2, "ColorIndex") != GetDictionaryValue(location_data, "ColorIndex"))
                    {
                        return true;
                    }
                }
            }

            // False only when every check above passed.
            return false;
        }

        public static string GetDictionaryValue(Dictionary<string, object> dic, string key)
        {
            // A missing key and a null value both give "", so in the comparisons above they count
            // as equal to an empty value.
            if (dic.ContainsKey(key) && dic[key] != null)
            {
                return dic[key].ToString();
            }
            else
            {
                return "";
            }
        }

        public static void ChangeLayerName(DwgTransaction trans, ObjectId eCheckPointId, string newlayerName)
        {
            // The explicit cast throws InvalidCastException for a non-entity id; the null check
            // only covers GetObject returning null.
            var layer_object = (Entity)trans.GetObject(eCheckPointId, OpenMode.ForWrite, false);
            if (layer_object == null)
            {
                return;
            }

            // The block reference and every entity in its definition move to the new layer
            // together.
            layer_object.Layer = newlayerName;
            var blkRef = layer_object as BlockReference;
            if (blkRef != null)
            {
                var blockTable = trans.GetObject(blkRef.BlockTableRecord, OpenMode.ForWrite, false) as BlockTableRecord;
                // The definition is shared by every reference of the same name, so moving its
                // entities also moves the contents shown by other references of that block.
                foreach (var entity_id in blockTable)
                {
                    var entity = trans.GetObject(entity_id, OpenMode.ForWrite, false) as Entity;
                    entity.Layer = newlayerName;
                }
            }
        }

        /// <summary>
        /// 提交（由于是内存操作，不修改原始dwg图纸）
        /// </summary>
        /// <param name="checkFilePath">[必填]</param>
        /// <param name="checkFileId"></param>
        /// <param name="checkFileVersionNo"></param>
        /// <param name="checkFileName"></param>
        /// <param name="wfTaskRow"></param>
        /// <param name="wfDataEntity"></param>
        /// <param name="remarkShown"></param>
        /// <param name="submitRemark"></param>
        /// <param name="cancelSubmit"></param>
        /// <param name="unWfSubmitNames">未提交的流程校审点，需要提交</param>
        public static Dictionary<string, List<string>> CreateSubmitFiles(string checkFilePath, int checkFileId, int checkFileVersionNo, string checkFileName, ref DataRow wfTaskRow,
            ref DataSet wfDataEntity, ref bool remarkShown, ref string submitRemark, ref bool cancelSubmit, List<string> unWfSubmitNames)
        {
            // isClose reports whether GetDatabase opened the database here; the finally disposes
            // it only in that case.
            bool isClose = false;
            Database db = null;
            DwgTransaction check_trans = null;
            bool isSave = false;

            #region //测试保存数据
            Log.Write2("【ECheckPoint::CreateSubmitFiles】 checkFilePath");
            #endregion

            // When no document is found, the finally saves the changed database back to
            // checkFilePath if the live layer was moved.
            var doc = DwgHelper.GetArxDocument(checkFilePath);
            // 校审后的文件列表
            var submitLayerPointNames = new Dictionary<string, List<string>>();

            try
            {

                #region //测试保存数据
                Log.Write2("【ECheckPoint::CreateSubmitFiles】 检测图纸");
                #endregion

                // A missing file returns the empty result; the finally still clears the
                // changed-layer list.
                if (!File.Exists(checkFilePath))
                {
                    return submitLayerPointNames;
                }

                using (var dwgLocker = new DwgLocker(checkFilePath))
                {
                    // Holds the state collected in the callback below and read by the submission
                    // steps; it is a plain field holder.
                    var copyLock = new CopyEntityLock();

                    #region //测试保存数据
                    Log.Write2("【ECheckPoint::CreateSubmitFiles】 打开数据库系统");
                    #endregion

                    // 复制出一份在内存中
                    db = DwgHelper.GetDatabase(checkFilePath, out isClose, true);
                    // check_trans is committed in the outer finally rather than by a using block,
                    // so it stays open across every step below.
                    check_trans = new DwgTransaction(db, dwgLocker);

                    #region //测试保存数据
                    Log.Write2("【ECheckPoint::CreateSubmitFiles】 开启事物管理");
                    #endregion

                    // 校审点实体将绑定到该图层下
                    copyLock.currentCheckLayer = ECheckPoint.GetCurrentCheckLayer();
                    // The current user's unsent marks move to a timestamped copy layer, e.g.
                    // "li_ECheck_Copy__153012", so they are separated from the live check layer.
                    string toCheckLayerName = copyLock.currentCheckLayer + c_CopyFlag + DateTime.Now.ToString("_HHmmss");
                    copyLock.currentLayerEntityIds = new List<ObjectId>();
                    copyLock.exists_block_names = new List<string>();

                    #region //测试保存数据
                    Log.Write2("【ECheckPoint::CreateSubmitFiles】 获取校审层名称");
                    #endregion

                    // 获取当前装载项目状态为登陆用户状态的检查层
                    var layerNames = GetECheckLayers(db, check_trans, true, false);
                    // No review layer containing the user name returns the empty result.
                    if (layerNames.Count == 0)
                    {
                        return submitLayerPointNames;
                    }

                    #region //测试保存数据
                    Log.Write2("【ECheckPoint::CreateSubmitFiles】 获取校审记录集");
                    #endregion

                    // The server records for these layers feed IsSubmitingEntityLayer.
                    var dbECheckPoints = CheckService.GetECheckPoints(layerNames, checkFileId, checkFileName);

                    #region //测试保存数据
                    Log.Write2("【ECheckPoint::CreateSubmitFiles】 加载校审层和校审点信息");
                    #endregion

                    // 加载当前图纸的校审点
                    copyLock.submitLayerPointNames = new Dictionary<string, List<string>>();
                    copyLock.submitLayerPointsEntitys = new Dictionary<string, List<BlockReference>>();
                    copyLock.layer_space_copy_entities = new Dictionary<string, Dictionary<string, ObjectIdCollection>>();
                    copyLock.dwgCheckPoints = GetTable();
                    using (new Progress("[" + checkFileName + "]正在加载图纸的批注数据...", false))
                    {
                        // The callback runs for each entity record with its layout name spn; only
                        // entities whose layer contains the user's check layer name are collected.
                        DwgHelper.GetEntityRecords(checkFilePath, db, check_trans, OpenMode.ForRead, (check_trans2, bt, br, dbObj, spn, args) =>
                        {
                            var entity = dbObj as Entity;
                            // Viewports and entities without a layer name are ignored.
                            if (entity == null || entity is Viewport || string.IsNullOrEmpty(entity.Layer))
                            {
                                return;
                            }

                            // Contains keeps the user's copy layers too, since their names start
                            // with the check layer name.
                            if (!entity.Layer.Contains(copyLock.currentCheckLayer))
                            {
                                return;
                            }

                            // 取当前校审层中的实体
                            if (string.Equals(entity.Layer, copyLock.currentCheckLayer, StringComparison.OrdinalIgnoreCase))
                            {
                                copyLock.currentLayerEntityIds.Add(entity.ObjectId);
                            }

                            string layerName = entity.Layer;
                            if (!copyLock.layer_space_copy_entities.ContainsKey(layerName))
                            {
                                copyLock.layer_space_copy_entities[layerName] = new Dictionary<string, ObjectIdCollection>();
                            }
                            if (!copyLock.layer_space_copy_entities[layerName].ContainsKey(spn))
                            {
                                copyLock.layer_space_copy_entities[layerName][spn] = new ObjectIdCollection();
                            }
                            // Every collected entity, block or not, is grouped by layer and layout
                            // for cloning into that layer's file.
                            copyLock.layer_space_copy_entities[layerName][spn].Add(entity.ObjectId);

                            if (!copyLock.submitLayerPointNames.ContainsKey(layerName))
                            {
                                copyLock.submitLayerPointNames[layerName] = new List<string>();
                                copyLock.submitLayerPointsEntitys[layerName] = new List<BlockReference>();
                            }

                            // Only block references count as marks for the name lists and the
                            // submission checks.
                            if (entity is BlockReference)
                            {
                                var blkRef = entity as BlockReference;
                                copyLock.submitLayerPointNames[layerName].Add(blkRef.Name);
                                copyLock.submitLayerPointsEntitys[layerName].Add(blkRef);

                                // 获取当前校审层中的校审记录校审
                                if (string.Equals(layerName, copyLock.currentCheckLayer, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Rows come only from the live check layer; copy layers
                                    // contribute entities to clone but no rows.
                                    AddECheckPointRow(check_trans2, copyLock.dwgCheckPoints, blkRef, copyLock.exists_block_names);
                                }
                            }
                        });

                        #region //测试保存数据
                        Log.Write2("【ECheckPoint::CreateSubmitFiles】 检测是否提交数据中");
                        #endregion

                        // 没有实体的校审层也需要检查
                        foreach (var layerName in layerNames)
                        {
                            if (!copyLock.submitLayerPointNames.ContainsKey(layerName))
                            {
                                copyLock.submitLayerPointNames[layerName] = new List<string>();
                                copyLock.submitLayerPointsEntitys[layerName] = new List<BlockReference>();
                                // Layers without entities are added so removed marks on them are
                                // still detected.
                                copyLock.layer_space_copy_entities[layerName] = new Dictionary<string, ObjectIdCollection>();
                            }
                        }

                        // 检查是否提交数据
                        var removeSubmitLayers = new List<string>();
                        // Decides per layer whether to submit; layers that need nothing are
                        // removed from all three maps afterwards.
                        foreach (var layerName in copyLock.layer_space_copy_entities.Keys)
                        {
                            bool isSubmitingData = false;
                            if (string.Equals(layerName, copyLock.currentCheckLayer, StringComparison.OrdinalIgnoreCase))
                            {
                                // The user's own check layer is submitted only when it holds
                                // entities.
                                isSubmitingData = copyLock.currentLayerEntityIds.Count > 0;
                            }
                            else
                            {
                                isSubmitingData = IsSubmitingEntityLayer(checkFilePath, check_trans, layerName, dbECheckPoints,
                                    copyLock.submitLayerPointNames[layerName], copyLock.submitLayerPointsEntitys[layerName], unWfSubmitNames);
                            }

                            if (!isSubmitingData)
                            {
                                removeSubmitLayers.Add(layerName);
                            }
                        }

                        // 移除没有校审点数据，无需提交的图层
                        foreach (var layerName in removeSubmitLayers)
                        {
                            copyLock.layer_space_copy_entities.Remove(layerName);
                            copyLock.submitLayerPointNames.Remove(layerName);
                            copyLock.submitLayerPointsEntitys.Remove(layerName);
                        }
                    }

                    #region //测试保存数据
                    Log.Write2("【ECheckPoint::CreateSubmitFiles】 提交前弹出框");
                    #endregion

                    // With no workflow data yet and something to submit, the user picks a work
                    // item; without one a remark dialog is shown, once per run through
                    // remarkShown.
                    if (wfDataEntity == null && !remarkShown && copyLock.layer_space_copy_entities.Count > 0)
                    {
                        wfTaskRow = BIMHelper.SelectECheckWorkItem(checkFileId);
                        if (wfTaskRow != null)
                        {
                            wfDataEntity = DataService.OpenDataEntity2(wfTaskRow["dataentity_version_type"].ToString(), wfTaskRow["dataentity_id"].ToString());
                        }
                        else
                        {
                            remarkShown = true;
                            submitRemark = FrmERemark.GetRemark(null, ref cancelSubmit);
                            if (cancelSubmit)
                            {
                                // A cancelled remark returns null rather than the empty
                                // dictionary.
                                return null;
                            }
                        }
                    }

                    int workitem_id = 0;
                    if (wfTaskRow != null)
                    {
                        // Stays 0 when no work item was chosen.
                        workitem_id = Convert.ToInt32(wfTaskRow["id"]);
                    }

                    #region //测试保存数据
                    Log.Write2("【ECheckPoint::CreateSubmitFiles】 创建临时复制图层");
                    #endregion

                    // 复制当前图层中的未转出的数据
                    if (copyLock.currentLayerEntityIds.Count > 0)
                    {
                        // The copy layer is created in red in this database before the entities
                        // are moved onto it.
                        DwgHelper.CreateLayers(db, check_trans, toCheckLayerName, Color.Red);
                        foreach (var objectId in copyLock.currentLayerEntityIds)
                        {
                            ECheckPoint.ChangeLayerName(check_trans, objectId, toCheckLayerName);
                        }

                        // The collected data is moved from the live layer name to the copy layer
                        // name, so the files below are keyed by the copy layer.
                        copyLock.layer_space_copy_entities[toCheckLayerName] = copyLock.layer_space_copy_entities[copyLock.currentCheckLayer];
                        copyLock.submitLayerPointNames[toCheckLayerName] = copyLock.submitLayerPointNames[copyLock.currentCheckLayer];
                        copyLock.submitLayerPointsEntitys[toCheckLayerName] = copyLock.submitLayerPointsEntitys[copyLock.currentCheckLayer];

                        copyLock.layer_space_copy_entities.Remove(copyLock.currentCheckLayer);
                        copyLock.submitLayerPointNames.Remove(copyLock.currentCheckLayer);
                        copyLock.submitLayerPointsEntitys.Remove(copyLock.currentCheckLayer);
                        // Marks the layer move as a change that the finally saves when no document
                        // was found.
                        isSave = true;
                    }

                    #region //测试保存数据
                    Log.Write2("【ECheckPoint::CreateSubmitFiles】 创建选中的图纸数据");
                    #endregion

                    if (copyLock.layer_space_copy_entities.Count > 0)
                    {
                        using (new Progress("[" + checkFileName + "]正在读取校审点信息...", false))
                        {
                            #region //测试保存数据
                            Log.Write2("【ECheckPoint::CreateSubmitFiles】 校审记录创建");
                            #endregion

                            // 版本流水
                            CheckAndSubmitECheckRows(copyLock.dwgCheckPoints, wfDataEntity, checkFileId, checkFileName, checkFileVersionNo, workitem_id);

                            #region //测试保存数据
                            Log.Write2("【ECheckPoint::CreateSubmitFiles】 开始循环创建图层数据");
                            #endregion

                            // Each remaining layer, keyed by copy layer for the user's own marks,
                            // is turned into one drawing file.
                            foreach (string layerName in copyLock.layer_space_copy_entities.Keys)
                            {
                                bool isClose2 = false;
                                // 复制Mark的dwg图纸版本流水
                                string dwgPath2 = FileService.Copy2007DwgFile(layerName);
                                // Each layer gets its own drawing file from
                                // FileService.Copy2007DwgFile, and that path becomes the key of
                                // the returned map.
                                var space_copy_entities = copyLock.layer_space_copy_entities[layerName];
                                // A layer with no entities, such as one added empty above, still
                                // gets a result entry, with its copy file left as FileService
                                // produced it.
                                if (space_copy_entities.Count > 0)
                                {
                                    using (var dLock = new DwgLocker(dwgPath2))
                                    {
                                        var db2 = DwgHelper.GetDatabase(dwgPath2, out isClose2, true);
                                        using (var trans2 = new DwgTransaction(db2, dLock))
                                        {
                                            try
                                            {
                                                var idMappings = new List<IdMapping>();
                                                // The layer is created in the copy before cloning,
                                                // and DuplicateRecordCloning.Ignore then keeps that
                                                // version when the clones bring the same layer.
                                                DwgHelper.CreateLayers(db2, trans2, layerName, Color.Red);

                                                foreach (var spaceName in space_copy_entities.Keys)
                                                {
                                                    var copyIds = space_copy_entities[spaceName];
                                                    if (copyIds.Count > 0)
                                                    {
                                                        var idMapping = new IdMapping();
                                                        var toLayout = DwgHelper.GetLayout(db2, trans2, spaceName, true);
                                                        // Entities are cloned per layout into the matching
                                                        // layout of the copy, so each mark keeps its model
                                                        // or paper space.
                                                        db2.WblockCloneObjects(copyIds, toLayout.BlockTableRecordId, idMapping, DuplicateRecordCloning.Ignore, false);
                                                        idMappings.Add(idMapping);
                                                    }
                                                }
                                            }
                                            finally
                                            {
                                                trans2.Commit();
                                                // The per-layer file is saved in finally, even when
                                                // cloning fails partway.
                                                DwgHelper.SaveAs(db2, dwgPath2, true);
                                            }
                                        }
                                        if (isClose2)
                                        {
                                            db2.Dispose();
                                        }
                                    }
                                }
                                // 提交后生成的文件集
                                submitLayerPointNames[dwgPath2] = copyLock.submitLayerPointNames[layerName];
                            }

                            #region //测试保存数据
                            Log.Write2("【ECheckPoint::CreateSubmitFiles】 返回数据");
                            #endregion
                        }
                    }
                }
            }
            finally
            {
                // Changed-layer marks are cleared for this file on every exit, including early
                // returns.
                ClearChangedLayers(checkFilePath);

                #region //测试保存数据
                Log.Write2("【ECheckPoint::CreateSubmitFiles】 提交事物管理");
                #endregion

                if (check_trans != null)
                {
                    // Committing here keeps the layer move made above even when a later step
                    // threw.
                    check_trans.Commit();
                }

                #region //测试保存数据
                Log.Write2("【ECheckPoint::CreateSubmitFiles】 数据库系统保存");
                #endregion

                // Saved back to the original path only when no document was found and the live
                // layer was moved.
                if (doc == null & isSave)
                {
                    DwgHelper.SaveAs(db, checkFilePath);
                }

                #region //测试保存数据
                Log.Write2("【ECheckPoint::CreateSubmitFiles】 销毁数据库系统");
                #endregion

                // Disposed only when GetDatabase reported through isClose that this call opened
                // it.
                if (isClose)
                {
                    db.Dispose();
                }

                #region //测试保存数据
                Log.Write2("【ECheckPoint::CreateSubmitFiles】 事物管理完成");
                #endregion
            }
            return submitLayerPointNames;
        }

        /// <summary>
        /// 如果存在当前图纸没有校审层则将原校审层复制过去
        /// </summary>
        /// <param name="taskRow"></param>
        /// <param name="dwgFilePath"></param>
        public static void CheckAndCreateWfCheckLayers(DataRow taskRow, int linkfileid, string linkfilename, string dwgFilePath, string latest_affixid, string srcLayerName,
            string zipFilePath, bool isFirstOpen, bool createCheckLayer_Old, bool checkAppend, string appendUserId,
            bool activeCurrLayer, bool autoSave, bool isRealTimeCheck, ref string check_latest_path, DataSet eCheckPoints)
        {
            string latest_ext = null;
            string latest_path = null;
            string error_message = null;

            try
            {
                // Activates the drawing first; every later step works on dwgFilePath.
                CadUtility.ActivateDocument(dwgFilePath);
                var bimPanel = BIMDesignPanel.Instance;
                int workItemId = BIMHelper.GetWorkItemID(taskRow);
                // The expected check layer for the source user, e.g. "li" gives "li_ECheck".
                string autocheck_layer = srcLayerName + ECheckPoint.c_ECheckSuffix;

                bool isCheckItemFile = BIMHelper.IsWfTaskFile(dwgFilePath);

                // When old layers should be rebuilt on a later open, a missing expected layer
                // turns the call into a first open, so the latest marks are copied below.
                if (createCheckLayer_Old && !isFirstOpen)
                {
                    // 若检查层不存在重新生成
                    var layerNames = ECheckPoint.GetECheckLayers(dwgFilePath, true);
                    // Layer names come back upper case, so the expected layer is compared upper
                    // case too.
                    if (layerNames.Count == 0 || !layerNames.Contains(autocheck_layer.ToUpper()))
                    {
                        isFirstOpen = true;
                    }
                }

                // 第一次打开表示没有校审层，需要从数据库中获取最新版本进行复制
                var action = new MethodInvoker(delegate
                {
                    // The delegate downloads the latest drawing into the temp directory only when
                    // no file exists there yet; it runs synchronously where it is called.
                    if (!string.IsNullOrEmpty(latest_affixid))
                    {
                        // The download always uses ".dwg", so the ".zip" branch below never runs
                        // with this extension.
                        latest_ext = ".dwg";
                        latest_path = Path.Combine(BIMHelper.TempDirectory, latest_affixid + latest_ext);
                        if (!File.Exists(latest_path))
                        {
                            var bf2 = new BIMFile("BIMFile_From_CreateCheckLayers_getcheckFile");
                            Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 CreateCheckLayers：开始下载最上层图纸");
                            // A failed download leaves no file at latest_path, and the File.Exists
                            // tests below then skip the layer and copy steps.
                            bf2.Download(null, latest_affixid, latest_path, ref error_message);
                            Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 CreateCheckLayers：最上层图纸下载完成");
                        }
                    }
                });

                // The single | evaluates all three flags; any one of them starts layer and mark
                // setup.
                if (isFirstOpen | createCheckLayer_Old | isRealTimeCheck)
                {
                    string nodeName = null;
                    string nodeType = null;
                    string latest_toLayer = null;
                    var session = BIMSession.Create();
                    Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 获取流程节点信息");
                    DataUtility.GetWfNodeInfo(workItemId, out nodeName, out nodeType);
                    Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 流程节点信息获取完成");
                    // The layer colour is configured per workflow node name, with "1" as the
                    // fallback.
                    string layerColor = BIMConfig.GetBIMValue(string.Format("ECheck_LayerColor_{0}", nodeName));
                    if (string.IsNullOrEmpty(layerColor))
                    {
                        layerColor = "1";
                    }

                    var oldCheckLayerNames = new List<string>();
                    if (!string.IsNullOrEmpty(latest_affixid))
                    {
                        action();
                        if (File.Exists(latest_path))
                        {
                            if (latest_ext.ToLower().Equals(".zip"))
                            {
                                Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 开始解压图纸");
                                BIMHelper.UnZip(latest_path, ref latest_path);
                                Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 解压图纸完成");
                            }

                            try
                            {
                                if (createCheckLayer_Old)
                                {
                                    Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 开始读取最新图纸的图层");
                                    // Layer names read from the latest drawing for this user
                                    // become the old layers to map.
                                    var latestLayerNames = DwgHelper.GetLayerNames(latest_path, srcLayerName);
                                    Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 读取最新图纸的图层完成");
                                    oldCheckLayerNames.AddRange(latestLayerNames);
                                    // The latest layer name appends the file time of the latest
                                    // drawing, e.g. "li_ECheck_20240101120000".
                                    latest_toLayer = autocheck_layer + "_" + DataUtility.GetFileTime(latest_affixid, "yyyyMMddHHmmss");
                                    oldCheckLayerNames.Add(latest_toLayer);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                Log.Write(ex);
                                // A corrupt download closes and deletes the local drawing and its
                                // zip folder so the next open fetches them again.
                                if (ex.Message.Contains("eBadDwgHeader"))
                                {
                                    BIMHelper.ShowMessage("图纸文件已损坏，请重新打开！");
                                    session.Close(dwgFilePath);
                                    try
                                    {
                                        FileService.DeleteFile(dwgFilePath);
                                    }
                                    catch (System.Exception ex2)
                                    {
                                        Log.Write(ex2);
                                    }

                                    if (!string.IsNullOrEmpty(zipFilePath) && Path.GetExtension(zipFilePath).Equals(".zip", StringComparison.OrdinalIgnoreCase))
                                    {
                                        try
                                        {
                                            FileService.DeleteFile(zipFilePath);
                                            FileService.DeleteDirectory(Path.GetDirectoryName(zipFilePath));
                                        }
                                        catch (System.Exception ex3)
                                        {
                                            Log.Write(ex3);
                                        }
                                    }
                                    // Returns without rethrowing, so check_latest_path keeps the
                                    // value it had on entry.
                                    return;
                                }
                                // Any other read error is rethrown and logged by the outer catch,
                                // which skips the remaining setup.
                                throw;
                            }
                        }
                    }

                    var waplaceDic = new List<string>();
                    var joinLocaDic = new Dictionary<string, string>();

                    if (createCheckLayer_Old)
                    {
                        // 检查校审层，如果教审层不统一转换到最新的层次上（对外发出的图纸会固定保留一套）
                        ECheckPoint.CheckECheckLayers(srcLayerName, autocheck_layer, latest_toLayer, oldCheckLayerNames,
                                                    waplaceDic, joinLocaDic);
                        Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 开始创建校审层");
                        // Creates the mapped layers in the working drawing with the node colour.
                        session.CreateOnlineCheckLayer(dwgFilePath, oldCheckLayerNames, layerColor, activeCurrLayer, autoSave);
                        Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 创建校审层完成");
                    }

                    // 存在最新版本图纸的话，将当前用户的校审点从服务器端下载下来
                    if ((isFirstOpen | isRealTimeCheck) && !string.IsNullOrEmpty(latest_path) && File.Exists(latest_path))
                    {
                        // Marks are copied only from a downloaded latest drawing that exists, on a
                        // first open or in real-time review.
                        try
                        {
                            // 打开实时校审图纸，增加的时候是自动保存。
                            autoSave = !BIMHelper.IsShareDiskMode && BIMHelper.IsWfTaskFile(dwgFilePath);
                            Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 开始复制校审点");
                            // autoSave was overwritten just before, so the caller's value is not
                            // used for this copy.
                            int copyCount = DwgHelper.CopyEntities(latest_path, dwgFilePath, srcLayerName, joinLocaDic, waplaceDic, autoSave, false, eCheckPoints);
                            Log.Write2("【ECheckPoint::CheckAndCreateWfCheckLayers】 复制校审点完成");
                            if (isCheckItemFile)
                            {
                                // Path.GetExtension includes its dot, so "a.dwg" gets the copy
                                // "a.wf_.dwg" next to it, overwriting any earlier one.
                                string destPath = Path.Combine(Path.GetDirectoryName(dwgFilePath), Path.GetFileNameWithoutExtension(dwgFilePath) + ".wf_" + Path.GetExtension(dwgFilePath));
                                FileService.CopyFile(dwgFilePath, destPath, true);
                            }
                            else
                            {
                                if (copyCount > 0) // 避免拷贝过来的批注图纸无法正常加载
                                {
                                    CadUtility.Refresh(dwgFilePath);
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Log.Write(ex);
                        }
                    }
                }
                else
                {
                    if (checkAppend)
                    {
                        // Without setup, checkAppend still downloads the latest drawing so its
                        // path is handed back.
                        action();
                    }
                }
                // Null when no latest affix id was given.
                check_latest_path = latest_path;
            }
            catch (System.Exception e)
            {
                Log.Write(e);
            }
        }

        public static string GetSubmitLayerUserName(DataRow check_affixRow)
        {
            string username = null;
            // DataColumnCollection.Contains ignores case, so a column spelled "check_username"
            // also takes this branch; the name is the text before "_ECheck", e.g.
            // "li_ECheck_Copy_" gives "li".
            if (check_affixRow.Table.Columns.Contains("Check_UserName"))
            {
                string layerName = check_affixRow["Check_UserName"].ToString();
                // Throws when the layer name does not contain "_ECheck", since IndexOf returns -1.
                username = layerName.Substring(0, layerName.IndexOf(ECheckPoint.c_ECheckSuffix));
            }
            else
            {
                username = check_affixRow["check_username"].ToString();
            }
            return username;
        }

        public static bool CheckAndCreateLayer(string dwgfile, string layerName, bool showMsg)
        {
            // Checks by file path, creates the layer through CadUtility when absent and checks
            // once more; false, with an optional message, when it is still absent.
            bool layerExists = DwgHelper.ExitLayer(dwgfile, layerName);
            if (!layerExists)
            {
                CadUtility.CreateOnlineCheckLayer(dwgfile, layerName, null, true, false);
                layerExists = DwgHelper.ExitLayer(dwgfile, layerName);
                if (!layerExists)
                {
                    if (showMsg)
                    {
                        BIMHelper.ShowMessage("不存在当前图层！");
                    }
                    return false;
                }
            }
            return layerExists;
        }

        /// <summary>
        /// 是否是其它校审图层
        /// </summary>
        /// <param name="check_affixRows"></param>
        /// <param name="checkLayerName"></param>
        /// <returns></returns>
        private static bool IsOtherCheckLayer(List<DataRow> check_affixRows, string checkLayerName)
        {
            bool flag = true;
            // The name is lowered here and upper-cased in the test, so the comparison ignores case
            // either way.
            checkLayerName = checkLayerName.ToLower();
            foreach (DataRow row in check_affixRows)
            {
                // E.g. row Check_UserName "li" gives "li_ECheck", which "LI_ECHECK_COPY_"
                // contains, so that layer is not another checker's; with no rows every layer
                // counts as other.
                string currLayerName = GetCurrentCheckLayer(row["Check_UserName"].ToString());
                // A layer stays on when it contains any listed checker's "_ECheck" layer name,
                // ignoring case.
                if (checkLayerName.ToUpper().Contains(currLayerName.ToUpper()))
                {
                    flag = false;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// 设置其它校审图层为关闭状态
        /// </summary>
        /// <param name="dwgCheckPath"></param>
        /// <param name="check_affixRows"></param>
        /// <returns></returns>
        public static bool SetOtherCheckLayersOff(string dwgCheckPath, List<DataRow> check_affixRows)
        {
            bool isClose = false;
            Database db = null;

            try
            {
                bool isSave = false;
                dwgCheckPath = ECheckPoint.CheckDwgFile(dwgCheckPath);
                CadUtility.ActivateDocument(dwgCheckPath);
                using (var dwgLocker = new DwgLocker(dwgCheckPath))
                {
                    db = DwgHelper.GetDatabase(dwgCheckPath, out isClose, true);
                    using (var trans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            // Every review layer is switched: off when no listed checker owns it,
                            // on otherwise.
                            var deleteLayers = ECheckPoint.GetECheckLayers(db, trans, true);
                            foreach (var layerName in deleteLayers)
                            {
                                if (IsOtherCheckLayer(check_affixRows, layerName))
                                {
                                    DwgHelper.SetLayerIsOff(db, trans, layerName, true);
                                }
                                else
                                {
                                    DwgHelper.SetLayerIsOff(db, trans, layerName, false);
                                }
                            }
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }

                // isSave is not changed in this method, so a successful run also returns false.
                return isSave;
            }
            catch (System.Exception e)
            {
                Log.Write(e);
                return false;
            }
            finally
            {
                if (isClose)
                {
                    db.Dispose();
                }
            }
        }

        /// <summary>
        /// 设置所有校审图层为开启状态
        /// </summary>
        /// <param name="dwgCheckPath"></param>
        public static bool SetAllCheckLayersOn(string dwgCheckPath, bool autoSave)
        {
            bool isClose = false;
            Database db = null;

            try
            {
                bool isSave = false;
                dwgCheckPath = ECheckPoint.CheckDwgFile(dwgCheckPath);
                CadUtility.ActivateDocument(dwgCheckPath);
                using (var dwgLocker = new DwgLocker(dwgCheckPath))
                {
                    db = DwgHelper.GetDatabase(dwgCheckPath, out isClose, true);
                    using (var trans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            // Turns every review layer on; isSave is not changed here, so the
                            // result is false even on success.
                            var deleteLayers = ECheckPoint.GetECheckLayers(db, trans, true);
                            foreach (var layerName in deleteLayers)
                            {
                                DwgHelper.SetLayerIsOff(db, trans, layerName, false);
                            }
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }
                return isSave;
            }
            catch (System.Exception e)
            {
                Log.Write(e);
                return false;
            }
            finally
            {
                if (isClose)
                {
                    db.Dispose();
                }
            }
        }

        /// <summary>
        /// 检查保存命令
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public static bool IsSaveCommand(string commandName)
        {
            // Compares the whole command name ignoring case; "_QSAVE" or "SAVE" do not match.
            return string.Equals(commandName, "QSAVE", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 检查复制命令
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public static bool IsCopyCommand(string commandName)
        {
            // Only the exact name "_CopyBase", ignoring case, counts as a copy.
            return string.Equals(commandName, "_CopyBase", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 检查粘贴命令
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public static bool IsPasteCommand(string commandName)
        {
            // Only ".PASTECLIP" with its leading dot counts, ignoring case.
            return string.Equals(commandName, ".PASTECLIP", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 是否是块编辑命令
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public static bool IsBlockEditCommand(string commandName)
        {
            if (string.IsNullOrEmpty(commandName))
            {
                return false;
            }

            // REFEDIT, -REFEDIT and REFCLOSE count, ignoring case; null or empty input returns
            // false first.
            return string.Equals(commandName, "REFEDIT", StringComparison.OrdinalIgnoreCase) || string.Equals(commandName, "REFCLOSE", StringComparison.OrdinalIgnoreCase) || string.Equals(commandName, "-REFEDIT", StringComparison.OrdinalIgnoreCase); // 块编辑命令REFEDIT -REFEDIT REFCLOSE
        }

        /// <summary>
        /// 是否移动命令
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public static bool IsMoveCommand(string commandName)
        {
            // Any of six names counts, compared ignoring case, e.g. "_Move" matches; fragment
            // explode and UCS copy and paste commands are treated as moves as well.
            return string.Equals(commandName, "_move", StringComparison.OrdinalIgnoreCase) || string.Equals(commandName, "_MOVE", StringComparison.OrdinalIgnoreCase) || string.Equals(commandName, "-_MOVE", StringComparison.OrdinalIgnoreCase) || string.Equals(commandName, "EXPLFRAGMENT", StringComparison.OrdinalIgnoreCase) || string.Equals(commandName, "COPYTODIFFUCS", StringComparison.OrdinalIgnoreCase) || string.Equals(commandName, "PASTEFROMDIFFUCS", StringComparison.OrdinalIgnoreCase);
        }

        #region 检查当前校审记录信息是否发生变化（不包括实体位置）

        /// <summary>
        /// 检查当前图形文件中的校审点数据集
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="currCheckLayer"></param>
        /// <returns></returns>
        public static List<BlockReference> GetECheckPoints2(Database db, DwgTransaction trans, int currCheckLayer)
        {
            // Mode 0 keeps references on layers starting with the user's check layer, mode 1 keeps
            // only that exact layer ignoring case, and mode 2 applies a StartsWith test that the
            // first filter has already applied.
            string eCheckLayer = GetCurrentCheckLayer();
            var eChecks = new List<BlockReference>();
            DwgHelper.GetEntityRecords(null, db, trans, OpenMode.ForRead, false, (t, bt, br, dbObj, spn, args) =>
            {
                if (!(dbObj is BlockReference))
                {
                    return;
                }

                try
                {
                    #region
                    var blkRef = dbObj as BlockReference;
                    // Erased or disposed references are skipped before the mode is checked.
                    if (!(blkRef.Layer.StartsWith(eCheckLayer) && !blkRef.IsErased) || blkRef.IsDisposed)
                    {
                        return;
                    }

                    if (currCheckLayer == 1 && !string.Equals(blkRef.Layer, eCheckLayer, StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }

                    if (currCheckLayer == 2 && !blkRef.Layer.StartsWith(eCheckLayer))
                    {
                        return;
                    }

                    eChecks.Add(blkRef);
                    #endregion
                }
                catch (System.Exception e)
                {
                    Log.Write(e);
                }
            });
            return eChecks;
        }

        public static bool IsCurrentCheckLayer(Document arxDoc)
        {
            string a = GetCurrentCheckLayer();
            string b = DwgHelper.GetCurrentLayerName(arxDoc);
            // An exact, case-sensitive comparison of the drawing's current layer with the user's
            // check layer.
            return string.Equals(a, b);
        }

        /// <summary>
        /// 获取当前图形文件中校审点信息发生变化的记录
        /// </summary>
        /// <param name="arxDoc"></param>
        /// <returns></returns>
        public static List<Dictionary<string, object>> GetChangedEChecks(Document arxDoc)
        {
            var updateEChecks = new List<Dictionary<string, object>>();
            using (var dwgLocker = new DwgLocker(arxDoc))
            {
                using (var trans = new DwgTransaction(arxDoc.Database, dwgLocker))
                {
                    try
                    {
                        // Mode 2 reads every reference on the user's check layer and on layers
                        // whose names start with it.
                        var eCheckPoints = ECheckPoint.GetECheckPoints2(arxDoc.Database, trans, 2);
                        if (eCheckPoints.Count == 0)
                        {
                            return updateEChecks;
                        }

                        foreach (var blkRef in eCheckPoints)
                        {
                            // A mark that was never cached counts as moved and is reported.
                            if (ECheckPoint.IsECheckPositionChanged(blkRef))
                            {
                                // The position is re-cached before the data is read, so each move
                                // is reported only once.
                                ECheckPoint.CacheECheckPosition(blkRef);
                                var data = ECheckPoint.GetECheckPoint(trans, blkRef);
                                if (data != null)
                                {
                                    // Each changed mark is sent with UpdateState "none";
                                    // ChangeEChecksPosition only moves blocks whose stored state
                                    // is "updated".
                                    data["UpdateState"] = "none";
                                    updateEChecks.Add(data);
                                }
                            }
                        }
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
            }
            return updateEChecks;
        }

        public static bool IsECheckPositionChanged(BlockReference blkRef)
        {
            string position_str = GetCacheECheckPositionStr(blkRef.Name);
            if (string.IsNullOrEmpty(position_str))
            {
                return true;
            }

            // Positions are compared as strings, so only a change visible in Point3d.ToString()
            // counts as a move.
            if (!string.Equals(position_str, blkRef.Position.ToString()))
            {
                return true;
            }
            return false;
        }

        public static void UpdateEChecksPosition(Document arxDoc)
        {
            try
            {
                // Runs only while the user's check layer is the current layer of the document.
                if (!IsCurrentCheckLayer(arxDoc))
                {
                    return;
                }

                var bimPanel = BIMDesignPanel.Instance;
                var updateEChecks = ECheckPoint.GetChangedEChecks(arxDoc);
                if (updateEChecks.Count == 0)
                {
                    return;
                }

                // The file is flagged as changed before the server update is queued.
                bimPanel.SetWfFileChanged(arxDoc.Name, true);
                int fileId = 0;
                int workItemId = bimPanel.GetWfTaskFileWorkItemID(arxDoc.Name, out fileId);
                // The server update runs on a pool thread so the CAD thread is not blocked;
                // failures there are only logged.
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object state)
                {
                    try
                    {
                        DataUtility.UpdateEChecksPosition(workItemId, updateEChecks);
                    }
                    catch (System.Exception e)
                    {
                        Log.Write(e);
                    }
                }));
            }
            catch (System.Exception e)
            {
                Log.Write(e);
            }
        }

        /// <summary>
        /// 转移校审点位置到新的位置
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="blockRefs"></param>
        /// <param name="eCheckPoints"></param>
        /// <returns></returns>
        public static int ChangeEChecksPosition(DwgTransaction trans, List<BlockReference> blockRefs, DataSet eCheckPoints)
        {
            int changedCount = 0;
            // Tables[0] must exist; a null set or an empty first table does nothing and returns 0.
            if (eCheckPoints != null && eCheckPoints.Tables[0].Rows.Count > 0)
            {
                foreach (var blkRef in blockRefs)
                {
                    // Blocks without a row or without a location are skipped and are not
                    // re-cached.
                    var rows = eCheckPoints.Tables[0].Select("BlockName = '" + EscapeFilterValue(blkRef.Name) + "'");
                    string location_str = rows.Length == 0 ? null : rows[0]["location"].ToString();
                    if (string.IsNullOrEmpty(location_str))
                    {
                        continue;
                    }

                    var location_data = JsonUtil.DeserializeObject<Dictionary<string, object>>(location_str);
                    // Only server records marked "updated" move the block; every matched block is
                    // re-cached either way.
                    if (location_data.ContainsKey("UpdateState") && location_data["UpdateState"].ToString() == "updated")
                    {
                        if (ChangeECheckPosition(trans, blkRef, location_data))
                        {
                            changedCount++;
                        }
                    }
                    CacheECheckPosition(blkRef);
                }
            }
            return changedCount;
        }

        /// <summary>
        /// 转移一个校审点
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="eCheckBlock"></param>
        /// <param name="checkPointData"></param>
        /// <returns></returns>
        public static bool ChangeECheckPosition(DwgTransaction trans, BlockReference eCheckBlock, Dictionary<string, object> checkPointData)
        {
            if (checkPointData == null || checkPointData.Count == 0)
            {
                return false;
            }

            bool hasValue = false;
            double[] textPoint = null;
            List<PlacePoints> placePoints = new List<PlacePoints>();
            // Accepts both the multi-place and the single-place key formats through GetPoints.
            ECheckPoint.GetPoints(checkPointData, ref placePoints, out textPoint);
            if (placePoints.Count == 0)
            {
                return false;
            }
            // true means placement data was present, whether or not the block actually moved.
            hasValue = true;

            // 设置新的位置信息
            var miPoint = ECheckPoint.GetMinPoint(placePoints);

            // 块参照的位置是最小的校审点位置
            if (miPoint.ToString() != eCheckBlock.Position.ToString())
            {
                // The reference is reopened for write by Id; moving it shifts all its
                // block-relative contents, e.g. a new minimum (200,50) moves a mark inserted at
                // (100,50) by 100 along X.
                var blkRef = (BlockReference)trans.GetObject(eCheckBlock.Id, OpenMode.ForWrite);
                if (blkRef != null)
                {
                    blkRef.Position = miPoint;
                }
            }

            return hasValue;
        }
        #endregion

        /// <summary>
        /// 缓存校审点位置信息
        /// </summary>
        /// <param name="blkRefs"></param>
        public static void CacheEChecksPosition(List<BlockReference> blkRefs)
        {
            // Caches each reference in list order; later duplicates of a name overwrite earlier
            // ones.
            foreach (var blkRef in blkRefs)
            {
                ECheckPoint.CacheECheckPosition(blkRef);
            }
        }

        /// <summary>
        /// 缓存校审点位置信息
        /// </summary>
        /// <param name="blkRef"></param>
        public static void CacheECheckPosition(BlockReference blkRef)
        {
            // Positions are keyed only by block name across all drawings, so equal names in two
            // files share one entry.
            object syncObj = DwgLocker.GetGlobalLocker();
            Monitor.Enter(syncObj);
            try
            {
                // Overwrites any earlier value stored for the same name.
                s_eCheckPointPositions[blkRef.Name] = blkRef.Position;
            }
            finally
            {
                Monitor.Exit(syncObj);
            }
        }

        public static string GetCacheECheckPositionStr(string name)
        {
            object syncObj = DwgLocker.GetGlobalLocker();
            Monitor.Enter(syncObj);
            try
            {
                // An unknown name gives an empty string, which IsECheckPositionChanged treats as
                // moved.
                if (s_eCheckPointPositions.ContainsKey(name))
                {
                    var pos = s_eCheckPointPositions[name];
                    return pos.ToString();
                }
                return string.Empty;
            }
            finally
            {
                Monitor.Exit(syncObj);
            }
        }

        /// <summary>
        /// 获取布局名称
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="objectId"></param>
        public static string GetSpaceName(string dwgFilePath, long objectId)
        {
            // Converts the long back into an ObjectId and delegates to the ObjectId overload.
            var objId = DwgHelper.GetObjectId(objectId);
            return GetSpaceName(dwgFilePath, objId);
        }

        /// <summary>
        /// 获取布局名称
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="objectId"></param>
        public static string GetSpaceName(string dwgFilePath, ObjectId objectId)
        {
            var doc = DwgHelper.GetArxDocument(dwgFilePath);
            if (doc == null)
            {
                return null;
            }

            using (var dLocker = new DwgLocker(doc))
            {
                using (var trans = new DwgTransaction(doc.Database, dLocker))
                {
                    try
                    {
                        // Null when the document is missing, the id is not an entity, or the
                        // entity's BlockId matches no layout's block record.
                        var entity = trans.GetObject(objectId, OpenMode.ForRead) as Entity;
                        if (entity == null)
                        {
                            return null;
                        }
                        var layouts = (DBDictionary)trans.GetObject(doc.Database.LayoutDictionaryId, OpenMode.ForRead);
                        foreach (var entry in layouts)
                        {
                            var layout = (Layout)trans.GetObject(entry.Value, OpenMode.ForRead);
                            if (layout.BlockTableRecordId == entity.BlockId)
                            {
                                return entry.Key;
                            }
                        }
                    }
                    finally
                    {
                        trans.Commit();
                    }
                }
            }
            return null;
        }

        public static string UploadAffixs(string actionText)
        {
            // Each selected file is uploaded separately with its own progress display; files whose
            // upload fails are left out.
            var affixids = new List<string>();
            using (var openDialog = new OpenFileDialog())
            {
                openDialog.Multiselect = true;
                openDialog.Title = "请选择本地材料文件";
                if (openDialog.ShowDialog() == DialogResult.OK && openDialog.FileNames != null && openDialog.FileNames.Length > 0)
                {
                    string fileid_ver = null;
                    string proj_id = "截屏";
                    var bf = new BIMFile(actionText);
                    foreach (var filePath in openDialog.FileNames)
                    {
                        using (var progress = new Progress(bf.UploadStep, "上传附件" + Path.GetFileName(filePath) + "..."))
                        {
                            string affixid = null;
                            // affixid is filled through ref for each file; the version id is
                            // overwritten per file and not returned.
                            bool ipload_ret = bf.Upload3(progress, filePath, proj_id, ref affixid, ref fileid_ver);
                            if (ipload_ret)
                            {
                                affixids.Add(affixid);
                            }
                        }
                    }
                }
            }
            // The ids are joined with DataUtility.Join's default separator; a cancelled dialog
            // joins an empty list.
            return DataUtility.Join(affixids);
        }

        /// <summary>
        /// 是否是"通过"类型（包括不通过）
        /// </summary>
        /// <param name="checkText"></param>
        /// <returns></returns>
        public static bool IsPassECheckPoint(string checkText)
        {
            // Exactly "没问题" or "通过" count as pass texts; any extra character makes it a normal
            // note.
            return string.Equals(checkText, "没问题") || string.Equals(checkText, "通过");
        }

        public static double CheckTextWidth(string checkText, double textWidth, double textHeight)
        {
            // Empty text returns 0 whatever the given width.
            if (string.IsNullOrEmpty(checkText))
            {
                return 0;
            }

            // Width cap is two text heights per character; e.g. 5 characters at height 2.5 give
            // 25, and a width above 50 is cut to 25.
            double cw = checkText.Length * (textHeight * 2);
            // A zero height makes cw zero: a positive width then divides to infinity and is set to
            // 0, while a zero width gives NaN and stays 0.
            if (textWidth / cw > 2)
            {
                textWidth = cw;
            }
            return textWidth;
        }

        public static bool ZoomECheckPoint(DataRow echeckRow)
        {
            // Needs the location JSON with the capitalised PlacePointsStr key; the lower-case
            // placePoints_str form fails the Contains test and returns false.
            string location = echeckRow["location"].ToString();
            if (!string.IsNullOrEmpty(location) && location.Contains("PlacePointsStr"))
            {
                var data = JsonUtil.DeserializeObject<Dictionary<string, object>>(location);
                string textPoint_str = data.ContainsKey("TextPointStr") ? data["TextPointStr"].ToString() : null;
                string placePoints_str = data.ContainsKey("PlacePointsStr") && data["PlacePointsStr"] != null ? data["PlacePointsStr"].ToString() : null;

                if (string.IsNullOrEmpty(textPoint_str) || string.IsNullOrEmpty(placePoints_str))
                {
                    return false;
                }

                var places = GetPlacePoints(placePoints_str);
                // Not null here, because its string was checked as non-empty above; a malformed
                // string still throws in GetPoint.
                var textPoint = GetPoint(textPoint_str);
                double minx = double.MaxValue;
                double miny = double.MaxValue;
                double maxx = double.MinValue;
                double maxy = double.MinValue;

                foreach (var placePoese in places)
                {
                    minx = Math.Min(minx, placePoese.Point1[0]);
                    minx = Math.Min(minx, placePoese.Point2[0]);
                    // The text point is folded in on every place pass; with no places the bounds
                    // stay at the double extremes.
                    minx = Math.Min(minx, textPoint[0]);
                    miny = Math.Min(miny, placePoese.Point1[1]);
                    miny = Math.Min(miny, placePoese.Point2[1]);
                    miny = Math.Min(miny, textPoint[1]);
                    maxx = Math.Max(maxx, placePoese.Point1[0]);
                    maxx = Math.Max(maxx, placePoese.Point2[0]);
                    maxx = Math.Max(maxx, textPoint[0]);
                    maxy = Math.Max(maxy, placePoese.Point1[1]);
                    maxy = Math.Max(maxy, placePoese.Point2[1]);
                    maxy = Math.Max(maxy, textPoint[1]);
                }
                // With a single point the span is zero and the window collapses to that point.
                double xv = Math.Abs(maxx - minx);
                double yv = Math.Abs(maxy - miny);
                // The view is widened by half the marks' span on every side; e.g. a span of 100 by
                // 40 zooms to 200 by 80.
                CadUtility.ZoomWindow(new double[] { minx - xv * 0.5, miny - yv * 0.5, 0 }, new double[] { maxx + xv * 0.5, maxy + yv * 0.5, 0 });
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// 提交时收集的校审层实体信息
        /// </summary>
        private sealed class CopyEntityLock
        {
            /// <summary>
            /// The user's live check layer name, used with Contains and exact comparisons in
            /// CreateSubmitFiles.
            /// </summary>
            public string currentCheckLayer;
            /// <summary>
            /// Entities on exactly the live check layer; they are moved onto the timestamped copy
            /// layer before files are built.
            /// </summary>
            public List<ObjectId> currentLayerEntityIds;
            /// <summary>
            /// Layer name to layout name to the ids cloned into that layer's submit file.
            /// </summary>
            public Dictionary<string, Dictionary<string, ObjectIdCollection>> layer_space_copy_entities;
            /// <summary>
            /// Layer name to mark names; these lists become the values of the returned map keyed by
            /// file path.
            /// </summary>
            public Dictionary<string, List<string>> submitLayerPointNames;
            /// <summary>
            /// Layer name to block references, compared with server rows in IsSubmitingEntityLayer.
            /// </summary>
            public Dictionary<string, List<BlockReference>> submitLayerPointsEntitys;
            /// <summary>
            /// Rows for marks on the live layer only, sent through CheckAndSubmitECheckRows.
            /// </summary>
            public DataTable dwgCheckPoints;
            /// <summary>
            /// Names of the rows kept, filled by AddECheckPointRow.
            /// </summary>
            public List<string> exists_block_names;
        }
    }
}
