using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using AcCore = Autodesk.AutoCAD.Interop.Common;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class DwgHelper
    {
        /// <summary>
        /// 根据明细属性信息创建属性字样
        /// </summary>
        /// <param name="arxDoc">arx文档对象</param>
        /// <param name="acadDoc">acad文档对象</param>
        /// <param name="blockRefObj">块参照对象</param>
        /// <param name="trans">当前数据库事务</param>
        /// <param name="dwgFilePath">dwg文件名称</param>
        /// <param name="propertys">明细属性数据信息</param>
        /// <param name="defaultLayer">默认属性字样存储层</param>
        /// <param name="scale">图号属性(Unit)值</param>
        /// <param name="setDIMFlag">设置单位标注的标志</param>
        /// <param name="sset_all">dwg文件中的所有实体集合</param>
        public static void CreateMText(Document arxDoc, Autodesk.AutoCAD.Interop.AcadDocument acadDoc, BlockReference blockRefObj, Database db, DwgTransaction trans, string dwgFilePath, DataSet propertys, string defaultLayer, double scale, bool setDIMFlag, List<Entity> sset_all)
        {
            // Returns before taking the lock or touching any entity when Prohibition.Register() is
            // true.
            if (Prohibition.Register()) return;

            // The nested CreateMText overloads and DeleteEntities enter this same lock object
            // while it is held here, which Monitor allows on the same thread because it is
            // reentrant.
            object locker = DwgLocker.GetGlobalLocker(db);
            Monitor.Enter(locker);
            try
            {
                //图块参照为空
                if (null == blockRefObj)
                {
                    return;
                }

                // redrawSet becomes true only when a block-property row has a Define30 slot; the
                // outer finally then regenerates the display after the deletions.
                bool redrawSet = false;
                // Collects long identifiers of existing text that is being replaced;
                // DeleteEntities later opens each one by that value and erases it.
                List<Int64> delete_list = new List<Int64>();
                // texyPropertys and signPropertys hold the distinct upper-cased layer names for
                // ordinary texts and sign texts, and they are handed to SetTextEntityLocation for
                // the matching group.
                List<string> texyPropertys = new List<string>();
                List<string> signPropertys = new List<string>();
                try
                {
                    try
                    {
                        // A non-positive scale falls back to 1, so heights (fontSize * scale) and
                        // the 2 * scale width margin never use zero or negative factors.
                        if (scale <= 0)
                        {
                            scale = 1;
                        }

                        // Both dictionaries are keyed by tag, including the empty tag, and get
                        // their entries together, so dicAttributeTexts_sign[tag] exists whenever
                        // dicAttributeTexts has that key, which the positioning loop relies on.
                        Dictionary<string, List<Entity>> dicAttributeTexts = new Dictionary<string, List<Entity>>();
                        Dictionary<string, List<Entity>> dicAttributeTexts_sign = new Dictionary<string, List<Entity>>();
                        // Only the first table is read; an empty table goes straight to the
                        // deletion and regen in the finally blocks with nothing queued.
                        foreach (DataRow dr in propertys.Tables[0].Rows)
                        {
                            // These arrays are reused for the three Define lookups in one row;
                            // each successful GetPointFromDefine overwrites them through ref.
                            double[] beginPoint = new double[3];
                            double[] endPoint = new double[3];
                            string valueField = dr[DwgDefine.ColumnName_ValueField].ToString();

                            double[] p30beginPoint = null;
                            double[] p30endPoint = null;
                            string valueField30 = null; //第二帧属性取值字段
                            Entity beginText = null;
                            Entity endText = null;

                            // isBlockLingjian is tested before isBlockProperty, so a row that is
                            // both is handled only as a block part.
                            bool isBlockProperty = CheckIsBlockProperty(dr);
                            bool isBlockLingjian = CheckIsBlockLingjan(dr);

                            // A non-zero handle is used only on the non-block path, where it makes
                            // the row set the text of an existing entity instead of creating one
                            // from points.
                            long handleid = GetBlockPropertyHandleId(dr);
                            string fangkuai = dr[DataUtility.PropertyFangkuai].ToString();
                            string signLayer = GetPropertyLayerName(defaultLayer, dr);
                            string tableLayer = GetSignLayerName(defaultLayer, dr);
                            // Layer names are compared upper-cased, so the same layer written in
                            // different case is recorded once.
                            if (!texyPropertys.Contains(signLayer.ToUpper()))
                            {
                                texyPropertys.Add(signLayer.ToUpper());
                            }

                            if (!signPropertys.Contains(tableLayer.ToUpper()))
                            {
                                signPropertys.Add(tableLayer.ToUpper());
                            }

                            // A row without the sign-name column gets the empty tag. Empty-tag
                            // texts are still created, but existing ones are updated in place
                            // rather than deleted, and the positioning loop skips them.
                            string tag = dr.Table.Columns.Contains(DataUtility.PropertySignName_Col) ? dr[DataUtility.PropertySignName_Col].ToString() : "";
                            // True only when the column exists and holds
                            // DwgDefine.Dimension_Temporary; it goes to the GetAcadMText lookup of
                            // the Define30 slot only.
                            bool isDimension = dr.Table.Columns.Contains(DwgDefine.DimensionType_Column) && dr[DwgDefine.DimensionType_Column].ToString() == DwgDefine.Dimension_Temporary;

                            double angle = GetRotateValue(dr);

                            // The first row with a tag creates both lists; later rows with the
                            // same tag append to them.
                            if (!dicAttributeTexts.ContainsKey(tag))
                            {
                                dicAttributeTexts[tag] = new List<Entity>();
                                dicAttributeTexts_sign[tag] = new List<Entity>();
                            }

                            //块特定属性
                            if (isBlockLingjian)
                            {
                                // A block-part row inserts its block and skips all text handling,
                                // although its tag key has already been added to both
                                // dictionaries.
                                InsertBlockLingjian(arxDoc, acadDoc, blockRefObj, trans, dr, signLayer);
                                continue;
                            }
                            else if (isBlockProperty)
                            {
                                // In this branch the definition points are used unconverted, and
                                // the last CreateMText argument (true) appends the text to the
                                // block definition instead of model space.
                                bool result = GetPointFromDefine(dr, DataUtility.Define30, ref beginPoint, ref endPoint);
                                if (result)
                                {
                                    redrawSet = true;
                                    valueField30 = DataUtility.ValueField30;
                                    ClearRepeatedBlockPropertyValue(dr, tag, valueField30);

                                    // An existing MText in the block definition at this slot is
                                    // queued for deletion and rebuilt when the tag is non-empty;
                                    // only untagged slots are updated in place through
                                    // SetTextString.
                                    beginText = GetBlockPropertyMText(blockRefObj, trans, beginPoint, endPoint, OpenMode.ForWrite);
                                    if (null != beginText && !string.IsNullOrEmpty(tag))
                                    {
                                        delete_list.Add(GetObjectId(beginText));
                                        beginText = null;
                                    }

                                    if (null == beginText)
                                    {
                                        beginText = CreateMText(blockRefObj, db, trans, beginPoint, endPoint, dr, valueField30, signLayer, scale, false, true);

                                    }
                                    else
                                    {
                                        SetTextString(beginText, dr[valueField30].ToString());
                                    }


                                    //把CAD字样对象单独保存，因为当图形发生改变的时候，需要重新计算字样实体的显示位置
                                    if (null != beginText)
                                    {
                                        dicAttributeTexts[tag].Add(beginText);

                                        //设置字样是否自动根据中文字符调整文字大小
                                        if (scale >= 1 && !string.IsNullOrEmpty(dr[valueField30].ToString()))
                                        {
                                            SetTextEntityAutoSize(db, blockRefObj, beginText, dr, DataUtility.Proerty30Width, true);
                                        }
                                    }
                                }
                                // The Define40 slot works like Define30, but its entity joins
                                // dicAttributeTexts_sign and is later positioned with the
                                // signPropertys layer list.
                                result = GetPointFromDefine(dr, DataUtility.Define40, ref beginPoint, ref endPoint);
                                if (result)
                                {
                                    valueField = DataUtility.ValueField40;
                                    ClearRepeatedBlockPropertyValue(dr, tag, valueField);

                                    endText = GetBlockPropertyMText(blockRefObj, trans, beginPoint, endPoint, OpenMode.ForWrite);
                                    if (null != endText && !string.IsNullOrEmpty(tag))
                                    {
                                        delete_list.Add(GetObjectId(endText));
                                        endText = null;
                                    }

                                    if (null == endText)
                                    {
                                        endText = CreateMText(blockRefObj, db, trans, beginPoint, endPoint, dr, valueField, signLayer, scale, false, true);

                                    }
                                    else
                                    {
                                        SetTextString(endText, dr[valueField].ToString());
                                    }
                                    if (null != endText)
                                    {
                                        dicAttributeTexts_sign[tag].Add(endText);
                                        //设置字样是否自动根据中文字符调整文字大小
                                        if (!string.IsNullOrEmpty(dr[valueField].ToString()))
                                        {
                                            SetTextEntityAutoSize(db, blockRefObj, endText, dr, DataUtility.Proerty40Width, true);
                                        }
                                    }
                                }
                                // In the Define50 slot, existing text is updated in place whatever
                                // the tag, and the entity joins neither dictionary, so it is
                                // neither auto-sized nor repositioned.
                                result = GetPointFromDefine(dr, DataUtility.Define50, ref beginPoint, ref endPoint);
                                if (result)
                                {
                                    valueField = DataUtility.ValueField50;
                                    ClearRepeatedBlockPropertyValue(dr, tag, valueField);

                                    endText = GetBlockPropertyMText(blockRefObj, trans, beginPoint, endPoint, OpenMode.ForWrite);
                                    if (null == endText)
                                    {
                                        endText = CreateMText(blockRefObj, db, trans, beginPoint, endPoint, dr, valueField, signLayer, scale, false, true);

                                    }
                                    else
                                    {
                                        SetTextString(endText, dr[valueField].ToString());
                                    }
                                }
                            }
                            else
                            {
                                //不是块参照自定义属性
                                if (handleid != 0)
                                {
                                    //设置属性对象的属性值
                                    beginText = SetTextString(db, trans, handleid, dr[DataUtility.PropertyText].ToString());
                                }
                                else//在mdb文件夹中表格的属性
                                {
                                    #region 添加“标题栏，会签表，设计说明”字样
                                    // On this path the points are definition coordinates; the
                                    // row-level CreateMText maps them through LocatePoint onto the
                                    // block reference.
                                    bool result = GetPointFromDefine(dr, DataUtility.Define30, ref beginPoint, ref endPoint);

                                    if (result)
                                    {
                                        valueField = DataUtility.ValueField30;
                                        ClearRepeatedBlockPropertyValue(dr, tag, valueField);

                                        //判断属性对象在CAD文件中是否存在
                                        AcCore.AcadEntity mText = GetAcadMText(arxDoc, blockRefObj, db, beginPoint, endPoint, sset_all, fangkuai, tag, angle, isDimension, false, signLayer, out p30beginPoint, out p30endPoint);
                                        if (null != mText && !string.IsNullOrEmpty(tag))
                                        {
                                            delete_list.Add(mText.ObjectID);
                                            mText = null;
                                        }
                                        if (null == mText)
                                        {
                                            beginText = CreateMText(blockRefObj, db, trans, beginPoint, endPoint, dr, valueField, signLayer, scale, false, false);
                                        }
                                        else
                                        {
                                            // The found object's text is set through the COM
                                            // interfaces. It is then reopened through the managed
                                            // transaction by ObjectID, so it can be grouped and
                                            // auto-sized like a new entity.
                                            if (mText is AcCore.AcadMText)
                                            {
                                                (mText as AcCore.AcadMText).TextString = dr[valueField].ToString();
                                            }
                                            if (mText is AcCore.AcadText)
                                            {
                                                (mText as AcCore.AcadText).TextString = dr[valueField].ToString();
                                            }

                                            beginText = GetDBObject(db, trans, mText.ObjectID, OpenMode.ForWrite) as Entity;
                                        }

                                        //把CAD字样对象单独保存，因为当图形发生改变的时候，需要重新计算字样实体的显示位置
                                        if (null != beginText)
                                        {
                                            dicAttributeTexts[tag].Add(beginText);
                                            //设置字样是否自动根据中文字符调整文字大小
                                            if (!string.IsNullOrEmpty(dr[valueField].ToString()))
                                            {
                                                // Unlike the block branch, auto-size here has no
                                                // scale >= 1 condition and leaves out the trailing
                                                // true argument.
                                                SetTextEntityAutoSize(db, blockRefObj, beginText, dr, DataUtility.Proerty30Width);
                                            }
                                        }
                                    }
                                    #endregion

                                    //目前只有BIM时进行会签、设计才生效
                                    if (BIMHelper.IsDwgSignType)
                                    {
                                        #region 添加“会签”字样
                                        // The sign and design slots are handled only while
                                        // BIMHelper.IsDwgSignType is true; otherwise only the
                                        // Define30 text is written.
                                        result = GetPointFromDefine(dr, DataUtility.Define40, ref beginPoint, ref endPoint);

                                        if (result)
                                        {
                                            valueField = DataUtility.ValueField40;
                                            ClearRepeatedBlockPropertyValue(dr, tag, valueField);

                                            //判断属性对象在CAD文件中是否存在
                                            AcCore.AcadEntity mText = GetAcadMText(arxDoc, blockRefObj, db, beginPoint, endPoint, sset_all, fangkuai, tag, angle, true, true, tableLayer, out p30beginPoint, out p30endPoint);
                                            if (null != mText && !string.IsNullOrEmpty(tag))
                                            {
                                                delete_list.Add(mText.ObjectID);
                                                mText = null;
                                            }
                                            if (null == mText)
                                            {
                                                // Makes sure tableLayer exists before the text is
                                                // placed on it; passing isSignProperty as true stops
                                                // CreateMText from moving the text to the no-plot
                                                // layer.
                                                CreateLayer(db, trans, tableLayer);
                                                endText = CreateMText(blockRefObj, db, trans, beginPoint, endPoint, dr, valueField, tableLayer, scale, true, false);
                                            }
                                            else
                                            {
                                                if (mText is AcCore.AcadMText)
                                                {
                                                    (mText as AcCore.AcadMText).TextString = dr[valueField].ToString();
                                                }
                                                if (mText is AcCore.AcadText)
                                                {
                                                    (mText as AcCore.AcadText).TextString = dr[valueField].ToString();
                                                }

                                                endText = GetDBObject(db, trans, mText.ObjectID, OpenMode.ForWrite) as Entity;
                                            }

                                            //把CAD字样对象单独保存，因为当图形发生改变的时候，需要重新计算字样实体的显示位置
                                            if (null != endText)
                                            {
                                                dicAttributeTexts_sign[tag].Add(endText);
                                                //设置字样是否自动根据中文字符调整文字大小
                                                if (!string.IsNullOrEmpty(dr[valueField].ToString()))
                                                {
                                                    SetTextEntityAutoSize(db, blockRefObj, endText, dr, DataUtility.Proerty40Width);
                                                }
                                            }
                                        }
                                        #endregion

                                        #region 添加“设计”字样
                                        result = GetPointFromDefine(dr, DataUtility.Define50, ref beginPoint, ref endPoint);

                                        if (result)
                                        {
                                            valueField = DataUtility.ValueField50;
                                            ClearRepeatedBlockPropertyValue(dr, tag, valueField);

                                            //判断属性对象在CAD文件中是否存在
                                            AcCore.AcadEntity mText = GetAcadMText(arxDoc, blockRefObj, db, beginPoint, endPoint, sset_all, fangkuai, null, angle, true, true, tableLayer, out p30beginPoint, out p30endPoint);

                                            if (null == mText)
                                            {
                                                CreateLayer(db, trans, tableLayer);
                                                CreateMText(blockRefObj, db, trans, beginPoint, endPoint, dr, valueField, tableLayer, scale, true, false);
                                            }
                                            else
                                            {
                                                if (mText is AcCore.AcadMText)
                                                {
                                                    (mText as AcCore.AcadMText).TextString = dr[valueField].ToString();
                                                }
                                                if (mText is AcCore.AcadText)
                                                {
                                                    (mText as AcCore.AcadText).TextString = dr[valueField].ToString();
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                }
                            }
                        }

                        // Runs after every row has been processed, so each tag's group holds the
                        // texts from all rows with that tag before any position is computed.
                        foreach (string tagKey in dicAttributeTexts.Keys)
                        {
                            if (string.IsNullOrEmpty(tagKey))
                            {
                                continue;
                            }

                            //设置相同tag的字样实体的位置，以及字符的大小
                            foreach (Entity cadText in dicAttributeTexts[tagKey])
                            {
                                // Each entity is placed against its whole group and also receives
                                // sset_all and the pending delete_list.
                                SetTextEntityLocation(cadText, dicAttributeTexts[tagKey], scale, sset_all, delete_list, texyPropertys);
                            }
                            //设置“会签”、“设计”字样
                            foreach (Entity cadText in dicAttributeTexts_sign[tagKey])
                            {
                                SetTextEntityLocation(cadText, dicAttributeTexts_sign[tagKey], scale, sset_all, delete_list, signPropertys);
                            }
                        }
                    }
                    finally
                    {
                        // Queued entities are erased even when row processing throws; the
                        // exception still propagates afterwards.
                        DeleteEntities(db, trans, delete_list);
                    }
                }
                finally
                {
                    if (redrawSet)
                    {
                        // Regen runs after the deletions, and also when an exception is leaving
                        // the method.
                        arxDoc.Editor.Regen(); //刷新绘图区域，重新生成图显
                    }
                }
            }
            finally
            {
                // The lock is released last, after deletion and regen, so other users of this
                // database wait for the whole update.
                Monitor.Exit(locker);
            }
        }

        /// <summary>
        /// 设置字样的值
        /// </summary>
        public static Entity SetTextString(Database db, DwgTransaction trans, long handleid, string textString)
        {
            Entity textEntity = null;

            // The handle is resolved to an ObjectId and opened for write so the text can change.
            // If the object is not an Entity, null is passed on and returned.
            ObjectId textId = GetObjectId(db, handleid, true);

            //使用以写的方式打开该对象
            textEntity = trans.GetObject(textId, OpenMode.ForWrite) as Entity;
            return SetTextString(textEntity, textString);
        }

        /// <summary>
        /// 设置字样的值
        /// </summary>
        public static Entity SetTextString(Entity textEntity, string textString)
        {
            // MText is written through Contents, so formatting codes in textString are kept;
            // DBText uses TextString. Any other entity is returned unchanged.
            if (textEntity is MText)
            {
                MText mText = textEntity as MText;
                mText.Contents = textString;
            }
            else if (textEntity is DBText)
            {
                DBText dbText = textEntity as DBText;
                dbText.TextString = textString;
            }

            return textEntity;
        }

        /// <summary>
        /// 获取文字对象的文字
        /// </summary>
        public static string GetTextString(Entity ent)
        {
            if (ent is MText)
            {
                // MText is read through GetMTextText here, while the handle overload below returns
                // the raw Contents; a non-text entity gives null.
                return GetMTextText(ent as MText);
            }
            else if (ent is DBText)
            {
                return (ent as DBText).TextString;
            }
            return null;
        }

        /// <summary>
        /// 获取字样的值
        /// </summary>
        public static string GetTextString(Database db, DwgTransaction trans, long handleid)
        {
            string s = null;

            ObjectId txtid = GetObjectId(db, handleid, true);

            //使用以写的方式打开该对象
            Entity ent = trans.GetObject(txtid, OpenMode.ForWrite) as Entity;
            if (ent is MText)
            {
                MText mText = ent as MText;
                s = mText.Contents;
            }
            else if (ent is DBText)
            {
                DBText mText = ent as DBText;
                s = mText.TextString;
            }

            return s;
        }

        /// <summary>
        /// 删除要删除的对象
        /// </summary>
        /// <param name="trans">打开的CAD事务</param>
        /// <param name="delete_list">要删除的对象列表</param>
        public static void DeleteEntities(Database db, DwgTransaction trans, List<long> delete_list)
        {
            // Like the guard in the main CreateMText: nothing is deleted when Register() returns
            // true.
            if (!Prohibition.Register())
            {
                object locker = DwgLocker.GetGlobalLocker(db);
                Monitor.Enter(locker);
                try
                {
                    // Each entry is opened and erased separately; a failure is logged and the loop
                    // goes on, so one bad identifier does not stop the others.
                    if (delete_list.Count > 0)
                    {
                        ObjectIdCollection ids = new ObjectIdCollection();
                        foreach (long handleid in delete_list)
                        {

                            try
                            {
                                Entity Entity_to_delete = GetDBObject(db, trans, handleid, OpenMode.ForWrite) as Entity;
                                if (null != Entity_to_delete)
                                {
                                    Entity_to_delete.Erase();
                                    // Only entities that were actually opened and erased reach the
                                    // collection passed to Purge.
                                    ids.Add(Entity_to_delete.ObjectId);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Write(ex);
                            }
                        }
                        //如果实体已经被erase过，则这个函数就没有什么用了
                        db.Purge(ids);
                    }
                }
                finally
                {
                    Monitor.Exit(locker);
                }
            }
        }

        /// <summary>
        /// 根据明细表行来获取字样的文字高度
        /// </summary>
        public static double GetFontSize(DataRow dr)
        {
            // An empty, unparsable or below-1 size gives 2.5: "0.8" and "" give 2.5, while "3.5"
            // stays 3.5. TryParse uses the current culture.
            string size = dr[DataUtility.PropertyFontSize].ToString();
            double fontSize = 0;
            double.TryParse(size, out fontSize);
            fontSize = fontSize < 1 ? 2.5 : fontSize;

            return fontSize;
        }

        #region 添加字样（MText）到图形文件

        /// <summary>
        /// 通过明细属性行的信息创建字样实体
        /// </summary>
        /// <param name="isSignProperty">是否会签或设计属性对象</param>
        public static Entity CreateMText(BlockReference blockRefObj, Database db, DwgTransaction trans, double[] beginDefinePoint, double[] endDefinePoint, DataRow dr, string valueField, string toLayer, double scale, bool isSignProperty, bool isBlockProperty)
        {
            object locker = DwgLocker.GetGlobalLocker(db);
            Monitor.Enter(locker);
            try
            {
                double rotate = 0;
                double[] block_begin_point = null;
                double[] block_end_point = null;
                // Block properties keep definition coordinates with scale 1 and no rotation. Other
                // rows take their rotation from the row and have their points mapped through
                // LocatePoint against blockRefObj.
                if (isBlockProperty)
                {
                    scale = 1;
                    rotate = 0;
                    block_begin_point = beginDefinePoint;
                    block_end_point = endDefinePoint;
                }
                else
                {
                    rotate = GetRotateValue(dr);
                    block_begin_point = LocatePoint(blockRefObj, beginDefinePoint);
                    block_end_point = LocatePoint(blockRefObj, endDefinePoint);
                }

                double[] minPoint = null;
                double[] maxPoint = null;
                string propertyName = dr[DataUtility.PropertyFieldName].ToString();
                string text = dr[valueField].ToString();
                double fontSize = GetFontSize(dr);
                // An empty style cell falls back to DwgDefine.DefaultTextStyle.
                string textStyle = string.IsNullOrEmpty(dr[DataUtility.PropertyTextStyle].ToString()) ? DwgDefine.DefaultTextStyle : dr[DataUtility.PropertyTextStyle].ToString();
                // A positive rotation measures the Y extent, and zero or negative measures the X
                // extent, minus a 2 * scale margin. For begin (10,0), end (40,5) and scale 1: with
                // rotate 0 the width is 30 - 2 = 28; with rotate > 0 it is 5 - 2 = 3.
                double width = (rotate > 0 ? Math.Abs(block_end_point[1] - block_begin_point[1]) : Math.Abs(block_end_point[0] - block_begin_point[0])) - 2 * scale;

                //判断长宽,最长长度
                GetMinAndMaxPoint(block_begin_point, block_end_point, out minPoint, out maxPoint);

                AttachmentPoint attachmentPoint;
                double[] location;
                // A non-sign property whose field name occurs anywhere inside
                // s_NonPlottablePropertys (a case-insensitive substring search) is moved to
                // DwgDefine.NoPlotLayer; an empty field name is found at index 0.
                if (!isSignProperty)
                {
                    if (!string.IsNullOrEmpty(CadUtility.s_NonPlottablePropertys))
                    {
                        int index = CadUtility.s_NonPlottablePropertys.IndexOf(propertyName, StringComparison.OrdinalIgnoreCase);
                        if (index > -1)
                        {
                            toLayer = DwgDefine.NoPlotLayer;
                        }
                    }
                }
                // blockType 0 means the PropertyGarrayBlock fallback in GetAttachmentPoint is
                // never used from here.
                attachmentPoint = GetAttachmentPoint(dr, 0);
                location = GetAttachmentPoint(attachmentPoint, minPoint, maxPoint);

                // isBlockProperty is passed on so the final overload chooses the block definition
                // or model space and skips the rotations for block text.
                return CreateMText(blockRefObj, db, trans, location, propertyName, text, fontSize, textStyle, toLayer, width, scale, rotate, attachmentPoint, isBlockProperty);
            }
            finally
            {
                Monitor.Exit(locker);
            }
        }

        public static AttachmentPoint GetAttachmentPoint(DataRow propertyRow, int blockType)
        {
            // When Register() returns true, MiddleCenter is returned without reading the row.
            if (Prohibition.Register()) return AttachmentPoint.MiddleCenter;

            string garrayType = DataUtility.GetValue(propertyRow, DataUtility.PropertyGarrayValue);
            // The block column is read only when the value column is empty and blockType is 1.
            if (string.IsNullOrEmpty(garrayType) && blockType == 1)
            {
                garrayType = DataUtility.GetValue(propertyRow, DataUtility.PropertyGarrayBlock);
            }

            AttachmentPoint mAttachmentPoint = AttachmentPoint.MiddleCenter;
            if (string.IsNullOrEmpty(garrayType))
            {
                return mAttachmentPoint;
            }

            //很多属性在右边，但是填写“左中”,明细配置失误
            if (garrayType.Equals("左中", StringComparison.OrdinalIgnoreCase) || garrayType.Contains("中左"))
            {
                mAttachmentPoint = AttachmentPoint.MiddleCenter;
            }
            else if (garrayType.Equals("左下", StringComparison.OrdinalIgnoreCase) || garrayType.Contains("下左"))
            {
                mAttachmentPoint = AttachmentPoint.MiddleLeft;
            }
            else if (garrayType.Equals("左上", StringComparison.OrdinalIgnoreCase) || garrayType.Contains("上左"))
            {
                mAttachmentPoint = AttachmentPoint.MiddleRight;
            }
            return mAttachmentPoint;
        }

        /// <summary>
        /// Convenience overload that always passes isBlockProperty as false: the text goes to model
        /// space, and the text and block rotations are applied.
        /// </summary>
        public static Entity CreateMText(BlockReference blockRefObj, Database db, DwgTransaction trans, double[] location, string propertyName, string text, double fontSize, string textStyle, string layer, double width, double scale, double txtRotate, AttachmentPoint attachmentPoint)
        {
            Entity mText = null;
            bool isBlockProperty = false;
            mText = CreateMText(blockRefObj, db, trans, location, propertyName, text, fontSize, textStyle, layer, width, scale, txtRotate, attachmentPoint, isBlockProperty);
            return mText;
        }

        public static Entity CreateMText(BlockReference blockRefObj, Database db, DwgTransaction trans, double[] location, string propertyName, string text, double fontSize, string textStyle, string layer, double width, double scale, double txtRotate, AttachmentPoint attachmentPoint, bool isBlockProperty)
        {
            object locker = DwgLocker.GetGlobalLocker(db);
            Monitor.Enter(locker);

            try
            {
                Entity enty = null;

                BlockTableRecord btr = null;

                // Repeats the scale guard because this overload can be called directly.
                if (scale <= 0)
                {
                    scale = 1;
                }

                // An empty layer name falls back to DwgDefine.DefaultLayer.
                if (string.IsNullOrEmpty(layer))
                {
                    layer = DwgDefine.DefaultLayer;
                }

                if (isBlockProperty)
                {
                    // Block-property text goes into the BlockTableRecord that blockRefObj
                    // references rather than into the current model space.
                    btr = trans.GetObject(blockRefObj.BlockTableRecord, OpenMode.ForWrite) as BlockTableRecord;
                }
                else
                {
                    btr = BlockHelper.GetCurrModelSpaceBlock(trans, db, OpenMode.ForWrite);
                }
                // A DBText is made only when the field name matches TxtEntityPropertyFieldName and
                // BIMConfig.IsDrawingNoMText is false; every other case produces MText.
                bool IsCreateTxtEntity = string.Equals(propertyName, CommonLib.CommonAPI.TxtEntityPropertyFieldName, StringComparison.OrdinalIgnoreCase); //根据CAD块属性地址判断是否创建DBText而非MText对象
                TextStyleTable textStyles = trans.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                // Surrounding whitespace is trimmed; null text stays null.
                if (!string.IsNullOrEmpty(text))
                {
                    text = text.Trim();
                }
                if (IsCreateTxtEntity && !BIMConfig.IsDrawingNoMText)
                {
                    DBText txtEntity = new DBText();
                    txtEntity.TextString = text;
                    txtEntity.Position = new Point3d(location);
                    txtEntity.Layer = layer;
                    SetTextStyleId(db, trans, txtEntity, textStyle);                //a.
                    // The height is the row's font size times the scale, so 2.5 at scale 2 gives
                    // 5.
                    txtEntity.Height = fontSize * scale;
                    // With a horizontal mode other than left, the DBText is placed by its
                    // AlignmentPoint, which is why location is set there as well as in Position.
                    txtEntity.HorizontalMode = TextHorizontalMode.TextMid;          //b.
                    txtEntity.AlignmentPoint = new Point3d(location);               //c.设置AlignmentPoint属性前a、b、c三项不能颠倒

                    enty = txtEntity;
                }
                else
                {
                    MText mText = new MText();
                    mText.Contents = text;
                    mText.Location = new Point3d(location);
                    // The attachment decides which point of the text box sits on location; Width
                    // limits wrapping to the width computed by the caller.
                    mText.Attachment = attachmentPoint;
                    mText.Layer = layer;

                    SetTextStyleId(db, trans, mText, textStyle);

                    mText.TextHeight = fontSize * scale;
                    mText.Width = width;
                    enty = mText;
                }

                if (isBlockProperty)
                {
                    //不需要转换
                }
                else
                {
                    // Only a positive text rotation is applied, about the text's own location. The
                    // block rotation is applied afterwards about the insertion point, so the text
                    // turns with a rotated block.
                    if (txtRotate > 0)
                    {
                        Matrix3d matrix = Matrix3d.Rotation(txtRotate, Vector3d.ZAxis, new Point3d(location));
                        enty.TransformBy(matrix);
                    }

                    if (blockRefObj.Rotation != 0)
                    {
                        Matrix3d matrix = Matrix3d.Rotation(blockRefObj.Rotation, Vector3d.ZAxis, blockRefObj.Position);
                        enty.TransformBy(matrix);
                    }
                }

                // The entity is appended and registered with the caller's transaction, so it is
                // committed or discarded with that transaction.
                btr.AppendEntity(enty);
                trans.AddNewlyCreatedDBObject(enty, true);

                return enty;
            }
            finally
            {
                Monitor.Exit(locker);
            }
        }

        /// <summary>
        /// 将point旋转为与blockRefObj块参照的角度一致
        /// </summary>
        public static double[] RotatePoint(BlockReference blockRefObj, double[] point)
        {
            // Uses the block's insertion point as the centre of rotation.
            double[] basePoint = new double[] { blockRefObj.Position.X, blockRefObj.Position.Y, blockRefObj.Position.Z };

            return RotatePoint(blockRefObj.Rotation, basePoint, point);
        }

        /// <summary>
        /// 将point旋转指定点basePoint一定的角度
        /// </summary>
        public static double[] RotatePoint(double rotation, double[] basePoint, double[] point)
        {
            // At zero rotation the same array instance is returned; otherwise a new array is
            // returned, rotated about Z through basePoint. For example, π/2 about (0,0,0) takes
            // (1,0,0) to (0,1,0).
            if (rotation != 0)
            {
                double rotate = rotation;
                Matrix3d matrix = Matrix3d.Rotation(rotate, Vector3d.ZAxis, new Point3d(basePoint));
                Point3d pt = new Point3d(point);
                pt = pt.TransformBy(matrix);
                point = new double[] { pt.X, pt.Y, pt.Z };
            }

            return point;
        }

        #endregion
    }
}
