/*
 * Finds the MText or DBText entity that sits inside a locating box defined relative to a
 * title-block reference, and provides the geometry, object-opening, file-extension and layer
 * helpers that this search and its callers use. GetAcadMText runs _GetAcadMText up to twice, first
 * in world coordinates and then with the current UCS inverse applied. _GetAcadMText maps the
 * block-local box corners through the insertion point, the X scale and RotatePoint, then
 * normalizes them to min/max corners. GetCenterPointMText then filters candidate texts by size,
 * containment, block rotation and content, and keeps the one nearest the box center. If none
 * qualifies, it falls back to a crossing selection at that center. Most public methods take the
 * lock from DwgLocker.GetGlobalLocker, keyed by database or file path; C# locks are re-entrant, so
 * the nested calls on one thread do not block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop.Common;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// 通用统一处理cad方法
    /// </summary>
    public static partial class DwgHelper
    {
        /// <summary>
        /// 获取图框范围
        /// </summary>
        /// <returns></returns>
        public static bool GetPointFromDefine(DataRow dr, string fieldName, ref double[] beginDefinePoint, ref double[] endDefinePoint)
        {
            // Any failure here returns false and leaves both ref arrays unchanged. That covers a
            // missing column, fewer than five comma-separated parts, or a part that is not a
            // number.
            try
            {
                // The field is expected to hold one comma-separated string carrying both corners
                // of the frame.
                string defineName = dr[fieldName].ToString();
                if (string.IsNullOrEmpty(defineName))
                {
                    return false;
                }
                // After the Z-label texts are removed, parts 0 and 1 are read as the first X,Y and
                // parts 3 and 4 as the second; part 2 is skipped. For example, parts 30,80,_,10,20
                // give begin (10,20,0) and end (30,80,0).
                string[] s2 = defineName.Replace("Z 坐标: 0", "").Replace("Z 坐标:0", "").Replace("Z 坐标:0", "").Split(new[] { ',' });
                double minx = Math.Min(Convert.ToDouble(s2[0]), Convert.ToDouble(s2[3]));
                double maxx = Math.Max(Convert.ToDouble(s2[0]), Convert.ToDouble(s2[3]));
                double miny = Math.Min(Convert.ToDouble(s2[1]), Convert.ToDouble(s2[4]));
                double maxy = Math.Max(Convert.ToDouble(s2[1]), Convert.ToDouble(s2[4]));
                // Z is forced to 0 for both corners, whatever the field held.
                double minz = 0;
                double maxz = 0;
                beginDefinePoint = new double[] { minx, miny, minz };
                endDefinePoint = new double[] { maxx, maxy, maxz };
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取图框的中点
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public static double[] GetCenterPoint(double[] startPoint, double[] endPoint)
        {
            // The absolute lengths are added to startPoint, so the result is the midpoint only
            // when startPoint holds the smaller X and Y. For example, (0,0) and (10,4) give (5,2).
            double xlen = Math.Abs(endPoint[0] - startPoint[0]);
            double ylen = Math.Abs(endPoint[1] - startPoint[1]);

            double[] point = new double[3];
            // Copying keeps startPoint's Z in the result. startPoint must have at most three
            // items, or CopyTo throws.
            startPoint.CopyTo(point, 0);
            point[0] = startPoint[0] + xlen / 2;
            point[1] = startPoint[1] + ylen / 2;
            return point;
        }

        /// <summary>
        /// 获取图框的中点
        /// </summary>
        /// <param name="exts"></param>
        /// <returns></returns>
        public static Point3d GetCenterPoint(Extents3d exts)
        {
            // Extents3d.MinPoint is the lower corner, which meets the start-is-smaller
            // precondition of the array overload.
            return GetCenterPoint(exts.MinPoint, exts.MaxPoint);
        }

        /// <summary>
        /// 获取图框的中点
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public static Point3d GetCenterPoint(Point3d startPoint, Point3d endPoint)
        {
            // Point3d.ToArray yields three items, which satisfies the copy in the array overload.
            var point = GetCenterPoint(startPoint.ToArray(), endPoint.ToArray());
            return new Point3d(point);
        }

        /// <summary>
        /// 获取角度描述
        /// </summary>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public static string GetRotateText(double rotation)
        {
            // Only negative rotations get the prefix, and the rounded number keeps its own sign.
            // For example, π/2 yields "90度".
            bool isZhengFu = rotation < 0;
            // Converts radians to degrees before rounding to a whole number.
            double t = rotation * 180 / Math.PI;
            if (isZhengFu)
            {
                return "正-" + Math.Round(t) + "度";
            }
            return Math.Round(t) + "度";
        }

        /// <summary>
        /// 获取旋转角度的弧度值
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static double GetRotatePI(int angle)
        {
            // Only the four exact quarter-turn values are mapped. Any other input, including 360
            // or a negative angle, yields 0.
            double result = 0.0;
            switch (angle)
            {
                case 0:
                    result = 0.0;
                    break;
                case 90:
                    result = Math.PI / 2;
                    break;
                case 180:
                    result = Math.PI;
                    break;
                case 270:
                    result = Math.PI / 2 * 3;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 用于定位的图块中相对于指定图块的相应点
        /// </summary>
        /// <param name="block"></param>
        /// <param name="inputpoint"></param>
        /// <returns></returns>       
        public static double[] LocatePoint(BlockReference block, double[] inputpoint)
        {
            // Only the X scale factor is passed on, so a block with non-uniform scale is treated
            // as if Y were scaled by X too.
            double[] basePoint = new double[3];
            basePoint[0] = block.Position.X;
            basePoint[1] = block.Position.Y;
            basePoint[2] = block.Position.Z;
            return DwgHelper.LocatePoint(basePoint, inputpoint, block.ScaleFactors.X);
        }

        /// <summary>
        /// 用于定位的图块中相对于指定图块的相应点
        /// </summary>
        /// <param name="block"></param>
        /// <param name="inputpoint"></param>
        /// <returns></returns>
        public static double[] LocatePoint(AcadBlockReference block, double[] inputpoint)
        {
            // InsertionPoint is a COM variant and must actually be a double array for this cast to
            // produce a value.
            return DwgHelper.LocatePoint(block.InsertionPoint as double[], inputpoint, block.XScaleFactor);
        }

        /// <summary>
        /// 获取定位图块的点坐标
        /// </summary>
        public static double[] LocatePoint(double[] basepoint, double[] inputpoint, double scale)
        {
            // Only X and Y are offset; Z stays 0, and no rotation is applied here. For example,
            // base (100,200), input (5,-3) and scale 2 give (110,194,0).
            double[] point = new double[3];
            point[0] = basepoint[0] + inputpoint[0] * scale;
            point[1] = basepoint[1] + inputpoint[1] * scale;
            return point;
        }

        /// <summary>
        /// 获取定位框的两个点
        /// </summary>
        /// <returns></returns>
        public static void GetMinAndMaxPoint(double[] startPoint, double[] endPoint, out double[] minPoint, out double[] maxPoint)
        {
            // Only X and Y are read. For example, (50,10) and (20,40) give min (20,10,0) and max
            // (50,40,0).
            double x11 = startPoint[0];
            double y11 = startPoint[1];
            double x22 = endPoint[0];
            double y22 = endPoint[1];

            double minx = Math.Min(x11, x22);
            double miny = Math.Min(y11, y22);
            double maxx = Math.Max(x11, x22);
            double maxy = Math.Max(y11, y22);

            minPoint = new double[] { minx, miny, 0 };
            maxPoint = new double[] { maxx, maxy, 0 };
        }


        /// <summary>
        /// 获取设计文本对应的实体
        /// </summary>
        /// <param name="arxDoc">操作的cad文档</param>
        /// <param name="db">操作的数据库</param>
        /// <param name="minPoint">文本定位框的最小点</param>
        /// <param name="maxPoint">文本定位框的最大点</param>
        /// <param name="blockTextEntitys">图块上所有文本的集合</param>
        /// <param name="transformCoordinateSystem">将点转换到块内坐标系下</param>
        /// <param name="isUser"></param>
        /// <param name="isSign"></param>
        /// <returns></returns>
        public static AcadEntity GetCenterPointMText(Document arxDoc, Database db, double[] minPoint, double[] maxPoint, List<Entity> blockTextEntitys, bool transformCoordinateSystem, bool isUser, bool isSign, string textLayer, double rotation, string groupIndex)
        {
            // The loop, the fallback selection and the COM conversion all run under the database's
            // global lock.
            lock (DwgLocker.GetGlobalLocker(db))
            {
                // An empty candidate list returns null at once, so the crossing-selection fallback
                // below is never tried.
                if (blockTextEntitys.Count == 0)
                    return null;
                DBObject textEntit = null;
                AcadEntity textAecEntit = null;
                // minDis and minDis2 hold the X and Y distances of the current best candidate from
                // the box center, tracked separately.
                double minDis = double.MaxValue;
                double minDis2 = double.MaxValue;
                double currDisx = 0;
                double currDisy = 0;
                // The box's longer and shorter sides feed the size filter below.
                double xlenSection = Math.Abs(minPoint[0] - maxPoint[0]);
                double ylenSection = Math.Abs(minPoint[1] - maxPoint[1]);
                double xylenSectionMax = Math.Max(xlenSection, ylenSection);
                double xylenSectionMin = Math.Min(xlenSection, ylenSection);
                // minPoint is already the lower corner here, so the array overload of
                // GetCenterPoint returns the true center.
                double[] sectionCenter = GetCenterPoint(minPoint, maxPoint);
                // Rotations are compared by their string form, so only values that print exactly
                // like π/2, π or 3π/2 count as rotated; anything else takes the unrotated branch.
                bool isRotatePIByFS = rotation.ToString() == GetRotatePI(90).ToString();//顺时针--旋转90度
                bool isRotatePIByIS = rotation.ToString() == GetRotatePI(180).ToString();//顺时针\逆时针--旋转180度
                bool isRotatePIByFN = rotation.ToString() == GetRotatePI(270).ToString();//逆时针--旋转270度

                // An exception on one entity is logged and the loop moves on to the next.
                foreach (Entity item in blockTextEntitys)
                {
                    try
                    {
                        if (!(item is MText) && !(item is DBText))
                        {
                            continue;
                        }
                        Extents3d exts2 = GetTextExtents(item);
                        double txtXLen = Math.Abs(exts2.MinPoint.X - exts2.MaxPoint.X);
                        double txtYLen = Math.Abs(exts2.MinPoint.Y - exts2.MaxPoint.Y);
                        //需要先做范围判断---文字尺寸/块尺寸>=5，则弃之
                        double txtXYLenMax = Math.Max(txtXLen, txtYLen);
                        double txtXYLenMin = Math.Min(txtXLen, txtYLen);
                        // For example, with a 10×4 box, a text 50 wide is dropped because 50 ≥
                        // 10×5. So is a text whose shorter side reaches 20.
                        if (txtXYLenMax >= xylenSectionMax * 5 ||
                            txtXYLenMin >= xylenSectionMin * 5)
                            continue;
                        //计算该文字的中心点
                        double[] ipt1 = new double[]
                                    {
                                                    exts2.MinPoint.X,
                                                    exts2.MinPoint.Y,
                                                    0
                                    };
                        double[] ipt = new double[]
                                    {
                                                    exts2.MaxPoint.X,
                                                    exts2.MaxPoint.Y,
                                                    0
                                    };
                        // The text's center is taken from its extents, with Z set to 0.
                        double[] pointItem = GetCenterPoint(ipt1, ipt);
                        // On the second pass the text center is mapped into the current UCS,
                        // matching the UCS-mapped box built by _GetAcadMText.
                        if (transformCoordinateSystem && arxDoc != null)
                        {
                            pointItem = new Point3d(pointItem).TransformBy(arxDoc.Editor.CurrentUserCoordinateSystem.Inverse()).ToArray();
                        }
                        // There are two containment tests. The first asks whether the text's box
                        // holds the section center; the second asks whether the section holds the
                        // text's center. Both are strict, so points on an edge fail.
                        bool isLocationInSection2 = ContainTheLocation(exts2.MinPoint.ToArray(), exts2.MaxPoint.ToArray(), sectionCenter);
                        bool isLocationInSection = ContainTheLocation(minPoint, maxPoint, pointItem);

                        bool r = false;
                        bool r2 = false;
                        // At 270° only the text-center-inside-section test counts. At 90° and
                        // 180°, and for all other rotations, either test is enough.
                        if (isRotatePIByFS || isRotatePIByIS || isRotatePIByFN)
                        {
                            r = isRotatePIByFN && isLocationInSection;
                            r2 = (isRotatePIByFS || isRotatePIByIS) && (isLocationInSection2 || isLocationInSection);
                        }
                        else
                        {
                            r = isLocationInSection2 || isLocationInSection;
                            r2 = isLocationInSection2 || isLocationInSection;
                        }

                        if (r || r2)
                        {
                            // Empty text skips the content checks. A non-empty MText is dropped if
                            // CheckIsWrapMoreThanTwice accepts it, and when isUser is set any
                            // non-empty text must pass MatchIdentify.
                            if (item is MText)
                            {
                                MText item2 = item as MText;
                                string t = GetMTextText(item2);
                                //多个换行--因为标注时文字太长會换行
                                //需要过滤掉设计文本里包含多个换行的
                                if (!string.IsNullOrEmpty(t) && (CheckIsWrapMoreThanTwice(t) || isUser && !MatchIdentify(t, isSign)))
                                {
                                    continue;
                                }
                            }
                            else if (item is DBText)
                            {
                                DBText item2 = item as DBText;
                                string t = item2.TextString;
                                if (!string.IsNullOrEmpty(t) && (isUser && !MatchIdentify(t, isSign)))
                                {
                                    continue;
                                }
                            }
                            currDisx = Math.Abs(pointItem[0] - sectionCenter[0]);
                            currDisy = Math.Abs(pointItem[1] - sectionCenter[1]);
                            // The first accepted text is always taken. After that, a candidate
                            // replaces the best only if it is no farther on both X and Y. For
                            // example, best (1,5) stays ahead of a new (0.5,6).
                            if (textEntit == null || (currDisx <= minDis && currDisy <= minDis2))
                            {
                                minDis = currDisx;
                                minDis2 = currDisy;
                                textEntit = item;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }

                // The fallback runs only when no text was chosen, a document is available and
                // groupIndex is non-empty.
                if (textEntit == null)
                {
                    //设计文本隐藏时，使用ssget类似的方法获取到想要的对象
                    if (arxDoc != null && !string.IsNullOrEmpty(groupIndex))
                    {
                        //交叉选择
                        var ssres = arxDoc.Editor.SelectCrossingWindow(new Point3d(sectionCenter), new Point3d(sectionCenter));
                        // The crossing window has both corners at the section center, so it
                        // gathers entities crossing that one point. An empty or null result leaves
                        // textEntit null.
                        if (ssres != null && ssres.Value != null && ssres.Value.GetObjectIds() != null && ssres.Value.GetObjectIds().Length > 0)
                        {
                            var txtEntitys = new List<MText>();
                            foreach (var id in ssres.Value.GetObjectIds())
                            {
                                // Each id is opened through GetDBObject, which runs its own
                                // committed transaction. Non-MText objects become null and are
                                // skipped.
                                var txtEntity = GetDBObject(db, id, OpenMode.ForRead) as MText;
                                if (txtEntity != null)
                                {
                                    var item2Exts = txtEntity.GeometricExtents;
                                    if (ContainTheLocation(item2Exts.MinPoint.ToArray(), item2Exts.MaxPoint.ToArray(), sectionCenter))
                                    {
                                        txtEntitys.Add(txtEntity);
                                    }
                                }
                            }
                            // Only a single match is accepted. With zero or several enclosing
                            // MText objects the result stays null.
                            if (txtEntitys.Count == 1)
                            {
                                textEntit = txtEntitys[0];
                            }
                        }
                    }
                }

                if (textEntit != null)
                {
                    // The chosen database object is handed back as its COM entity.
                    textAecEntit = GetAcadEntity(textEntit);
                }
                return textAecEntit;
            }
        }

        /// <summary>
        /// 获取autocad对象
        /// </summary>
        /// <param name="dbObj"></param>
        /// <returns></returns>
        public static AcadEntity GetAcadEntity(DBObject dbObj)
        {
            // The as-cast yields null when the COM object is not an AcadEntity.
            return dbObj.AcadObject as AcadEntity;
        }

        static bool MatchIdentify(string t, bool isSign)
        {
            // Empty text counts as a match.
            if (string.IsNullOrEmpty(t))
            {
                return true;
            }
            if (isSign)
            {
                // In sign mode every comma-separated piece must parse as an int. For example,
                // "12,34" passes, but "12,a" and "12," fail, since an empty piece does not parse.
                var s = t.Split(new[] { ',' });
                int tq = 0;
                foreach (var item in s)
                {
                    if (!int.TryParse(item, out tq))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                // Otherwise text of at most five characters passes, or longer text containing
                // "0000". For example, "A1" and "X00001" pass, while "AB12345" fails.
                return t.Length <= 5 || t.Length >= 5 && t.Contains("0000");
            }
        }

        /// <summary>
        /// 判断定位框是否在包含某个位置
        /// </summary>
        /// <param name="minPoint">定位框的最小值</param>
        /// <param name="maxPoint">定位框的最大值</param>
        /// <param name="location"></param>
        /// <returns></returns>
        public static bool ContainTheLocation(double[] minPoint, double[] maxPoint, double[] location)
        {
            bool r = false;
            // Only X and Y are compared, and the inequalities are strict, so a location on the box
            // edge is outside.
            if (minPoint[0] < location[0] && minPoint[1] < location[1] && maxPoint[0] > location[0] && maxPoint[1] > location[1])
            {
                r = true;
            }
            return r;
        }


        #region 可以被外界通用调用的方法,--数据库操作方法

        /// <summary>
        /// 获取objectID
        /// </summary>
        /// <param name="db"></param>
        /// <param name="objectID"></param>
        /// <param name="isHandle"></param>
        /// <returns></returns>
        public static ObjectId GetObjectId(Database db, long objectID, bool isHandle)
        {
            if (isHandle)
            {
                // With isHandle set, the number is read as a handle and looked up without creating
                // an entry.
                return db.GetObjectId(false, new Handle(objectID), 0);
            }
            else
            {
                return DwgHelper.GetObjectId(objectID);
            }
        }

        /// <summary>
        /// 激活图纸的实体对象
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="openMode"></param>
        /// <returns></returns>
        public static DBObject GetDBObject(Database db, DwgTransaction trans, long objectID, OpenMode openMode)
        {
            // This overload always treats the number as an id, not a handle.
            return DwgHelper.GetDBObject(db, trans, objectID, false, openMode);
        }

        /// <summary>
        /// 激活数据库的实体对象，当前有效打开数据库的方式修改对象
        /// </summary>
        /// <param name="db"></param>
        /// <param name="objectID"></param>
        /// <param name="openMode"></param>
        /// <returns></returns>
        public static DBObject GetDBObject(Database db, long objectID, OpenMode openMode)
        {
            // The transaction is local to this call, and the finally block commits it whether
            // GetObject succeeds or throws.
            using (DwgTransaction trans = new DwgTransaction(db))
            {
                try
                {
                    return DwgHelper.GetDBObject(db, trans, objectID, false, openMode);
                }
                finally
                {
                    trans.Commit();//因为打开了DB，不管成功与否均要关闭
                }
            }
        }

        /// <summary>
        /// 激活图纸的实体对象
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="openMode"></param>
        /// <returns></returns>
        public static DBObject GetDBObject(Database db, DwgTransaction trans, long objectID, bool isHandle, OpenMode openMode)
        {
            ObjectId btrId = DwgHelper.GetObjectId(db, objectID, isHandle);
            // A null id returns null without touching the transaction.
            return !btrId.IsNull ? trans.GetObject(btrId, openMode) : null;
        }

        /// <summary>
        /// 激活图纸的实体对象
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="openMode"></param>
        /// <returns></returns>
        public static DBObject GetDBObject(Database db, ObjectId objectID, OpenMode openMode = OpenMode.ForRead)
        {
            using (DwgTransaction trans = new DwgTransaction(db))
            {
                try
                {
                    // Opens through a private transaction that is committed in finally, on success
                    // or failure.
                    return trans.GetObject(objectID, openMode);
                }
                finally
                {
                    trans.Commit();
                }
            }
        }
        #endregion


        /// <summary>
        /// 判断是否为图纸文件
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static bool IsDWGFile(string dwgFilePath)
        {
            if (string.IsNullOrEmpty(dwgFilePath))
            {
                return false;
            }
            // A .dwt path also counts as a drawing. The length check rejects a bare ".dwg", and
            // case is ignored, so "a.DWG" passes.
            return dwgFilePath.Length > ".dwg".Length && dwgFilePath.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase) ||
                IsDWTFile(dwgFilePath);
        }

        /// <summary>
        /// 判断是否为dwt图纸模板文件
        /// </summary>
        /// <param name="dwtFilePath"></param>
        /// <returns></returns>
        public static bool IsDWTFile(string dwtFilePath)
        {
            if (string.IsNullOrEmpty(dwtFilePath))
            {
                return false;
            }
            return dwtFilePath.Length > ".dwt".Length && dwtFilePath.EndsWith(".dwt", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 判断是否为dws图纸标准文件
        /// </summary>
        /// <param name="dwsFilePath"></param>
        /// <returns></returns>
        public static bool IsDWSFile(string dwsFilePath)
        {
            if (string.IsNullOrEmpty(dwsFilePath))
            {
                return false;
            }
            return dwsFilePath.Length > ".dws".Length && dwsFilePath.EndsWith(".dws", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsZipFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            // Same rule as the drawing checks: the extension is matched ignoring case and must
            // follow at least one character.
            return filePath.Length > ".zip".Length && filePath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获取设计文本对应的实体
        /// </summary>
        /// <param name="arxDoc">操作的cad文档</param>
        /// <param name="blockRefObj">操作的图块对象</param>
        /// <param name="db">操作的数据库</param>
        /// <param name="beginDefinePoint">定位框的点</param>
        /// <param name="endDefinePoint">定位框的点</param>
        /// <returns></returns>
        public static AcadEntity GetAcadMText(Document arxDoc, BlockReference blockRefObj, Database db,
            double[] beginDefinePoint, double[] endDefinePoint, List<Entity> blockTextEntitys,
            string txtName, string groupIndex,
            double txtRotate, bool isUser, bool isSign, string textLayer,
            out double[] minPoint, out double[] maxPoint)
        {
            // The UCS-transformed pass runs only when the world-coordinate pass finds nothing.
            // minPoint and maxPoint come from whichever pass ran last.
            lock (DwgLocker.GetGlobalLocker(db))
            {
                AcadEntity dbtxt = _GetAcadMText(arxDoc, blockRefObj, db, beginDefinePoint, endDefinePoint, false, blockTextEntitys, txtName, groupIndex, txtRotate, isUser, isSign, textLayer, out minPoint, out maxPoint);
                if (dbtxt == null)
                {
                    dbtxt = _GetAcadMText(arxDoc, blockRefObj, db, beginDefinePoint, endDefinePoint, true, blockTextEntitys, txtName, groupIndex, txtRotate, isUser, isSign, textLayer, out minPoint, out maxPoint);
                }
                return dbtxt;
            }
        }

        /// <summary>
        /// 获取图纸中的多行文本选择集
        /// </summary>
        /// <param name="db"></param>
        /// <param name="blockRefObj">用于比较范围</param>
        /// <returns></returns>
        public static DwgSelectionSet GetMTextSelectionSet(Database db, BlockReference blockRefObj)
        {
            lock (DwgLocker.GetGlobalLocker(db))
            {
                // A fresh GUID names the selection set returned at the end.
                string guid = Guid.NewGuid().ToString();
                string currSpace = DwgHelper.GetCurrentSpaceName();
                var txtEntitys = new List<Entity>();
                // Without a block reference, exts stays default and is never read.
                var exts = new Extents3d();
                if (blockRefObj != null)
                {
                    exts = DwgHelper.GetExtents3d(blockRefObj);
                }
                DwgHelper.GetEntityRecords(db.Filename, db, null, OpenMode.ForRead, false, true, (t, bt, br, dbObj, spn, e) =>
                {
                    // The walk goes into block definitions: there the owning record is the base block.
                    Entity item = dbObj as Entity;
                    BlockTableRecord baseBlock = br.IsLayout ? null : br;
                    // Records that are not layouts are classed as block space; layout records are
                    // classed as model or paper space by space name.
                    string itemSpace = baseBlock != null ? SpaceType.BlockSpace : (string.Compare(spn, DwgHelper.ModelSpace, true) == 0 ? DwgHelper.ModelSpace : SpaceType.PaperSpace);
                    if (item is MText)
                    {
                        // With a block reference, only MText from non-layout records is kept, and
                        // only when its extents center lies strictly inside the block reference's
                        // extents.
                        if (blockRefObj != null)
                        {
                            if (baseBlock != null)
                            {
                                //需要获得实际坐标系下的坐标
                                var exts2 = DwgHelper.GetExtents3d(item);
                                var itemCenter = DwgHelper.GetCenterPoint(exts2);
                                if (DwgHelper.ContainTheLocation(exts.MinPoint.ToArray(), exts.MaxPoint.ToArray(), itemCenter.ToArray()))
                                {
                                    txtEntitys.Add(item);
                                }
                            }
                        }
                        else
                        {
                            // Without a block reference the current space decides. In model space
                            // every MText is kept; in paper space only paper-space MText;
                            // otherwise only block-space MText.
                            if (string.Compare(currSpace, DwgHelper.ModelSpace, true) == 0)
                            {
                                //在模型空间下
                                txtEntitys.Add(item);
                            }
                            else if (string.Compare(currSpace, DwgHelper.PaperSpace, true) == 0)
                            {
                                //在布局空间下
                                if (itemSpace == SpaceType.PaperSpace)
                                    txtEntitys.Add(item);
                            }
                            else
                            {
                                if (itemSpace == SpaceType.BlockSpace)
                                {
                                    txtEntitys.Add(item);
                                }
                            }
                        }
                    }
                });
                // The set is built over the collected entities and the database they were read
                // from.
                return new DwgSelectionSet(db, guid, txtEntitys);
            }
        }


        /// <summary>
        /// 获得查询文本的实体对象，
        /// </summary>
        /// <param name="arxDoc"></param>
        /// <param name="db"></param>
        /// <param name="beginDefinePoint"></param>
        /// <param name="endDefinePoint"></param>
        /// <param name="transformCoordinateSystem"></param>
        /// <param name="blockTextEntitys"></param>
        /// <returns></returns>
        private static AcadEntity _GetAcadMText(Document arxDoc, BlockReference blockRefObj, Database db, double[] beginDefinePoint, double[] endDefinePoint, bool transformCoordinateSystem, List<Entity> blockTextEntitys, string txtName, string groupIndex, double txtRotate, bool isUser, bool isSign, string textLayer, out double[] minPoint, out double[] maxPoint)
        {
            lock (DwgLocker.GetGlobalLocker(db))
            {
                minPoint = null;
                maxPoint = null;
                AcadEntity textAecEntit = null;
                // The insertion point is mapped into the current UCS only on the transformed pass.
                double[] insertPoint = blockRefObj.Position.ToArray(); //插入点
                if (transformCoordinateSystem && arxDoc != null)
                {
                    insertPoint = blockRefObj.Position.TransformBy(arxDoc.Editor.CurrentUserCoordinateSystem.Inverse()).ToArray();
                }
                // The box corners are offset from the insertion point and scaled by the block's X
                // scale only.
                double[] startPoint = DwgHelper.LocatePoint(insertPoint, beginDefinePoint, blockRefObj.ScaleFactors.X);
                double[] endPoint = DwgHelper.LocatePoint(insertPoint, endDefinePoint, blockRefObj.ScaleFactors.X);

                //旋转点
                startPoint = RotatePoint(blockRefObj, startPoint);
                // Both corners are rotated before being normalized to min/max, because
                // GetCenterPointMText and ContainTheLocation expect min ≤ max on each axis.
                endPoint = RotatePoint(blockRefObj, endPoint);

                //获取两个点的两个对角点
                DwgHelper.GetMinAndMaxPoint(startPoint, endPoint, out minPoint, out maxPoint);

                //获取定位设计文本
                textAecEntit = DwgHelper.GetCenterPointMText(arxDoc, db, minPoint, maxPoint, blockTextEntitys, transformCoordinateSystem, isUser, isSign, textLayer, blockRefObj.Rotation, groupIndex);
                // Passing the block's rotation lets GetCenterPointMText pick the containment rule
                // that fits the block's orientation.
                return textAecEntit;
            }
        }

        /// <summary>
        /// 获取图层
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trans"></param>
        /// <param name="layername"></param>
        /// <param name="openMode"></param>
        /// <returns></returns>
        public static LayerTableRecord GetLayer(Database db, DwgTransaction trans, string layername, OpenMode openMode = OpenMode.ForRead)
        {
            lock (DwgLocker.GetGlobalLocker(db))
            {
                // An empty name is looked up as layer "0".
                if (string.IsNullOrEmpty(layername))
                {
                    layername = "0";
                }
                LayerTableRecord olayer = null;
                LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, openMode);
                // This is a linear, case-insensitive search over the layer table, returning the
                // first match or null. openMode applies to the table and to each record opened.
                foreach (ObjectId oid in lt)
                {
                    LayerTableRecord newLayer = (LayerTableRecord)trans.GetObject(oid, openMode);
                    if (newLayer == null)
                    {
                        continue;
                    }
                    if (newLayer.Name.Equals(layername, StringComparison.OrdinalIgnoreCase))
                    {
                        olayer = newLayer;
                        break;
                    }
                }
                return olayer;
            }
        }

        /// <summary>
        /// 获得图纸里的用户图层名列表
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static List<string> GetLayerNames(string filePath, string layerPrefix = null)
        {
            // Dependent layers from external references are included by default.
            return GetLayerNames(filePath, layerPrefix, true);
        }

        /// <summary>
        /// 获得图纸里的用户图层名列表
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static List<string> GetLayerNames(string filePath, string layerPrefix, bool layerExtRef)
        {
            lock (DwgLocker.GetGlobalLocker(filePath))
            {
                List<string> calyer = new List<string>();
                // A path that does not exist yields an empty list.
                if (File.Exists(filePath))
                {
                    bool carefulDispose = false;
                    // An open document's database is read under its document lock. Otherwise the
                    // file's database is loaded, and it is disposed only when GetDatabase sets
                    // carefulDispose.
                    Document arxDoc = GetArxDocument(filePath);
                    if (arxDoc == null)
                    {
                        Database db = GetDatabase(filePath, out carefulDispose);
                        if (db != null)
                        {
                            using (DwgTransaction trans = new DwgTransaction(db))
                            {
                                try
                                {
                                    calyer = GetLayerNames(db, trans, layerPrefix, layerExtRef);
                                }
                                finally
                                {
                                    trans.Commit();
                                }
                            }
                            if (carefulDispose)
                            {
                                db.Dispose();
                            }
                        }
                    }
                    else
                    {
                        using (DwgLocker doclocker = new DwgLocker(arxDoc))
                        {
                            using (DwgTransaction trans = new DwgTransaction(arxDoc.Database, doclocker))
                            {
                                try
                                {
                                    calyer = GetLayerNames(arxDoc.Database, trans, layerPrefix, layerExtRef);
                                }
                                finally
                                {
                                    trans.Commit();
                                }
                            }
                        }
                    }
                }
                return calyer;
            }
        }

        /// <summary>
        /// 获得图纸里的用户图层名列表
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<string> GetLayerNames(Database db, DwgTransaction trans, string layerPrefix, bool layerExtRef)
        {
            lock (DwgLocker.GetGlobalLocker(db))
            {
                List<string> calyer = new List<string>();
                if (db == null)
                {
                    return calyer;
                }
                LayerTable ltable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                foreach (ObjectId ltableid in ltable)
                {
                    LayerTableRecord layer = (LayerTableRecord)trans.GetObject(ltableid, OpenMode.ForRead);
                    if (layer == null)
                    {
                        continue;
                    }
                    // With layerExtRef false, dependent layers are skipped.
                    if (!layerExtRef && layer.IsDependent)
                    {
                        //排除依赖图层，如参照图层文件中的图层
                        continue;
                    }

                    // The prefix test ignores case, and an empty prefix accepts every named layer.
                    if (!string.IsNullOrEmpty(layer.Name) && (string.IsNullOrEmpty(layerPrefix) || layer.Name.StartsWith(layerPrefix, StringComparison.OrdinalIgnoreCase)))
                    {
                        calyer.Add(layer.Name);
                    }
                }
                return calyer;
            }
        }

        /// <summary>
        /// 判断某文件是否存在某个图层
        /// </summary>
        /// <param name="dwgfile"></param>
        /// <param name="layername"></param>
        /// <returns></returns>
        public static bool ExitLayer(string dwgfile, string layername)
        {
            lock (DwgLocker.GetGlobalLocker(dwgfile))
            {
                bool istrue = false;
                // Only drawings open as documents are searched; for a file that is not open this
                // returns false whatever layers it holds.
                Document arxDoc = GetArxDocument(dwgfile);
                if (arxDoc == null)
                {
                    return false;
                }
                using (DwgLocker doclocker = new DwgLocker(arxDoc))
                {
                    using (DwgTransaction trans = new DwgTransaction(arxDoc.Database, doclocker))
                    {
                        try
                        {
                            istrue = ExitLayer(arxDoc.Database, trans, layername);
                        }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }
                return istrue;
            }
        }
        public static bool ExitLayer(Database db, DwgTransaction trans, string layername)
        {
            // Existence is decided by GetLayer, so the name matches ignoring case and an empty
            // name means layer "0".
            return GetLayer(db, trans, layername, OpenMode.ForRead) != null;
        }
    }
}
