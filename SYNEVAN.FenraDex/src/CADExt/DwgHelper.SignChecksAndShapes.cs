/*
 * Checks whether a file may be used for a sign or countersign submission and builds simple 2D
 * AutoCAD entities. It also finds the outermost enclosing block or polyline, reads rotation values
 * from data rows, tests UCS against WCS, screens drawings for readability, checks the IsEmr flag
 * and looks up layouts. CheckSignDwgFile runs its checks in a fixed order and stops at the first
 * failure, reporting it through BIMHelper.ShowMessage. The readability check stores each accepted
 * path in the shared set hse, so later calls for that path return early. The shape builders only
 * construct entities; adding them to a drawing is left to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// Dwg文件处理助手类
    /// </summary>
    public static partial class DwgHelper
    {
        #region 签证相关。

        /// <summary>
        /// 判断是否满足签证条件
        /// </summary>
        /// <param name="signType">签证类型：签证=1；会签=2</param>
        /// <param name="dwgFilePath">图形文件路径</param>
        /// <returns></returns>
        public static bool CheckSignDwgFile(int signType, string dwgFilePath)
        {
            //签证二字。
            string text = (signType == 1 ? "签证" : "会签");
            // Every failure message in this method starts with this prefix. Any signType other
            // than 1 gets the countersign wording.
            string txt = text + "条件不符合要求：";
            // The extension is compared case-insensitively, so ".DWG" counts as a drawing. Every
            // other extension, such as ".png", is handled as an image.
            string ext = Path.GetExtension(dwgFilePath);
            if (!string.Equals(ext, ".dwg", StringComparison.OrdinalIgnoreCase))
            {
                //会签时只能选择dwg文件。
                if (signType == 2)
                {
                    // For a countersign (2), a non-dwg path passes without any size or image
                    // checks. Other non-1 values still go through the image checks below.
                    return true;
                }

                //图片不大于50KB
                int maxSize = 50 * 1024;

                // The try covers the size check and the image load. A missing file or one that is
                // not an image is logged, reported as damaged, and returns false.
                try
                {
                    //排除超小的。
                    float minRatio = 1.5f;
                    // The width/height ratio must lie within 1.5 to 5 inclusive. For example,
                    // 300x100 gives 3.0 and passes; 100x100 gives 1.0 and fails.
                    float maxRatio = 5f;
                    // The limit is 51200 bytes: a file of exactly 51200 bytes passes, one of 51201
                    // fails.
                    if (new FileInfo(dwgFilePath).Length > maxSize)
                    {
                        BIMHelper.ShowMessage(txt + "图片文件大小不能超过" + (maxSize / 1024) + "KB。");
                        return false;
                    }
                    //创建图像文件的Image对象
                    float ratioPic;
                    // The using block disposes the Image, releasing the file before the method
                    // returns.
                    using (System.Drawing.Image img = System.Drawing.Image.FromFile(dwgFilePath))
                    {
                        // Multiplying by 1.0f forces float division. Integer division would turn
                        // 250/100 into 2 instead of 2.5.
                        ratioPic = 1.0f * img.Width / img.Height;
                    }
                    if (ratioPic < minRatio || ratioPic > maxRatio)
                    {
                        BIMHelper.ShowMessage(txt + "图片尺寸宽高比不能小于：" + minRatio + "或大于：" + maxRatio + "，当前比值： " + ratioPic);
                        return false;
                    }
                }
                catch (System.Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage(txt + "图片文件错误或图片文件已损坏。");
                    return false;
                }

                return true;
            }

            //检查版本为2007及以下。
            string ver = GetDwgFileVersion(dwgFilePath);
            // Version codes are compared as strings, so "AC1024" sorts after "AC1021" and is
            // rejected, while "AC1015" passes. A null version sorts before any string and is not
            // rejected here.
            var comVer = string.Compare(ver, "AC1021");
            if (comVer > 0)
            {
                BIMHelper.ShowMessage(txt + "dwg图形版本不能高于2007");
                return false;
            }

            //2.检查公共方法读取是否文件损坏。
            if (!CheckReadDwgFile(dwgFilePath, true))
            {
                // With showMsg true, CheckReadDwgFile shows its own message, so none is added
                // here.
                return false;
            }

            //3.检查图纸是否为正西坐标系。
            //以下方法会打开数据库对象占用DWG文件。
            //所以放在最后检查。
            //同时开打文件过多可能造成死机情况。
            if (!CheckIsWCS(dwgFilePath))
            {
                BIMHelper.ShowMessage(txt + "dwg图形必须使用正西坐标系，并去除ucs。");
                return false;
            }

            //4.图纸只能有一个图层=【图签】
            var layerNames = GetLayerNames(dwgFilePath);
            // Fails if the list has more than one name or lacks "图签". A drawing whose only layer
            // is "图签" passes.
            if (layerNames.Count > 1 || !layerNames.Contains("图签"))
            {
                BIMHelper.ShowMessage(txt + "dwg文件只能有1个名称为【图签】的图层。");
                return false;
            }

            //5.图纸空间只能有1个BLOCK。
            var layerBlocks = GetLayerEntitys(dwgFilePath, "图签");
            // More than one entity on the "图签" layer fails; zero or one entity passes.
            if (layerBlocks.Count > 1)
            {
                BIMHelper.ShowMessage(txt + "【图签】图层内不能绘制任何内容。");
                return false;
            }

            //6.更新开口。
            UpdateSignHatch(dwgFilePath, true);

            // The block table is read after UpdateSignHatch has run on the file.
            System.Data.DataTable blocks = BlockHelper.GetBlockReferences(dwgFilePath);

            //7.验证签名block。
            if (blocks.Rows.Count == 1)
            {
                string error_message = null;
                // The block row is validated only when exactly one block reference exists; zero or
                // several rows skip this step. signType 1 maps to isSignFile = true.
                if (!CheckSignBlockRow(txt, blocks, signType == 1, out error_message))
                {
                    BIMHelper.ShowMessage(txt + error_message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 检查签名块格式是否符合要求。
        /// </summary>
        /// <param name="blockText"></param>
        /// <param name="isSignFile">true=签证文件；false=会签文件。</param>
        /// <param name="dtRecords"></param>
        /// <param name="error_message"></param>
        /// <returns></returns>
        public static bool CheckSignBlockRow(string blockText, System.Data.DataTable dtRecords, bool isSignFile, out string error_message)
        {
            // error_message stays null on success. Only Rows[0] is read, so the table must have at
            // least one row; CheckSignDwgFile calls this only with exactly one.
            error_message = null;

            #region 部件块

            // Unboxing with (long) needs the column to hold a boxed long. Any other type, or
            // DBNull, throws InvalidCastException. The value must be exactly 1 to pass.
            long overkill = (long)dtRecords.Rows[0]["overkill"];
            if (overkill != 1)
            {
                error_message = blockText + "包含交叉图形";
                return false;
            }

            #endregion

            #region 部件块

            // jj must be 0; any other value fails with the "not exploded" message.
            long jj = (long)dtRecords.Rows[0]["jj"];
            if (jj != 0)
            {
                //这是签名块。
                error_message = blockText + "所有部件未炸开。";
                return false;
            }

            #endregion

            #region 签名块

            //从dyname取得错误。
            Point3d pt_pos = (Point3d)dtRecords.Rows[0]["all_pos"];
            // The origin check applies only to countersign files. Sign files accept any position.
            // Z is never checked, and X and Y are compared exactly, so 0.0001 fails.
            if (!isSignFile)
            {
                if (pt_pos.X != 0 || pt_pos.Y != 0)
                {
                    error_message = blockText + "必须放置在坐标原点上。";
                    return false;
                }
            }

            #endregion

            return true;
        }

        #endregion

        #region 二维制图
        /// <summary>
        /// 生成椭圆的方法
        /// </summary>
        /// <param name="pt1">椭圆起点</param>
        /// <param name="pt2">椭圆终点</param>
        /// <returns>返回DBObject</returns>
        public static Ellipse CreateEllipse(Point3d pt1, Point3d pt2)
        {
            //实例化椭圆实体对象
            Ellipse ellipse = new Ellipse();
            //创建X，Y的增量的变量
            double deltaX = 0.0;
            // The spans are absolute differences, so the order of the two corner points does not
            // matter.
            double deltaY = 0.0;

            deltaX = Math.Abs(pt1.X - pt2.X);
            deltaY = Math.Abs(pt1.Y - pt2.Y);

            Point3d centerPt = GetCenterPoint(pt1, pt2);
            // The major axis lies along the larger span with half its length, and the radius ratio
            // is smaller span over larger, so it stays at or below 1. Example: (0,0) and (10,4)
            // give major vector (5,0,0) and ratio 0.4. The points must differ in X or Y, because
            // the ratio divides by the larger span.
            if (deltaX >= deltaY)
            {
                //当宽度大于高度时
                ellipse.Set(centerPt,
                                Vector3d.ZAxis,
                                new Vector3d(deltaX / 2d, 0, 0),
                                deltaY / deltaX,
                                0, 2 * Math.PI);
            }
            else
            {
                //当高度大于宽度时
                ellipse.Set(centerPt,
                                Vector3d.ZAxis,
                                new Vector3d(0, deltaY / 2d, 0),
                                deltaX / deltaY,
                                0, 2 * Math.PI);
            }
            //把椭圆返回
            return ellipse;
        }

        /// <summary>
        /// 生成圆的方法
        /// </summary>
        /// <param name="pt1">圆的起点</param>
        /// <param name="pt2">圆的终点</param>
        /// <returns>返回dbObject</returns>
        public static Circle CreateCircle(Point3d pt1, Point3d pt2)
        {
            //实例化圆对象
            Circle circle = new Circle();
            //获取矩形区域的中心点
            var centerPoint = GetCenterPoint(pt1, pt2);

            //设置圆心,半径
            circle.Center = centerPoint;
            // The two points are taken as ends of a diameter, so the radius is half their
            // distance. For example, (0,0) and (6,8) are 10 apart, giving radius 5.
            circle.Radius = pt1.DistanceTo(pt2) / 2d;

            //把圆对象返回
            return circle;
        }

        /// <summary>
        /// 创建一个多线段
        /// </summary>
        /// <param name="pts">点位置图合</param>
        /// <returns>返回一个多线段</returns>
        public static Polyline CreatePolyline(Point2dCollection pts)
        {
            // A bulge of 0 makes every segment straight.
            return CreatePolyline(pts, 0);
        }

        /// <summary>
        /// 创建一个多线段
        /// </summary>
        /// <param name="pts">点位置图合</param>
        /// <param name="bulge">多线段的凸度</param>
        /// <returns>返回一个多线段</returns>
        public static Polyline CreatePolyline(Point2dCollection pts, double bulge)
        {
            //创建多线段对象
            Polyline polyline = new Polyline();

            //在多线段对象上添加节点
            for (int i = 0; i < pts.Count; i++)
            {
                // Every vertex gets the same bulge, with zero start and end widths. The index i
                // appends vertices in collection order. The last vertex's bulge only shapes a
                // segment once the polyline is closed.
                polyline.AddVertexAt(i, pts[i], bulge, 0, 0);
            }

            //把多线段返回
            return polyline;
        }

        /// <summary>
        /// 创建一个多线段
        /// </summary>
        /// <param name="pts">点位置数组</param>
        /// <returns>返回一个多线段</returns>
        public static Polyline CreatePolyline(Point3dCollection pts)
        {
            // Straight segments, like the 2D overload.
            return CreatePolyline(pts, 0);
        }

        /// <summary>
        /// 创建一个多线段
        /// </summary>
        /// <param name="pts">点位置数组</param>
        /// <param name="bulge">多线段的凸度</param>
        /// <returns>返回一个多线段</returns>
        public static Polyline CreatePolyline(Point3dCollection pts, double bulge)
        {
            //创建多线段对象
            Polyline polyline = new Polyline();

            //在多线段对象上添加节点
            for (int i = 0; i < pts.Count; i++)
            {
                // Z is dropped; each point is projected onto the XY plane.
                polyline.AddVertexAt(i, new Point2d(pts[i].X, pts[i].Y), bulge, 0, 0);
            }

            //把多线段返回
            return polyline;
        }

        /// <summary>
        /// 生成矩形的方法
        /// </summary>
        /// <param name="pt1">矩形起点</param>
        /// <param name="pt2">矩形终点</param>
        /// <returns>返回一个多线段矩形</returns>
        public static Polyline CreateRectangle(Point3d pt1, Point3d pt2)
        {
            //创建一个四点二维的集合
            double minX = Math.Min(pt1.X, pt2.X);
            // Normalising to min/max lets any two opposite corners, in any order, define the same
            // rectangle.
            double maxX = Math.Max(pt1.X, pt2.X);
            double minY = Math.Min(pt1.Y, pt2.Y);
            double maxY = Math.Max(pt1.Y, pt2.Y);

            Point2dCollection ptCollection = new Point2dCollection();
            // Vertices run lower-left, upper-left, upper-right, lower-right, which is clockwise.
            ptCollection.Add(new Point2d(minX, minY));
            ptCollection.Add(new Point2d(minX, maxY));
            ptCollection.Add(new Point2d(maxX, maxY));
            ptCollection.Add(new Point2d(maxX, minY));

            //用上面创建的二维点集合生成多线段
            Polyline pline = CreatePolyline(ptCollection);

            //设置为闭合多段线
            pline.Closed = true;
            // Closed adds the fourth edge from lower-right back to lower-left.
            return pline;
        }


        /// <summary>
        /// 生成闪电墙。
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="arcCount"></param>
        /// <returns></returns>
        public static Polyline CreatePolylineArcs(Point3d pt1, Point3d pt2, int arcCount)
        {
            // A negative bulge makes each segment arc clockwise. A magnitude of 0.6 is tan of a
            // quarter of the included angle, about 124 degrees per arc.
            const double bulge = -0.6;
            // The corners are normalised so pt1 becomes lower-left and pt2 upper-right. Their Z
            // values are carried along but never reach the 2D points.
            var w1 = Math.Abs(pt2.X - pt1.X);
            var w2 = Math.Abs(pt2.Y - pt1.Y);
            var lowerLeft = new Point3d(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y), pt1.Z);
            pt2 = new Point3d(Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y), pt2.Z);
            pt1 = lowerLeft;
            // The step is the shorter side divided by arcCount. For example, 100x20 with arcCount
            // 4 gives a step of 5. arcCount must be positive for this to be a finite positive
            // step.
            var arcLen = Math.Min(w1, w2) / arcCount;
            // If either side is under 1, that side is not drawn, so the step comes from the longer
            // side instead. For example, 100x0.5 with arcCount 4 gives a step of 25.
            if (w1 < 1 || w2 < 1)
            {
                arcLen = Math.Max(w1, w2) / arcCount;
            }

            // A negative step can only come from a negative arcCount; it is reset to 1.
            if (arcLen < 0)
            {
                arcLen = 1;
            }

            Point2dCollection ptCollection = new Point2dCollection();

            //左垂直边，不大于1不绘制，否则影响下条边绘制。
            if (w2 > 1)
            {
                // The loop runs ceil(w2/step) times, starting at the corner and stopping before
                // the next one, whose first point the next edge supplies. With w2 20 and step 5,
                // it adds y offsets 0, 5, 10 and 15. For 100x20 with step 5, the four edges give
                // 4+20+4+20 = 48 vertices.
                for (int j = 0; j < w2 / arcLen; j++)
                {
                    ptCollection.Add(new Point2d(pt1.X, pt1.Y + arcLen * j)); // 左垂直边
                }
            }

            if (w1 > 1)
            {
                //上水平边从左开始绘制
                for (int i = 0; i < w1 / arcLen; i++)
                {
                    // The top edge starts at the upper-left corner (pt1.X, pt2.Y). When w1 is not
                    // a multiple of the step, the last arc is shorter: with w1 12 and step 5,
                    // points fall at 0, 5 and 10, and the final arc spans 2.
                    ptCollection.Add(new Point2d(pt1.X + arcLen * i, pt2.Y)); // 上水平边（左→右）
                }
            }

            if (w2 > 1)
            {
                for (int j = 0; j < w2 / arcLen; j++)
                {
                    // The right edge runs downward from the upper-right corner.
                    ptCollection.Add(new Point2d(pt2.X, pt2.Y - arcLen * j));//右垂直边
                }
            }

            if (w1 > 1)
            {
                for (int i = 0; i < w1 / arcLen; i++)
                {
                    // The bottom edge runs leftward from the lower-right corner; closing the
                    // polyline returns it to the lower-left start.
                    ptCollection.Add(new Point2d(pt2.X - arcLen * i, pt1.Y));// 下水平边（右→左）
                }
            }

            //用上面创建的二维点集合生成多线段
            Polyline pline = CreatePolyline(ptCollection, bulge);

            //设置为闭合多段线
            pline.Closed = true;
            return pline;
        }

        /// <summary>
        /// 创建凸弧多线段
        /// </summary>
        /// <param name="polyline">多线段</param>
        /// <param name="startPoint">起点</param>
        /// <param name="pointOnArc">圆弧通过的点</param>
        /// <param name="endPoint">终点</param>
        public static void CreatePolylineArc(Polyline polyline, Point2d startPoint, Point2d pointOnArc, Point2d endPoint)
        {
            // Each bulge comes from the angle its chord subtends at the third point, so the two
            // segments follow the circle through all three points.
            Vector2d toMid = startPoint.GetVectorTo(pointOnArc);
            Vector2d toEnd = startPoint.GetVectorTo(endPoint);
            // The sign is the Z of the cross product of start→mid and start→end. A negative value
            // means the three points turn clockwise, so both bulges are negative.
            double sign = (toMid.X * toEnd.Y - toMid.Y * toEnd.X) < 0 ? -1 : 1;
            // Example with start (1,0), mid (0,1), end (-1,0): the angle at end between start and
            // mid is 45 degrees, giving bulge tan(22.5°) ≈ 0.414, which is tan(90°/4) for the
            // quarter-circle from start to mid.
            double bulge1 = sign * Math.Tan(endPoint.GetVectorTo(startPoint).GetAngleTo(endPoint.GetVectorTo(pointOnArc)) / 2);
            double bulge2 = sign * Math.Tan(toMid.GetAngleTo(toEnd) / 2);
            // Vertices are appended after any existing ones, so calls can be chained. endPoint
            // gets bulge 0, so whatever follows it is joined by a straight segment.
            polyline.AddVertexAt(polyline.NumberOfVertices, startPoint, bulge1, 0, 0);
            polyline.AddVertexAt(polyline.NumberOfVertices, pointOnArc, bulge2, 0, 0);
            polyline.AddVertexAt(polyline.NumberOfVertices, endPoint, 0, 0, 0);
        }

        /// <summary>
        /// 更新视图。
        /// </summary>
        /// <param name="dwgfile"></param>
        public static void UpdateView(string dwgfile)
        {
            // The document is looked up only as a gate; a path with no matching document returns
            // without redrawing.
            var doc = GetArxDocument(dwgfile);
            if (doc == null)
            {
                return;
            }

            // This refreshes the application screen as a whole, not only the document found above.
            Autodesk.AutoCAD.ApplicationServices.Application.UpdateScreen();
        }

        /// <summary>
        /// 生成弧
        /// </summary>
        /// <param name="startPoint">起点</param>
        /// <param name="centerPoint">圆心点</param>
        /// <param name="endPoint">总点</param>
        /// <returns></returns>
        public static Arc CreateArc(Point3d startPoint, Point3d centerPoint, Point3d endPoint)
        {
            Arc arc = new Arc();
            arc.Center = centerPoint;
            // The radius comes from startPoint alone. endPoint supplies only a direction; its
            // distance from the centre is ignored.
            arc.Radius = centerPoint.DistanceTo(startPoint);
            Vector2d pt1 = new Vector2d(startPoint.X - centerPoint.X, startPoint.Y - centerPoint.Y);
            Vector2d pt2 = new Vector2d(endPoint.X - centerPoint.X, endPoint.Y - centerPoint.Y);
            // Both angles are measured in the XY plane from the positive X axis, and an Arc runs
            // counterclockwise from start to end. With centre at the origin, start (1,0) and end
            // (0,1) give a quarter arc; swapping them gives three quarters.
            arc.StartAngle = pt1.Angle;
            arc.EndAngle = pt2.Angle;

            return arc;
        }
        #endregion

        #region 图纸相关
        /// <summary>
        /// 获取DBObject的ObjectId
        /// </summary>
        /// <param name="dbObj"></param>
        /// <returns></returns>
        public static long GetObjectId(DBObject dbObj)
        {
            if (dbObj == null)
            {
                // Null input gives -1.
                return -1;
            }
            return dbObj.ObjectId.OldId;
        }

        /// <summary>
        /// 获取包含指定图形的最外层的块引用。
        /// 如果指定的图形没有被最外层块引用包含，则返回null
        /// </summary>
        /// <param name="blocklist">块引用的集合</param>
        /// <param name="innerEntity">被包含的实体</param>
        /// <returns>块引用</returns>
        public static BlockReference GetOuterBlockReference(System.Data.DataTable blocklist, Entity innerEntity)
        {
            // The lock is keyed on the entity, so this search is serialised with other code
            // locking on the same key.
            lock (DwgLocker.GetGlobalLocker(innerEntity))
            {
                BlockReference result = null;
                Extents3d entityExtent = GetExtents3d(innerEntity);

                // passedInner becomes true once the loop reaches innerEntity. After that point,
                // blocks with exactly the same extents no longer count as containing it, so the
                // earlier row of an equal-extent pair wins.
                bool passedInner = false;
                foreach (DataRow dr in blocklist.Rows)
                {
                    try
                    {

                        // The as cast yields null when the cell does not hold a BlockReference.
                        BlockReference blockRef = dr["block"] as BlockReference;

                        // This is a reference comparison; the inner entity itself is skipped.
                        if (blockRef == innerEntity)
                        {
                            passedInner = true;
                            continue;
                        }

                        Extents3d blockExt = GetExtents3d(blockRef);

                        // The first containing row in table order is taken, not the tightest fit.
                        if (ContainsExtents(blockExt, entityExtent) &&
                            !(passedInner && blockExt.MinPoint == entityExtent.MinPoint && blockExt.MaxPoint == entityExtent.MaxPoint))
                        {
                            result = blockRef;
                            break;
                        }

                    }
                    catch (System.Exception error)
                    {

                        // A row whose extents cannot be read is logged and skipped, and the search
                        // continues.
                        Log.Write(error);
                    }
                }

                if (result != null)
                {
                    // The search climbs outward, one containing block per level, until none
                    // contains the current one. Of two blocks with identical extents, only the
                    // earlier one in the list counts as containing the later one.
                    BlockReference outerbr = GetOuterBlockReference(blocklist, result);
                    if (outerbr != null)
                    {
                        result = outerbr;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// 获取包含指定图形的外面最外层的PolyLine。
        /// </summary>
        /// <param name="closedlines">闭合多线段的集合</param>
        /// <param name="innerEntity">被包含的实体</param>
        /// <returns>多线段</returns>
        public static Polyline GetOuterPolyline(List<Polyline> closedlines, Entity innerEntity)
        {
            // This applies the same search rules as GetOuterBlockReference to a list of polylines.
            // Here there is no try/catch, so an exception from reading extents propagates to the
            // caller.
            lock (DwgLocker.GetGlobalLocker(innerEntity))
            {
                Polyline result = null;
                Extents3d entityExtent = GetExtents3d(innerEntity);

                bool passedInner = false;
                foreach (Polyline closedline in closedlines)
                {
                    if (closedline == innerEntity)
                    {
                        passedInner = true;
                        continue;
                    }

                    Extents3d blockExt = GetExtents3d(closedline);

                    // Equal-extent polylines follow the same rule: only one listed earlier than
                    // the current one counts as containing it, so the recursion ends.
                    if (ContainsExtents(blockExt, entityExtent) &&
                        !(passedInner && blockExt.MinPoint == entityExtent.MinPoint && blockExt.MaxPoint == entityExtent.MaxPoint))
                    {
                        result = closedline;
                        break;
                    }
                }

                if (result != null)
                {
                    Polyline outerbr = GetOuterPolyline(closedlines, result);
                    if (outerbr != null)
                    {
                        result = outerbr;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// 获取块的插入角度自定义属性值。
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static int GetRotateDefValue(DataRow dr)
        {
            int r = 0;
            // The "角度" column is optional; if it is missing or empty, the result is 0.
            if (dr.Table.Columns.Contains("角度") && dr["角度"].ToString().Length > 0)
            {
                // TryParse leaves r at 0 on failure, so text such as "45.5" yields 0.
                int.TryParse(dr["角度"].ToString(),out r);
            }
            return r;
        }

        /// <summary>
        /// 获取块的插入角度。
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static double GetRotateValue(DataRow dr)
        {
            double r;
            if (dr.Table.Columns.Contains("旋转") && dr["旋转"].ToString().Length > 0)
            {
                var angle = Convert.ToDouble(dr["旋转"].ToString());
                if (angle != 0)
                {
                    // When the magnitude is 90 or more, the value is rounded to an int
                    // (Convert.ToInt32 rounds halves to even, so 90.5 becomes 90) and passed to
                    // GetRotatePI. Smaller values are returned as read.
                    if (Math.Abs(angle) >= 90)
                    {
                        r = GetRotatePI(Convert.ToInt32(angle));
                    }
                    else
                    {
                        r = angle;
                    }
                }
                else
                {
                    r = 0;
                }
            }
            else
            {
                r = 0;
            }
            return r;
        }

        /// <summary>
        /// 获取文字的插入角度。
        /// </summary>
        /// <param name="txtEntity"></param>
        /// <returns></returns>
        public static double GetTextRotation(Entity txtEntity)
        {
            double s = 0;
            MText mt = txtEntity as MText;
            DBText dbt = txtEntity as DBText;
            // MText and DBText are separate types, so at most one branch applies. Any other entity
            // gives 0.
            if (mt != null)
            {
                s = mt.Rotation;
            }
            if (dbt != null)
            {
                s = dbt.Rotation;
            }
            return s;
        }

        /// <summary>
        /// 检测图形的坐标类型。
        /// 是否UCS坐标系。
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static bool CheckIsUCS(string dwgFilePath)
        {
            // This is a plain negation, so a path that is not a dwg file, for which CheckIsWCS
            // returns false, reports true here.
            return !CheckIsWCS(dwgFilePath);
        }

        /// <summary>
        /// 检测图形的坐标类型。
        /// 是否UCS坐标系。
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool CheckIsUCS(Database db)
        {
            return !CheckIsWCS(db);
        }

        /// <summary>
        /// 是否WCS坐标系。
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static bool CheckIsWCS(string dwgFilePath)
        {
            // result starts true, so if no database is obtained, the drawing counts as WCS.
            bool result = true;
            var openMode = false;
            if (!IsDWGFile(dwgFilePath))
            {
                return false;
            }
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                // The database is disposed only when openMode comes back true; otherwise it is
                // left open.
                Database db = GetDatabase(dwgFilePath, out openMode, false);
                if (db != null)
                {
                    result = CheckIsWCS(db);
                    if (openMode)
                    {
                        db.Dispose();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 检查是否为WCS。
        /// </summary>
        public static bool CheckIsWCS(Database db)
        {
            bool result = true;
            if (db != null)
            {
                using (DwgLocker locker = new DwgLocker(db.Filename))
                {
                    using (DwgTransaction trans = new DwgTransaction(db, locker))
                    {
                        try
                        {
                            // A null current space leaves br null, which selects the model-space
                            // branch.
                            BlockTableRecord br = db.CurrentSpaceId.IsNull ? null : trans.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                            // When the current space is a paper-space block, the paper-space UCS
                            // values (Pucs*) are checked; otherwise the model-space ones (Ucs*).
                            // In both cases the origin and the X and Y directions are compared,
                            // but Z is not.
                            if (br != null && !string.IsNullOrEmpty(br.Name) &&
                                br.Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase))
                            {
                                if (CheckIsWCSOrigin(db.Pucsorg) && CheckIsWCSDir(db.Pucsxdir, 1) && CheckIsWCSDir(db.Pucsydir, 2))
                                {
                                    result = true;
                                }
                                else
                                {
                                    result = false;
                                }
                            }
                            else
                            {
                                if (CheckIsWCSOrigin(db.Ucsorg) && CheckIsWCSDir(db.Ucsxdir, 1) && CheckIsWCSDir(db.Ucsydir, 2))
                                {
                                    result = true;
                                }
                                else
                                {
                                    result = false;
                                }
                            }

                        }
                        finally
                        {
                            // The transaction is committed in finally even when a check throws;
                            // the exception still propagates.
                            trans.Commit();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 检查原点是否0,0,0
        /// </summary>
        public static bool CheckIsWCSOrigin(Point3d p)
        {
            // The comparison is exact with no tolerance, so an origin of (1e-12,0,0) fails.
            return p.X == 0 && p.Y == 0 && p.Z == 0;
        }

        /// <summary>
        /// 检查方向向量是否为对应坐标轴的单位向量。
        /// </summary>
        /// <param name="p"></param>
        /// <param name="type">1=X,2=Y,3=Z</param>
        /// <returns></returns>
        public static bool CheckIsWCSDir(Vector3d p, int type)
        {
            if (type == 1)
            {
                // The components must match exactly, so a direction such as (0.9999999999,0,0)
                // fails. A type outside 1–3 returns false.
                return p.X == 1 && p.Y == 0 && p.Z == 0;
            }
            else if (type == 2)
            {
                return p.X == 0 && p.Y == 1 && p.Z == 0;
            }
            else if (type == 3)
            {
                return p.X == 0 && p.Y == 0 && p.Z == 1;
            }
            return false;
        }

        /// <summary>
        /// 检测文件能否被打开，并读取数据是否损坏。
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns>true ：可读取；false ：不存在、版本过高或异常。</returns>
        public static bool CheckReadDwgFile(string dwgFilePath)
        {
            // Same check with all messages suppressed.
            return CheckReadDwgFile(dwgFilePath, false);
        }

        /// <summary>
        /// 检测文件能否被打开，并读取数据是否损坏。
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns>true ：可读取；false ：不存在、版本过高或异常。</returns>
        public static bool CheckReadDwgFile(string dwgFilePath, bool showMsg)
        {
            try
            {
                // The lock is keyed on the path, serialising checks of the same file.
                lock (DwgLocker.GetGlobalLocker(dwgFilePath))
                {
                    // An already open document, or a path that is not a dwg file, passes without
                    // any existence or version check.
                    if (CadUtility.IsDocumentOpen(dwgFilePath) ||
                        !IsDWGFile(dwgFilePath))
                    {
                        return true;
                    }

                    //如果文件不存在直接返回。
                    if (!File.Exists(dwgFilePath))
                    {
                        if (showMsg)
                        {
                            BIMHelper.ShowMessage("文件不存在！");
                        }
                        return false;
                    }

                    // The lowercased path is the key into hse, so paths differing only in case
                    // share one entry.
                    string aa = dwgFilePath.ToLower();
                    // A path accepted earlier skips the version check entirely.
                    if (hse.Contains(aa))
                    {
                        return true;
                    }

                    string s1 = GetDwgFileVersion(dwgFilePath);
                    //版本不支持，则弹出提醒，不再打开图纸
                    if (!string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(CurrVersion))
                    {
                        // The check is skipped when either version string is empty. Otherwise a
                        // file whose version code sorts after CurrVersion is rejected.
                        if (string.Compare(s1, CurrVersion) > 0)
                        {
                            if (showMsg)
                            {
                                BIMHelper.ShowMessage("此图纸版本太高，请转换后再试！");
                            }
                            return false;
                        }
                    }

                    // Only accepted paths are stored; rejected files are checked again on every
                    // call.
                    hse.Add(aa);
                    return true;
                }
            }
            catch (System.Exception e)
            {
                Log.Write(e);
                if (showMsg)
                {
                    BIMHelper.ShowMessage("读取图纸出现异常，图纸数据可能已损坏或不支持此版本！");
                }
            }
            // Reached only after an exception.
            return false;
        }

        /// <summary>
        /// 检测图形是否为教育版图形。
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool CheckIsEducation(Database db)
        {
            return db.IsEmr;
        }
        /// <summary>
        /// 检测图形是否为教育版图形。
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static bool CheckIsEducation(string dwgFilePath,out bool isFileSharingViolation)
        {
            bool openMode = false;
            Database db = null;
            bool isEmr = false;
            try
            {
                // isFileSharingViolation is set by GetDatabase.
                db = GetDatabase(dwgFilePath, out openMode, false, out isFileSharingViolation);
                // A sharing violation yields false even when a database was returned.
                if (db != null && !isFileSharingViolation)
                {
                    isEmr = CheckIsEducation(db);
                }
            }
            finally
            {
                // The database is disposed only when openMode reports true, even if the check
                // above threw.
                if (openMode && db != null)
                {
                    db.Dispose();
                }
            }
            return isEmr;
        }

        /// <summary>
        /// 获取布局字典项。
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="spaceName"></param>
        /// <returns></returns>
        public static DBDictionaryEntry GetDBDictionaryEntry(Database db, DwgTransaction trans, string spaceName)
        {
            DBDictionaryEntry result;

            // The default value is what is returned when no layout key matches.
            result = default(DBDictionaryEntry);

            // The layout dictionary is opened read-only through the caller's transaction.
            DBDictionary dbDictionary = (DBDictionary)trans.GetObject(db.LayoutDictionaryId, OpenMode.ForRead);

            foreach (DBDictionaryEntry entry in dbDictionary)
            {
                // Names match case-insensitively, so "layout1" finds "Layout1". The first match
                // ends the search.
                if (string.Equals(entry.Key, spaceName, StringComparison.OrdinalIgnoreCase))
                {
                    result = entry;
                    break;
                }
            }
            return result;
        }
        #endregion

    }
}
