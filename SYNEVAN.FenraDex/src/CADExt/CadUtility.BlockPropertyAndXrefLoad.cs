/*
 * Reads one property row's text from a block reference into a DataSet row and into ref strings,
 * and performs document edits by file path: crossing out blocks, erasing blocks matched from data
 * rows, unloading and reloading xrefs, and window-selecting entities. GetBlockProperty finds each
 * value in up to three ways: by a stored handle, by searching at a defined position, and then by a
 * fallback inside the block. Every document edit takes a global lock from
 * DwgLocker.GetGlobalLocker and then a DwgLocker document lock. The crossing, erasing and reload
 * methods also open a DwgTransaction and commit it in a finally block, and the unload method uses
 * no transaction. Exceptions are logged and the method returns its flag as it stood when the
 * exception was thrown.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// 绘图时常用的工具，如打开 dwg 文档、切换当前文档等
    /// </summary>
    public static partial class CadUtility
    {
        /// <summary>
        /// 通过块参照对象获取属性集合
        /// </summary>
        /// <param name="arxDoc">解析的 dwg 文档对象</param>
        /// <param name="blockRefObj">块参照对象</param>
        /// <param name="db">dwg 数据库对象</param>
        /// <param name="trans">事务对象</param>
        /// <param name="dr">数据行</param>
        /// <param name="getSignValue">是否抓取图签数据</param>
        /// <param name="blockTextEntitys">串列图时，块内全部文本实体集合</param>
        /// <param name="dsPropertys">块属性集合</param>
        /// <param name="drawingNo">括弧数据：图纸号</param>
        /// <param name="drawingName">括弧数据：图纸名</param>
        /// <param name="drawingName_contents">括弧数据：图纸名 contents</param>
        /// <param name="zhangShu">括弧数据：张数</param>
        /// <param name="zhangHao">括弧数据：张号</param>
        /// <param name="drawingSize">括弧数据：图幅</param>
        /// <param name="prjName">括弧数据：工程名称</param>
        /// <param name="propertyRows">出参，属性集合</param>
        public static void GetBlockProperty(
            Document arxDoc,
            BlockReference blockRefObj,
            Database db,
            DwgTransaction trans,
            DataRow dr,
            bool getSignValue,
            List<Entity> blockTextEntitys,
            ref DataSet dsPropertys,
            ref string drawingNo,
            ref string drawingName,
            ref string drawingName_contents,
            ref string zhangShu,
            ref string zhangHao,
            ref string drawingSize,
            ref string prjName,
            ref List<DataRow> propertyRows)
        {
            // The whole read runs under the locker object for this database, so it is serialized
            // with other callers that use the same locker object.
            lock (DwgLocker.GetGlobalLocker(db))
            {
                string textContents = null;
                long entHandle;

                double[] point3Ds = null;
                double[] minMaxPoints = null;
                double[] resultMinPoint = null;
                double[] resultMaxPoint = null;
                double blockAngle;
                bool isTKText;
                bool restoreValue;
                bool restoreSignValue;

                string propertyDefine;
                string propertyName;
                string targetLayerName;

                // Rotation, handle and both names all come from the definition row dr, and
                // everything written later goes into the new result row.
                blockAngle = DwgHelper.GetRotateValue(dr);
                entHandle = DwgHelper.GetBlockPropertyHandleId(dr);
                propertyDefine = dr["PropertyDefine"].ToString();
                propertyName = dr["PropertyName"].ToString();
                // This is true only when the table has a PropertyDataType column and its value is
                // exactly "DataSource", a case-sensitive comparison; otherwise it is false.
                isTKText = dr.Table.Columns.Contains("PropertyDataType") && dr["PropertyDataType"].ToString() == "DataSource";

                // A row with no PropertyDefine returns before any result row is created, so
                // neither dsPropertys nor propertyRows grows for it.
                if (string.IsNullOrEmpty(propertyDefine))
                {
                    return;
                }

                // The first table of dsPropertys must already have every column this method
                // writes, including the PreviousPrj and CurrentPrj columns used when getSignValue
                // is set.
                DataRow dsPropertyRow = dsPropertys.Tables[0].NewRow();

                dsPropertyRow["PropertyName"] = propertyName;
                // The zeros in x and y are placeholders, replaced later by the min and max point
                // arrays, which may be null.
                dsPropertyRow["x"] = 0;
                dsPropertyRow["y"] = 0;
                dsPropertyRow["BlockRefHandleId"] = blockRefObj.Handle.Value;
                dsPropertyRow["BlockRefId"] = DwgHelper.GetObjectId(blockRefObj);
                // LocatePoint is copied only if the definition table has that column, and it is an
                // empty string otherwise.
                dsPropertyRow["LocatePoint"] = dr.Table.Columns.Contains("LocatePoint")
                    ? dr["LocatePoint"]
                    : "";

                // The row is added to both collections before any search, so it stays there even
                // when nothing is found or the method returns early at the SignPer lookup.
                dsPropertys.Tables[0].Rows.Add(dsPropertyRow);
                propertyRows.Add(dsPropertyRow);

                //结果对象
                AcadEntity resultEntity = null;

                // The target layer is read from the freshly added result row, not from dr.
                targetLayerName = dsPropertyRow["TargetLayer"].ToString();
                // restoreValue starts as the block-property flag of dr. The fallback region runs
                // only if the flag survives the lookups below, and the sign flag starts from the
                // same value.
                restoreValue = DwgHelper.CheckIsBlockProperty(dr);
                restoreSignValue = restoreValue;

                // A zero handle means there is no stored entity, so the text is searched for at
                // the InsertPoint position of the definition. A non-zero handle opens that entity
                // directly.
                if (entHandle == 0)
                {
                    // If the definition has no InsertPoint, resultEntity stays null and the bounds
                    // stay null.
                    if (DwgHelper.GetPointFromDefine(dr, "InsertPoint", ref point3Ds, ref minMaxPoints))
                    {
                        // The main search passes isTKText, false and a null sign layer. The sign
                        // searches below pass true, true and the sign layer name instead.
                        resultEntity = DwgHelper.GetAcadMText(
                            arxDoc,
                            blockRefObj,
                            db,
                            point3Ds,
                            minMaxPoints,
                            blockTextEntitys,
                            propertyName,
                            targetLayerName,
                            blockAngle,
                            isTKText,
                            false,
                            null,
                            out resultMinPoint,
                            out resultMaxPoint);
                    }
                }
                else
                {
                    // With a stored handle, the fallback is disabled even when the handle no
                    // longer resolves to an entity.
                    restoreValue = false;
                    Entity entity = DwgHelper.GetDBObject(db, trans, entHandle, true, OpenMode.ForRead) as Entity;
                    if (entity != null)
                    {
                        // Bounds come from the entity's extents. The entity is also wrapped as an
                        // AcadEntity so that both paths share the text and handle code below.
                        Extents3d extents = DwgHelper.GetExtents3d(entity);
                        resultEntity = DwgHelper.GetAcadEntity(entity);

                        resultMinPoint = extents.MinPoint.ToArray();
                        resultMaxPoint = extents.MaxPoint.ToArray();
                    }
                }

                //获得实体的内容
                if (resultEntity is AcadMText)
                {
                    // Only MText and single-line Text give contents. Any other entity type leaves
                    // textContents null, but its id, handle and layer are still written.
                    textContents = DwgHelper.GetTextContents((resultEntity as AcadMText).TextString);
                }

                if (resultEntity is AcadText)
                {
                    textContents = DwgHelper.GetTextContents((resultEntity as AcadText).TextString);
                }

                // The condition is true when resultEntity is not null, or the name is
                // signsecvalue, or the name starts with tkMteditor. For example, a null entity
                // named "SignSecValue" enters the block, but nothing is written because the inner
                // check needs an entity.
                if (!(resultEntity == null && !propertyName.Equals("signsecvalue", StringComparison.OrdinalIgnoreCase)) ||
                    propertyName.StartsWith("tkMteditor", StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.IsNullOrEmpty(textContents))
                    {
                        textContents = textContents.Trim();
                    }

                    if (resultEntity != null)
                    {
                        // A hit found here, whether by search or by handle, turns off the
                        // fallback.
                        restoreValue = false;

                        dsPropertyRow["Contents"] = textContents;
                        dsPropertyRow["ResultID"] = resultEntity.ObjectID;
                        // The COM Handle is a hexadecimal string, so it is parsed base 16: "2A"
                        // becomes 42. The fallback instead stores Handle.Value, which is already a
                        // long.
                        dsPropertyRow["ResultHandle"] = Convert.ToInt64(resultEntity.Handle, 16);
                        dsPropertyRow["ResultLayer"] = resultEntity.Layer;
                    }
                }

                // These overwrite the zero placeholders with the bounds from whichever path ran,
                // or with null when neither path produced bounds.
                dsPropertyRow["x"] = resultMinPoint;
                dsPropertyRow["y"] = resultMaxPoint;

                #region 图签数据处理

                if (getSignValue)
                {
                    string signPerValue = null;
                    string signSecValue = null;
                    // One sign layer name, looked up with "TK" and dr, is shared by the SignPer
                    // and SignSec searches.
                    string signLayerName = DwgHelper.GetSignLayerName("TK", dr);

                    // point3Ds and minMaxPoints are reused from the main lookup, and each
                    // GetPointFromDefine call fills them for its own key.
                    if (DwgHelper.GetPointFromDefine(
                        dr,
                        "SignPer",
                        ref point3Ds,
                        ref minMaxPoints
                    ))
                    {
                        // The SignPer search reuses resultEntity and the bound variables, so from
                        // here on they hold the sign result, not the main property result.
                        resultEntity = DwgHelper.GetAcadMText(
                            arxDoc,
                            blockRefObj,
                            db,
                            point3Ds,
                            minMaxPoints,
                            blockTextEntitys,
                            propertyName,
                            targetLayerName,
                            blockAngle,
                            true,
                            true,
                            signLayerName,
                            out resultMinPoint,
                            out resultMaxPoint);

                        if (resultEntity != null)
                        {
                            // Only a SignPer hit clears restoreSignValue. If SignPer finds
                            // nothing, the fallback later re-reads both SignPer and SignSec and
                            // replaces any CurrentPrj values set just below.
                            restoreSignValue = false;

                            if (resultEntity is AcadMText)
                            {
                                signPerValue = DwgHelper.GetTextContents((resultEntity as AcadMText).TextString);
                            }

                            if (resultEntity is AcadText)
                            {
                                signPerValue = DwgHelper.GetTextContents((resultEntity as AcadText).TextString);
                            }

                            // The found entity is reopened as a database Entity to read its
                            // rotation. If that fails, the method returns at once, so the SignSec
                            // values, the fallback and the bracket out parameters are all left as
                            // they were.
                            Entity entity = DwgHelper.GetDBObject(db, trans, (long)resultEntity.ObjectID, OpenMode.ForRead) as Entity;
                            if (entity == null)
                            {
                                return;
                            }

                            Double rotation = DwgHelper.GetTextRotation(entity);

                            // ComputeTitlePosition receives the same min and max arrays that are
                            // then stored in the row.
                            ComputeTitlePosition(entity, rotation, resultMinPoint, resultMaxPoint);

                            dsPropertyRow["PreviousPrjContents"] = signPerValue;
                            dsPropertyRow["PreviousPrjResultPoint"] = resultMinPoint;
                            dsPropertyRow["PreviousPrjLocatePoint2"] = resultMaxPoint;
                            dsPropertyRow["PreviousPrjAngleValue"] = rotation;
                            dsPropertyRow["PreviousPrjResultId"] = resultEntity.ObjectID;
                            // The handle is parsed as hexadecimal, as in the main path.
                            dsPropertyRow["PreviousPrjResultHandle"] = (Int64)Convert.ToInt64(resultEntity.Handle, 16);
                        }
                    }

                    if (DwgHelper.GetPointFromDefine(
                        dr,
                        "SignSec",
                        ref point3Ds,
                        ref minMaxPoints))
                    {
                        // SignSec uses the same search settings as SignPer, but no rotation is
                        // read and no angle column is written for it.
                        resultEntity = DwgHelper.GetAcadMText(arxDoc, blockRefObj, db,
                            point3Ds, minMaxPoints, blockTextEntitys,
                            propertyName, targetLayerName, blockAngle,
                            true, true, signLayerName,
                            out resultMinPoint, out resultMaxPoint);

                        if (resultEntity != null)
                        {
                            if (resultEntity is AcadMText)
                            {
                                signSecValue = DwgHelper.GetTextContents((resultEntity as AcadMText).TextString);
                            }

                            if (resultEntity is AcadText)
                            {
                                signSecValue = DwgHelper.GetTextContents((resultEntity as AcadText).TextString);
                            }

                            // All CurrentPrj columns stay as the table's defaults when no SignSec
                            // text is found.
                            dsPropertyRow["CurrentPrjContents"] = signSecValue;
                            dsPropertyRow["CurrentPrjResultPoint"] = resultMinPoint;
                            dsPropertyRow["CurrentPrjLocatePoint2"] = resultMaxPoint;
                            dsPropertyRow["CurrentPrjResultId"] = resultEntity.ObjectID;
                            dsPropertyRow["CurrentPrjResultHandle"] = (Int64)Convert.ToInt64(resultEntity.Handle, 16);
                        }
                    }
                }

                #endregion

                #region 还原图签也不能找到的值

                // This runs only when dr is flagged as a block property, no stored handle was
                // given, and the main search found no entity.
                if (restoreValue)
                {
                    // The fallback looks up the "InsertPoint" point of the definition. A main
                    // value restored here comes from that position inside the block.
                    if (DwgHelper.GetPointFromDefine(
                        dr,
                        "InsertPoint",
                        ref point3Ds,
                        ref minMaxPoints
                    ))
                    {

                        // The text is searched for inside the block reference itself, not among
                        // the drawing entities, using the same InsertPoint bounds.
                        Entity resultBlockEntity = DwgHelper.GetBlockPropertyMText(blockRefObj, null, point3Ds, minMaxPoints, OpenMode.ForRead);

                        if (resultBlockEntity != null)
                        {
                            // The definition points are converted through LocatePoint with the
                            // block reference, and the results replace any earlier bounds in x and
                            // y.
                            resultMinPoint = DwgHelper.LocatePoint(blockRefObj, point3Ds);
                            resultMaxPoint = DwgHelper.LocatePoint(blockRefObj, minMaxPoints);

                            // textContents is replaced here, so the bracket out parameters below
                            // receive the fallback text.
                            textContents = DwgHelper.GetTextString(resultBlockEntity);

                            dsPropertyRow["Contents"] = textContents;
                            dsPropertyRow["ResultID"] = DwgHelper.GetObjectId(resultBlockEntity);
                            // Handle.Value is stored as a long, so ResultHandle keeps the same
                            // numeric form as the hex-parsed path.
                            dsPropertyRow["ResultHandle"] = resultBlockEntity.Handle.Value;
                            dsPropertyRow["ResultLayer"] = resultBlockEntity.Layer;
                            dsPropertyRow["x"] = resultMinPoint;
                            dsPropertyRow["y"] = resultMaxPoint;
                        }
                    }
                }

                // The sign fallback needs sign reading to be on and SignPer to have found nothing
                // above.
                if (getSignValue && restoreSignValue)
                {
                    if (DwgHelper.GetPointFromDefine(
                        dr,
                        "SignPer",
                        ref point3Ds,
                        ref minMaxPoints
                    ))
                    {
                        Entity resultBlockEntity = DwgHelper.GetBlockPropertyMText(blockRefObj, null, point3Ds, minMaxPoints, OpenMode.ForRead);

                        if (resultBlockEntity != null)
                        {
                            resultMinPoint = DwgHelper.LocatePoint(blockRefObj, point3Ds);
                            resultMaxPoint = DwgHelper.LocatePoint(blockRefObj, minMaxPoints);
                            // As in the main SignPer path, rotation is taken from the found text
                            // and passed with the located bounds to ComputeTitlePosition before
                            // the row is filled.
                            Double rotation = DwgHelper.GetTextRotation(resultBlockEntity);
                            ComputeTitlePosition(resultBlockEntity, rotation, resultMinPoint, resultMaxPoint);

                            dsPropertyRow["PreviousPrjContents"] = DwgHelper.GetTextString(resultBlockEntity);
                            dsPropertyRow["PreviousPrjResultPoint"] = resultMinPoint;
                            dsPropertyRow["PreviousPrjLocatePoint2"] = resultMaxPoint;
                            dsPropertyRow["PreviousPrjAngleValue"] = rotation;
                            dsPropertyRow["PreviousPrjResultId"] = DwgHelper.GetObjectId(resultBlockEntity);
                            dsPropertyRow["PreviousPrjResultHandle"] = resultBlockEntity.Handle.Value;
                        }
                    }

                    if (DwgHelper.GetPointFromDefine(
                        dr,
                        "SignSec",
                        ref point3Ds,
                        ref minMaxPoints
                    ))
                    {
                        // SignSec is looked up again even if it was found above, so its CurrentPrj
                        // values are overwritten by the text found inside the block.
                        Entity resultBlockEntity = DwgHelper.GetBlockPropertyMText(blockRefObj, null, point3Ds, minMaxPoints, OpenMode.ForRead);

                        if (resultBlockEntity != null)
                        {
                            resultMinPoint = DwgHelper.LocatePoint(blockRefObj, point3Ds);
                            resultMaxPoint = DwgHelper.LocatePoint(blockRefObj, minMaxPoints);

                            // The fallback takes the text from GetTextString, not from the
                            // TextString parsing used on the search path.
                            dsPropertyRow["CurrentPrjContents"] = DwgHelper.GetTextString(resultBlockEntity);
                            dsPropertyRow["CurrentPrjResultPoint"] = resultMinPoint;
                            dsPropertyRow["CurrentPrjLocatePoint2"] = resultMaxPoint;
                            dsPropertyRow["CurrentPrjResultId"] = DwgHelper.GetObjectId(resultBlockEntity);
                            dsPropertyRow["CurrentPrjResultHandle"] = resultBlockEntity.Handle.Value;
                        }
                    }
                }

                #endregion

                #region 专门处理括弧参数的项

                // The names are compared case-insensitively. At most one out parameter is set per
                // call, and the others keep the caller's values.
                if (propertyName.Equals("DrawingName", StringComparison.OrdinalIgnoreCase))
                {
                    // textContents is the last value produced: the trimmed main result, or the
                    // fallback text, or null.
                    drawingName = textContents;
                    // resultEntity is the last entity found. When sign reading found SignPer or
                    // SignSec text, this test and the lookup use that sign entity, not the
                    // DrawingName text.
                    if (resultEntity != null && resultEntity is AcadMText)
                    {
                        MText mText = DwgHelper.GetDBObject(db, trans, (long)resultEntity.ObjectID, OpenMode.ForRead) as MText;
                        // MText.Contents is the raw string, formatting codes included, as opposed
                        // to the plain text in drawingName. It is set to null when the reopened
                        // object is not MText, and left unchanged when resultEntity is not MText.
                        drawingName_contents = mText == null ? null : mText.Contents;
                    }
                }
                else if (propertyName.Equals("DrawingNo", StringComparison.OrdinalIgnoreCase))
                {
                    drawingNo = textContents;
                }
                else if (propertyName.Equals("ZhangShu", StringComparison.OrdinalIgnoreCase))
                {
                    zhangShu = textContents;
                }
                else if (propertyName.Equals("ZhangHao", StringComparison.OrdinalIgnoreCase))
                {
                    zhangHao = textContents;
                }
                else if (propertyName.Equals("DrawingSize", StringComparison.OrdinalIgnoreCase))
                {
                    drawingSize = textContents;
                }
                else if (propertyName.Equals("PrjName", StringComparison.OrdinalIgnoreCase))
                {
                    prjName = textContents;
                }

                #endregion
            }
        }

        /// <summary>
        /// 当前窗体的文档是否为模型空间
        /// </summary>
        public static bool CurrentIsModelSpace()
        {
            // Model space is identified as whichever space name DwgHelper returns first. The
            // result is true when the current space name matches it, ignoring case.
            String firstSpaceName = DwgHelper.GetFirstSpaceName();
            String currenSpaceName = DwgHelper.GetCurrentSpaceName();
            return string.Equals(currenSpaceName, firstSpaceName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 连续框选块参照
        /// </summary>
        public static void SelectBlockRefsContinuity(string dwgFilePath, ref List<long> blockRefsHandles)
        {
            List<string> blockRefLayers = new List<string>();
            // The layer list is created only to satisfy the ref parameter, and it is discarded.
            // Only the handles reach the caller.
            SelectEntitysContinuity(dwgFilePath, 7, ref blockRefsHandles, ref blockRefLayers);
        }

        /// <summary>
        /// 框选实体
        /// </summary>
        public static void SelectEntitysContinuity(
            string dwgFilePath,
            int entityType,
            ref List<long> entityHandles,
            ref List<string> entityLayers)
        {
            int selectCount = 0;

            object firstPoint = null;
            object nextPoint = null;

            if (!string.IsNullOrEmpty(dwgFilePath))
            {
                // A non-empty path opens that document before prompting. An empty path prompts in
                // whatever document is current.
                CadUtility.OpenDocument(dwgFilePath);
            }

            // The loop continues while a pair of corners is picked. After the first pass, the
            // first-corner prompt starts on a new line and adds the hint that Enter ends the
            // selection.
            while (SelectCornerPoint(
                    dwgFilePath,
                    (selectCount > 0 ? "\n" : "") + "第一角点" + (selectCount > 0 ? "（回车结束选择）" : "") + "：",
                    "下一角点：",
                    out nextPoint,
                    out firstPoint))
            {
                // The corners go to GetInsideEntity in the order nextPoint, then firstPoint. Each
                // pass adds to the same handle and layer lists.
                GetInsideEntity(dwgFilePath, nextPoint as double[], firstPoint as double[], entityType, ref entityHandles, ref entityLayers);
                selectCount++;
            }

            // When the first prompt ends the loop and the caller passed an empty list, the list
            // becomes null. For example, an empty list plus an immediate Enter returns null, while
            // a non-empty list is kept.
            if (entityHandles != null && selectCount == 0 && entityHandles.Count == 0)
            {
                entityHandles = null;
            }
        }

        /// <summary>
        /// 检查 dwg 文档是否为只读
        /// </summary>
        public static Boolean CheckIsReadOnly(String dwgFilePath)
        {
            Document document = DwgHelper.GetArxDocument(dwgFilePath);
            // A path with no open document counts as not read-only.
            return document != null && document.IsReadOnly;
        }

        /// <summary>
        /// 设置图签项是否打印到图上
        /// </summary>
        /// <param name="blockHandles_modify">图签中「修改过了」的项列表</param>
        /// <param name="blockHandles_delete">图签中「将删除图上的记录」的项列表</param>
        /// <returns>处理过图签，返回 true；否则返回 false</returns>
        public static Boolean CheckAndSetPlotStatus(String dwgFilePath, List<long> blockHandles_modify, List<long> blockHandles_delete, Boolean autoSave)
        {
            // modify starts with the result of removing the old marks, and any block crossed out
            // sets it to true. It decides both the save and the return value.
            Boolean modify = false;

            // An empty delete list still runs, so that crosses from earlier runs are taken off.
            Document thisDrawing = DwgHelper.GetArxDocument(dwgFilePath);
            if (thisDrawing == null)
            {
                return false;
            }

            try
            {
                Database database = thisDrawing.Database;
                lock (DwgLocker.GetGlobalLocker(dwgFilePath))
                {
                    using (DwgLocker locker = new DwgLocker(thisDrawing))
                    {
                        using (DwgTransaction trans = new DwgTransaction(database, locker))
                        {
                            try
                            {
                                #region 点号线块处理

                                #region 01_创建图层

                                // Every cross lives on this one red layer. Clearing the layer
                                // first means each run shows only the crosses for the current
                                // delete list.
                                String tagLayerName_ = "_Col_PLOT_REMOVE";
                                DwgHelper.CreateLayer(database, trans, tagLayerName_, Color.Red);
                                modify = DwgHelper.RemoveEntities(database, trans, tagLayerName_);

                                #endregion

                                #region 02_修改图层上的块

                                // A null delete list throws here. The finally block still commits
                                // the layer work, and the outer catch logs the exception.
                                foreach (Int64 handle in blockHandles_delete)
                                {
                                    // A handle whose id is null is skipped, and so is a block that
                                    // is missing or already erased.
                                    ObjectId objId = DwgHelper.GetObjectId(database, handle, true);
                                    if (objId.IsNull)
                                    {
                                        continue;
                                    }

                                    BlockReference fixedSiginItem = trans.GetObject(objId, OpenMode.ForRead) as BlockReference;
                                    if (fixedSiginItem == null || fixedSiginItem.IsErased)
                                    {
                                        continue;
                                    }

                                    Extents3d extents = DwgHelper.GetExtents3d(fixedSiginItem);

                                    List<Entity> entitys = new List<Entity>();
                                    // The two diagonals of the block's extents form the cross. For
                                    // example, extents from (0,0) to (10,5) give (0,0)-(10,5) and
                                    // (0,5)-(10,0); the second line is always drawn at Z 0.
                                    Line line1 = new Line(extents.MinPoint, extents.MaxPoint);
                                    Line line2 = new Line(new Point3d(extents.MinPoint.X, extents.MaxPoint.Y, 0),
                                        new Point3d(extents.MaxPoint.X, extents.MinPoint.Y, 0));
                                    line1.Layer = tagLayerName_;
                                    line2.Layer = tagLayerName_;
                                    entitys.AddRange(new Line[] { line1, line2 });
                                    DwgHelper.AppendEntities(database, trans, entitys);

                                    modify = true;
                                }
                                #endregion

                                #endregion

                            }
                            finally
                            {
                                // The commit is in the finally block, so lines appended before a
                                // failure are kept even though the exception then reaches the
                                // outer catch.
                                trans.Commit();
                            }
                        }
                    }
                }
                // Saving happens only after the lock, the document lock and the transaction have
                // all been released, and only if an old cross was removed or a block crossed out.
                if (autoSave && modify)
                {
                    DwgHelper.Save(thisDrawing);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return modify;
        }

        /// <summary>
        /// <para>创建一个修改后的 dwg 图</para>
        /// </summary>
        public static bool CreateModifiedDwg(
            string dwgFilePath,
            List<DataRow> blockRows_remove,
            bool autoSave)
        {
            bool modify = false;

            // An empty list returns false before the document is opened or locked.
            if (blockRows_remove.Count == 0)
            {
                return false;
            }

            // The document is opened by path first, because GetArxDocument only finds documents
            // that are already open.
            OpenDocument(dwgFilePath);
            Document thisDrawing = DwgHelper.GetArxDocument(dwgFilePath);
            if (thisDrawing == null)
            {
                return false;
            }

            try
            {
                // 创建一个事务处里程序	
                Database database = thisDrawing.Database;

                lock (DwgLocker.GetGlobalLocker(dwgFilePath))
                {
                    using (DwgLocker locker = new DwgLocker(thisDrawing))
                    {
                        using (DwgTransaction trans = new DwgTransaction(database, locker))
                        {
                            try
                            {
                                #region 块处理功能

                                #region 01_计算修改后的实体，并删除原来的块

                                // The tangent check runs once, before any erasure, and the same
                                // value is passed to every EraseEntity call.
                                Boolean isInTangent = CheckIsInTangent();

                                // 清理掉那些已经修改过了的块
                                foreach (DataRow row in blockRows_remove)
                                {
                                    Extents3d extents;
                                    // Each data row selects its own set of block entities. The
                                    // extents returned with them are not used here.
                                    ObjectIdCollection objIds = BlockHelper.SelectBlockEntitys(thisDrawing, trans, row, out extents);

                                    // 擦除这些块
                                    foreach (ObjectId objId in objIds)
                                    {
                                        // Each object is opened for write before erasure. modify
                                        // becomes true only when at least one id was returned, so
                                        // rows that match nothing cause no save.
                                        DBObject dbObj = trans.GetObject(objId, OpenMode.ForWrite);
                                        DwgHelper.EraseEntity(database, trans, dbObj, isInTangent);
                                        // 要求执行修改文件操做
                                        modify = true;
                                    }
                                }

                                #endregion

                                #endregion

                            }
                            finally
                            {
                                // As in the plot marking, the transaction is committed even when
                                // an erase throws, so earlier erasures are kept.
                                trans.Commit();
                            }
                        }
                    }
                }
                // The save comes after every lock and the transaction are released, and only if
                // something was erased.
                if (autoSave && modify)
                {
                    DwgHelper.Save(thisDrawing);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return modify;
        }

        /// <summary>
        /// 卸载 dwg 文件中 dwg 文件外部参照
        /// </summary>
        /// <param name="xrefHandle">dwg 文件块表中外部参照的句柄</param>
        public static Boolean UnloadXrefFile(String dwgFilePath, Int64 xrefHandle)
        {
            Boolean ret = false;

            // The document is opened if needed. A path that still yields no document returns
            // false.
            OpenDocument(dwgFilePath);
            Document thisDrawing = DwgHelper.GetArxDocument(dwgFilePath);
            if (thisDrawing == null)
            {
                return false;
            }
            try
            {
                #region 01_获取数据库对象

                // 创建一个事务处里程序	
                Database database = thisDrawing.Database;
                lock (DwgLocker.GetGlobalLocker(dwgFilePath))
                {
                    using (DwgLocker locker = new DwgLocker(thisDrawing))
                    {
                        #region 更新 DWG 外部参照文件

                        // Exactly one xref is unloaded, found by its block-table handle. This
                        // method does not check the handle for zero, unlike ReloadXrefFile.
                        ObjectIdCollection objectIds = new ObjectIdCollection();
                        objectIds.Add(DwgHelper.GetObjectId(database, xrefHandle, true));
                        // UnloadXrefs runs under the global and document locks only, without a
                        // DwgTransaction.
                        database.UnloadXrefs(objectIds);

                        #endregion

                        // ret becomes true once UnloadXrefs returns without throwing. The drawing
                        // is not saved.
                        ret = true;
                    }

                    #endregion


                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return ret;
        }

        /// <summary>
        /// 重载 dwg 文件中 dwg 文件外部参照
        /// </summary>
        public static Boolean ReloadXrefFile(String dwgFilePath, Int64 xrefHandle)
        {
            Boolean ret = false;

            // A zero handle returns false before any document is opened.
            if (xrefHandle == 0)
            {
                return false;
            }

            OpenDocument(dwgFilePath);
            Document thisDrawing = DwgHelper.GetArxDocument(dwgFilePath);
            if (thisDrawing == null)
            {
                return false;
            }

            try
            {
                string prjNameDirectory = null;

                #region 01_获取数据库对象

                // 创建一个事务处里程序	
                Database database = thisDrawing.Database;

                lock (DwgLocker.GetGlobalLocker(dwgFilePath))
                {
                    using (DwgLocker locker = new DwgLocker(thisDrawing))
                    {
                        // The project directory is taken from the panel singleton when the panel
                        // exists, and it stays null otherwise. In both cases it is passed on to
                        // ReloadXrefFilesEx.
                        if (BIMDesignPanel.Instance != null)
                        {
                            prjNameDirectory = BIMDesignPanel.Instance.PrjNameDirectory;
                        }

                        using (DwgTransaction trans = new DwgTransaction(thisDrawing.Database, locker))
                        {
                            try
                            {
                                //  加载 DWG 外部参照文件
                                ObjectId xrefObjectId = DwgHelper.GetObjectId(database, xrefHandle, true);

                                // The reload works in the same transaction, which is committed in
                                // the finally block whether or not it throws.
                                ReloadXrefFilesEx(prjNameDirectory, thisDrawing.Database, trans, xrefObjectId);
                                // ret is set only after ReloadXrefFilesEx returns. No save
                                // follows, even on success.
                                ret = true;

                                #endregion
                            }
                            finally
                            {
                                trans.Commit();
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return ret;
        }
    }
}
