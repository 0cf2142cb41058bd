/*
 * Collects text and block data from AutoCAD drawings and serves cached block catalogue tables to
 * the rest of CadUtility. The selection helpers pick entities through the COM API. They then
 * reopen those entities through the managed database, inside a DwgLocker and DwgTransaction pair,
 * to read text and extents into a DataTable with handle, text, pointMin and pointMax columns. The
 * block catalogue, the property tables and the seal set are fetched on first use and kept in
 * static fields guarded by s_cacheLocker; ClearBlockCache drops them and reloads part of them. The
 * remaining helpers normalise drawing name and number rows and route every GetDwgProperty overload
 * into ExtractDrawingBlocks.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Interop;
    using Autodesk.AutoCAD.Interop.Common;
    using Autodesk.AutoCAD.Runtime;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Threading;
    using Exception = System.Exception;

    public static partial class CadUtility
    {
        /// <summary>
        /// Appends at most one row for the given entity to dt, which must already have the handle,
        /// text, pointMin and pointMax columns built by SelectTextEntity or SelectTextEntitys.
        /// MText and single-line text supply their own string. Any other entity is exploded, and
        /// the strings of its text pieces are concatenated with no separator; nothing is added when
        /// that yields no text. Each corner is stored as the double array from Point3d.ToArray.
        /// </summary>
        private static void AddTextEntity(DataTable dt, AcadEntity entity, Document doc)
        {
            // The COM handle is a hexadecimal string, so it is parsed base 16 to match the Int64
            // stored from Handle.Value; handle "2A3" becomes the filter "handle = 675". A match
            // means the entity is already in dt, so selecting the same object twice adds no second
            // row.
            DataRow[] drs = dt.Select("handle = " + Convert.ToInt64(entity.Handle, 16).ToString());
            if (drs.Length > 0)
            {
                return;
            }

            // The document is locked by name and a transaction is opened on its database; both are
            // released by the using blocks after Commit runs.
            using (DwgLocker docLocker = new DwgLocker(doc.Name))
            {
                using (DwgTransaction transaction = new DwgTransaction(doc.Database, docLocker))
                {
                    try
                    {
                        if (entity is AcadMText)
                        {
                            AcadMText acadMText = entity as AcadMText;
                            // The COM wrapper only supplies the ObjectID; the managed MText is
                            // reopened read-only inside the transaction to read its text and
                            // extents.
                            MText mText = DwgHelper.GetDBObject(doc.Database, transaction, acadMText.ObjectID, OpenMode.ForRead) as MText;

                            //得到坐标
                            Extents3d ext = DwgHelper.GetExtents3d(mText);

                            DataRow row = dt.NewRow();
                            row["text"] = DwgHelper.GetMTextText(mText);
                            row["handle"] = mText.Handle.Value;
                            row["pointMin"] = ext.MinPoint.ToArray();
                            row["pointMax"] = ext.MaxPoint.ToArray();
                            dt.Rows.Add(row);
                        }
                        else if (entity is AcadText)
                        {
                            AcadText acadText = entity as AcadText;
                            DBText dbtext = DwgHelper.GetDBObject(doc.Database, transaction, acadText.ObjectID, OpenMode.ForRead) as DBText;

                            //得到坐标
                            Extents3d ext = DwgHelper.GetExtents3d(dbtext);

                            DataRow row = dt.NewRow();
                            row["text"] = dbtext.TextString;
                            row["handle"] = dbtext.Handle.Value;
                            row["pointMin"] = ext.MinPoint.ToArray();
                            row["pointMax"] = ext.MaxPoint.ToArray();
                            dt.Rows.Add(row);
                        }
                        else
                        {
                            // Blocks and other compound entities fall through to here.
                            // ExplodeAndGetAllTextEntity fills knowEnts and unknowEnts, and only
                            // knowEnts is read afterwards.
                            StringBuilder allText = new StringBuilder();
                            List<Entity> unknowEnts = new List<Entity>();
                            List<Entity> knowEnts = new List<Entity>();

                            DBObject entObj = DwgHelper.GetDBObject(doc.Database, transaction, entity.ObjectID, OpenMode.ForRead);
                            DwgHelper.ExplodeAndGetAllTextEntity(transaction, entObj, knowEnts, unknowEnts, null);
                            foreach (Entity ent in knowEnts)
                            {
                                string text = DwgHelper.GetTextString(ent);
                                if (!string.IsNullOrEmpty(text))
                                {
                                    allText.Append(text);
                                }
                            }
                            // The row uses the handle and extents of the original entity, not of
                            // its pieces, so a block whose text pieces are "A", "", "C" yields one
                            // row with text "AC".
                            if (allText.Length > 0)
                            {
                                //得到坐标
                                Extents3d ext = DwgHelper.GetExtents3d(entObj as Entity);

                                DataRow row = dt.NewRow();
                                row["text"] = allText.ToString();
                                row["handle"] = entObj.Handle.Value;
                                row["pointMin"] = ext.MinPoint.ToArray();
                                row["pointMax"] = ext.MaxPoint.ToArray();
                                dt.Rows.Add(row);
                            }
                        }
                    }
                    finally
                    {
                        // Commit sits in finally, so the transaction is ended by Commit on every
                        // path out of the try, including when reading the entity throws.
                        transaction.Commit();// 如果嵌套调用transaction.Dispose，会抛异常
                    }
                }
            }
        }
        /// <summary>
        /// Prompts for one entity through SelectEntity and returns its text row. The table comes
        /// back empty but with its columns in place when the document is not found, nothing is
        /// selected, or the entity has no text.
        /// </summary>
        public static DataTable SelectTextEntity(string dwgFilePath, string text)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("handle", typeof(Int64));
            dt.Columns.Add("text", typeof(string));
            dt.Columns.Add("pointMin", typeof(double[]));
            dt.Columns.Add("pointMax", typeof(double[]));
            Document doc = DwgHelper.GetArxDocument(dwgFilePath);
            if (doc == null)
            {
                return dt;
            }

            AcadEntity entMText = SelectEntity(dwgFilePath, text);
            if (entMText == null)
            {
                return dt;
            }

            AddTextEntity(dt, entMText, doc);

            return dt;
        }
        /// <summary>
        /// Same as SelectTextEntity but for a multiple selection; repeated handles collapse to one
        /// row through the check in AddTextEntity. The outer DwgLocker on the file path is held for
        /// the whole loop, while each AddTextEntity call opens its own locker on doc.Name and its
        /// own transaction.
        /// </summary>
        public static DataTable SelectTextEntitys(string dwgFilePath, string selText)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("handle", typeof(Int64));
            dt.Columns.Add("text", typeof(string));
            dt.Columns.Add("pointMin", typeof(double[]));
            dt.Columns.Add("pointMax", typeof(double[]));
            Document doc = DwgHelper.GetArxDocument(dwgFilePath);
            if (doc == null)
            {
                return dt;
            }

            List<AcadEntity> entitys = SelectEntitys(dwgFilePath, selText);
            using (DwgLocker docLocker = new DwgLocker(dwgFilePath))
            {
                foreach (AcadEntity entity in entitys)
                {
                    AddTextEntity(dt, entity, doc);
                }
            }

            return dt;
        }

        /// <summary>
        /// 选择对象并返回其坐标（x1 y1 x2 y2）
        /// </summary>
        public static void SelectBlockInfo(string dwgFilePath, out string blockName, out Object startPoint, out Object endPoint)
        {
            // The handle is discarded here. Callers of this public form get only the block name
            // and the two corner points, which stay null when nothing usable is picked.
            long handle = 0;
            SelectBlockInfo(dwgFilePath, out handle, out blockName, out startPoint, out endPoint);
        }
        /// <summary>
        /// Lets the user pick one object and, if it is a block reference, returns its handle, name
        /// and bounding corners. All outputs start as 0 or null and keep those values on the early
        /// returns. The whole prompt runs under the drawing's global locker, which finally releases
        /// even when GetEntity or the document calls throw.
        /// </summary>
        internal static void SelectBlockInfo(string dwgFilePath, out long handle, out string blockName, out Object startPoint, out Object endPoint)
        {
            DoCancel();//修正选择对象时，按两次ESC后，屏幕消失问题

            handle = 0;
            blockName = null;
            startPoint = null;
            endPoint = null;

            object locker = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(locker);
            try
            {
                // With an empty path the active COM document is used as is. Otherwise the named
                // drawing is opened, activated and looked up, and a null lookup ends the call with
                // the defaults.
                AcadDocument doc = CadApp.s_CadApp.ActiveDocument;
                if (!string.IsNullOrEmpty(dwgFilePath))
                {
                    //打开图纸
                    OpenDocument(dwgFilePath);
                    //激活图纸
                    ActivateDocument(dwgFilePath);
                    doc = DwgHelper.GetAcadDocument(dwgFilePath);
                }
                if (doc == null)
                {
                    return;
                }

                // The CAD window is brought to the foreground before GetEntity shows its prompt,
                // with the keyword string as the prompt text.
                SwitchToThisWindow();
                object obj = null;
                object pickedPoint = null;
                object keyword = "请选择对象";
                doc.Utility.GetEntity(out obj, out pickedPoint, keyword);

                // A picked object that is not a block reference, such as plain text or a line,
                // ends the call with only the defaults, and Cancel is not reached on this path.
                AcadBlockReference br = obj as AcadBlockReference;
                if (br == null)
                {
                    return;
                }

                // The hexadecimal handle is parsed the same way as in AddTextEntity, so "1F"
                // becomes 31; that value is what BlockHelper uses to reopen the block below.
                handle = Convert.ToInt64(br.Handle, 16);
                blockName = br.Name;

                // Extents are read first through the managed database. If anything on that path
                // throws, such as a null arxDoc or a failed block lookup, the COM GetBoundingBox
                // of the picked reference fills startPoint and endPoint instead.
                try
                {
                    Document arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
                    using (DwgLocker docLocker = new DwgLocker(arxDoc))
                    {
                        using (DwgTransaction transaction = new DwgTransaction(arxDoc.Database, docLocker))
                        {
                            try
                            {
                                BlockReference arxBr = BlockHelper.GetBlockReference(arxDoc.Database, transaction, handle);
                                //得到坐标
                                DwgHelper.GetExtents3d(arxBr, out startPoint, out endPoint);
                            }
                            finally
                            {
                                transaction.Commit();// 如果嵌套调用transaction.Dispose，会抛异常
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    br.GetBoundingBox(out startPoint, out endPoint);
                }

                // Cancel runs only after a block reference was picked and its corners were read.
                Cancel();
            }
            finally
            {
                Monitor.Exit(locker);
            }
        }

        /// <summary>
        /// 图块动态属性
        /// </summary>
        internal static DataTable AllBlockPropertys
        {
            get
            {
                // The table is loaded from the data service on first read and returned from
                // s_cacheTable2 until ClearBlockCache resets it. A null result is not kept, so the
                // next read calls the service again.
                object lockObj = s_cacheLocker;
                Monitor.Enter(lockObj);
                try
                {
                    if (s_cacheTable2 == null)
                    {
                        s_cacheTable2 = WebService.CallDataTable(DataService.DataServiceUrl, "com.bim.cad.render", null, null);
                    }
                    return s_cacheTable2;
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// 所有块
        /// </summary>
        internal static Dictionary<string, DataRow> AllBlockList
        {
            get
            {
                // Built from AllBlocks on first read and keyed by block_name in upper case, so
                // lookups such as IsExternalRefBlock ignore case. If two rows differ only in case,
                // the later row replaces the earlier one. Reading AllBlocks re-enters
                // s_cacheLocker, which Monitor allows on the same thread.
                object lockObj = s_cacheLocker;
                Monitor.Enter(lockObj);
                try
                {
                    if (s_AllBlockList == null)
                    {
                        s_AllBlockList = new Dictionary<string, DataRow>();
                        foreach (DataRow row in AllBlocks.Rows)
                        {
                            string key = row["block_name"].ToString().ToUpper();
                            s_AllBlockList[key] = row;
                        }
                    }
                    return s_AllBlockList;
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }
            }
        }
        internal static DataTable AllBlocks
        {
            get
            {
                // The block catalogue read by GetBlockInfo, the drawing-name lookups and
                // AllBlockList; it is filled from the service on first read and kept until
                // cleared.
                object lockObj = s_cacheLocker;
                Monitor.Enter(lockObj);
                try
                {
                    if (s_cacheTable1 == null)
                    {
                        s_cacheTable1 = WebService.CallDataTable(DataService.DataServiceUrl, "com.bim.cad.getblocks", null, null);
                    }
                    return s_cacheTable1;
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// 图块属性字典
        /// </summary>
        internal static DataTable AllBlockPropertyDic
        {
            get
            {
                // Read by GetUserLinkProperty; it is loaded lazily and cached the same way as the
                // other tables.
                object lockObj = s_cacheLocker;
                Monitor.Enter(lockObj);
                try
                {
                    if (s_cacheTable3 == null)
                    {
                        s_cacheTable3 = WebService.CallDataTable(DataService.DataServiceUrl, "com.bim.cad.propertyDic", null, null);
                    }
                    return s_cacheTable3;
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }
            }
        }
        internal static DataSet AllSealsDic
        {
            get
            {
                // Comes from DataUtility.GetSealsDic rather than the web service, but shares the
                // same lock and lazy-load rule as the tables.
                object lockObj = s_cacheLocker;
                Monitor.Enter(lockObj);
                try
                {
                    if (s_cacheSet == null)
                    {
                        s_cacheSet = DataUtility.GetSealsDic();
                    }
                    return s_cacheSet;
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        #region block
        /// <summary>
        /// Disposes and nulls each cached table, the set and the block dictionary. It then rebuilds
        /// AllBlockList, which also reloads AllBlocks, and AllBlockPropertys before the lock is
        /// released. AllBlockPropertyDic and AllSealsDic stay null until their next read. Because
        /// the getters re-enter the same lock, readers using the getters cannot observe the fields
        /// between the reset and the reload.
        /// </summary>
        internal static void ClearBlockCache()
        {

            object lockObj = s_cacheLocker;
            Monitor.Enter(lockObj);
            try
            {
                if (s_cacheTable1 != null)
                {
                    s_cacheTable1.Dispose();
                    s_cacheTable1 = null;
                }
                if (s_cacheTable2 != null)
                {
                    s_cacheTable2.Dispose();
                    s_cacheTable2 = null;
                }
                if (s_cacheTable3 != null)
                {
                    s_cacheTable3.Dispose();
                    s_cacheTable3 = null;
                }
                if (s_AllBlockList != null)
                {
                    // The dictionary holds rows of the catalogue table that was just disposed, so
                    // it is cleared and rebuilt rather than kept.
                    s_AllBlockList.Clear();
                    s_AllBlockList = null;
                }

                if (s_cacheSet != null)
                {
                    s_cacheSet.Dispose();
                    s_cacheSet = null;
                }
                object blockList = AllBlockList;
                object blockPropertys = AllBlockPropertys;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }

        /// <summary>
        /// Finds the rows whose code equals userProperty in AllBlockPropertyDic and returns the
        /// modifydby value as the user and the changedate value as the date. Both outputs stay null
        /// when the table is missing, lacks either column, or has no match. With several matches
        /// the first row is used.
        /// </summary>
        internal static void GetUserLinkProperty(string userProperty, out string linkSignUserEn, out string linkSignDateEn)
        {
            linkSignDateEn = null;
            linkSignUserEn = null;
            DataTable dt = CadUtility.AllBlockPropertyDic;
            if (dt == null)
            {
                return;
            }
            if (!dt.Columns.Contains("changedate"))
            {
                return;
            }
            if (!dt.Columns.Contains("modifydby"))
            {
                return;
            }
            DataRow[] drs = dt.Select("code='" + userProperty + "'");
            if (drs.Length == 0)
            {
                return;
            }

            linkSignDateEn = drs[0]["changedate"].ToString();
            linkSignUserEn = drs[0]["modifydby"].ToString();
        }

        /// <summary>
        /// Returns the id of the block's catalogue row and sets blockType from block_type. Both are
        /// -1 when the block is not found, and an empty or DBNull block_type gives 0, so "3" gives
        /// 3 and "" gives 0.
        /// </summary>
        internal static int GetBlockTemplateID(string blockName, out int blockType)
        {
            DataRow dr = CadUtility.GetBlockInfo(blockName);
            blockType = dr == null ? -1 : (dr["block_type"].ToString() == string.Empty ? 0 : Convert.ToInt32(dr["block_type"]));
            return dr == null ? -1 : Convert.ToInt32(dr["id"]);
        }
        internal static int GetBlockType(string blockName)
        {
            DataRow dr = CadUtility.GetBlockInfo(blockName);
            return dr == null ? -1 : (dr["block_type"].ToString() == string.Empty ? 0 : Convert.ToInt32(dr["block_type"]));
        }
        /// <summary>
        /// Returns the first AllBlocks row whose block_name matches, or null. The name is placed
        /// inside single quotes in the filter text.
        /// </summary>
        internal static DataRow GetBlockInfo(string blockName)
        {
            DataTable dt = CadUtility.AllBlocks;
            DataRow[] drs = dt.Select(string.Format("block_name='{0}'", blockName));
            return drs.Length == 0 ? null : drs[0];
        }
        /// <summary>
        /// True when block_note or block_content contains the marker text; a null row gives false.
        /// </summary>
        internal static bool IsFengMian(DataRow blockRow)
        {
            return blockRow != null && (blockRow["block_note"].ToString().Contains("图纸封面") || blockRow["block_content"].ToString().Contains("图纸封面"));
        }
        /// <summary>
        /// A null row or an empty block_type counts as type 0, which the int overload treats as
        /// false.
        /// </summary>
        internal static bool IsMuLu(DataRow blockRow)
        {
            int type = blockRow == null ? 0 : (blockRow["block_type"].ToString() == string.Empty ? 0 : Convert.ToInt32(blockRow["block_type"]));
            return CadUtility.IsMuLu(type);
        }
        /// <summary>
        /// Only types 1, 2 and 3 return true; -1 from a missing block and 0 from an empty type both
        /// return false.
        /// </summary>
        internal static bool IsMuLu(int blockType)
        {
            switch (blockType)
            {
                case 1:
                case 2:
                case 3:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// 图块图号
        /// </summary>
        internal static string GetBlockDefaultDrawingName(string blockName)
        {
            // Returns null when the catalogue lacks the default_drawing_name column or no row
            // matches. A matching row holding DBNull gives an empty string.
            DataTable dt = CadUtility.AllBlocks;
            if (dt.Columns.Contains("default_drawing_name"))
            {
                DataRow[] drs = dt.Select(string.Format("block_name='{0}'", blockName));
                return drs.Length == 0 ? null : drs[0]["default_drawing_name"].ToString();
            }
            return null;
        }
        internal static string GetBlockDrawingNoSuffix(string blockName)
        {
            // Follows the same rule as the default drawing name, but reads the drawing_no_suffix
            // column.
            DataTable dt = CadUtility.AllBlocks;
            if (dt.Columns.Contains("drawing_no_suffix"))
            {
                DataRow[] drs = dt.Select(string.Format("block_name='{0}'", blockName));
                return drs.Length == 0 ? null : drs[0]["drawing_no_suffix"].ToString();
            }
            return null;
        }
        /// <summary>
        /// Reports whether any block reference in the file, as read by
        /// BlockHelper.GetBlockReference, has a name found in the block catalogue, compared without
        /// case through the upper-cased keys of AllBlockList. blockName gets the first such name in
        /// its original case. A missing file returns false without taking the lock.
        /// </summary>
        internal static bool IsExternalRefBlock(string dwgFilePath, out string blockName)
        {
            blockName = null;
            bool isExternalRef = false;
            if (!System.IO.File.Exists(dwgFilePath))
            {
                return false;
            }

            object locker = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(locker);
            try
            {
                DataTable dtBlock = BlockHelper.GetBlockReference(dwgFilePath, false);
                foreach (DataRow row in dtBlock.Rows)
                {
                    string name = row["name"].ToString();
                    if (CadUtility.AllBlockList.ContainsKey(name.ToUpper()))
                    {
                        isExternalRef = true;
                        blockName = name;
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(locker);
            }

            return isExternalRef;
        }
        #endregion
      
        /// <summary>
        /// Case-insensitive membership test, so layer "TITLE" matches the entry "title".
        /// </summary>
        public static bool IsDrawingNameLayers(List<string> layers, string layer)
        {
            foreach (string la in layers)
            {
                if (string.Equals(la, layer, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// A drawing number counts as empty when it is DBNull or the literal "N/A"; an empty string
        /// is not treated as empty by this check.
        /// </summary>
        public static bool IsEmptyDrawingNo(DataRow dr)
        {
            return dr["drawingNo"] == DBNull.Value || dr["drawingNo"].ToString() == "N/A";
        }
        public static bool IsEmptyDrawingName(DataRow dr)
        {
            return dr["drawingName"] == DBNull.Value || dr["drawingName"].ToString() == "N/A";
        }
        /// <summary>
        /// Replaces "N/A" with DBNull so later checks see a single empty form; a row that is
        /// already DBNull is rewritten with the same value.
        /// </summary>
        public static void ResetDrawingName(DataRow dr)
        {
            if (CadUtility.IsEmptyDrawingName(dr))
            {
                dr["drawingName"] = DBNull.Value;
            }
        }
        /// <summary>
        /// Only the first table of the set is normalised; this also holds for ResetDrawingNos.
        /// </summary>
        public static void ResetDrawingNames(DataSet dsDrawings)
        {
            foreach (DataRow dr in dsDrawings.Tables[0].Rows)
            {
                ResetDrawingName(dr);
            }
        }
        public static void ResetDrawingNos(DataSet dsDrawings)
        {
            foreach (DataRow dr in dsDrawings.Tables[0].Rows)
            {
                ResetDrawingNo(dr);
            }
        }
        public static void ResetDrawingNo(DataRow dr)
        {
            if (CadUtility.IsEmptyDrawingNo(dr))
            {
                dr["drawingNo"] = DBNull.Value;
            }
        }

        /// <summary>
        /// 太合同图块-找图名称
        /// </summary>
        public static string GetTMTCDrawingName(List<Entity> blockTextEntitys, out AcadEntity textEntity)
        {
            // Builds the drawing name from MText and single-line text on the configured
            // drawing-name layers. Each distinct non-empty content is kept once, in encounter
            // order, and the list goes to DataUtility.Join with a space, so texts "A", "B", "A"
            // give the list ["A", "B"]. textEntity ends as the COM form of the last matching text,
            // even if its content was empty or a repeat. It stays null when no layers are
            // configured or nothing matches.
            textEntity = null;
            List<string> values = new List<string>();
            List<string> layers = BIMConfig.GetDrawingNameLayers();
            if (layers.Count > 0)
            {
                foreach (Entity textEntity2 in blockTextEntitys)
                {
                    if (CadUtility.IsDrawingNameLayers(layers, textEntity2.Layer))
                    {
                        if (textEntity2 is MText)
                        {
                            textEntity = DwgHelper.GetAcadEntity(textEntity2);
                            AcadMText textEntityMText = textEntity as AcadMText;
                            string textContents = DwgHelper.GetTextContents(textEntityMText.TextString);
                            if (!string.IsNullOrEmpty(textContents) && !values.Contains(textContents))
                            {
                                values.Add(textContents);
                            }
                        }
                        else if (textEntity2 is DBText)
                        {
                            textEntity = DwgHelper.GetAcadEntity(textEntity2);
                            AcadText textEntityText = textEntity as AcadText;
                            string textContents = DwgHelper.GetTextContents(textEntityText.TextString);
                            if (!string.IsNullOrEmpty(textContents) && !values.Contains(textContents))
                            {
                                values.Add(textContents);
                            }
                        }
                    }
                }
            }
            return DataUtility.Join(values, " ");
        }

        /// <summary>
        /// 图名，图号
        /// </summary>
        public static void GetDwgProperty(bool isGetFromOpenDwg, string dwgFilePath, string prjNameDir, bool getSignValue, string signLayer, List<double[]> blockContainPoints, out string drawingName, out string drawingNo)
        {
            // Runs the full extraction and reads only the first row of the first table. A name or
            // number that is DBNull or "N/A" comes back as null, and with no rows both outputs
            // stay null.
            drawingName = null;
            drawingNo = null;
            DataSet dsDrawingInfo = null;
            DataSet dsPropertys = null;
            CadUtility.GetDwgProperty(isGetFromOpenDwg, dwgFilePath, prjNameDir, getSignValue, signLayer, blockContainPoints, out dsDrawingInfo, out dsPropertys);
            if (dsDrawingInfo != null && dsDrawingInfo.Tables[0].Rows.Count > 0)
            {
                DataRow dr = dsDrawingInfo.Tables[0].Rows[0];
                // DBNull.ToString gives an empty string, so the checks below are what turn DBNull
                // into null.
                drawingName = dr["drawingName"].ToString();
                drawingNo = dr["drawingNo"].ToString();
                if (dr["drawingName"] == DBNull.Value || dr["drawingName"].ToString() == "N/A")
                {
                    drawingName = null;
                }
                if (CadUtility.IsEmptyDrawingNo(dr))
                {
                    drawingNo = null;
                }
            }
        }

        /// <summary>
        /// 图名，图号，签名属性
        /// </summary>
        public static void GetDwgProperty(bool isGetFromOpenDwg, string dwgFilePath, string prjNameDir, bool getSignValue, string signLayer, List<double[]> blockContainPoints, out DataSet dsDrawingInfo, out DataSet dsPropertys)
        {
            // Forwards to ExtractDrawingBlocks with no space name, loading text, handle or layer
            // filters, with the extraction rule on and with the given blockContainPoints.
            dsDrawingInfo = null;
            dsPropertys = null;
            ExtractDrawingBlocks(isGetFromOpenDwg, dwgFilePath, prjNameDir, getSignValue, signLayer, null, null, null, null, true, blockContainPoints, out dsDrawingInfo, out dsPropertys);
        }

        /// <summary>
        /// 取图纸信息，供图纸交互面板类使用
        /// </summary>
        public static void GetDwgProperty(bool isGetFromOpenDwg, string dwgFilePath, string prjNameDir, bool getSignValue, string signLayer, string spacename, string loadingText, bool useExtractRule, out DataSet dsDrawingInfo, out DataSet dsPropertys)
        {
            // Adds null handle and layer filters and forwards to the overload below.
            GetDwgProperty(isGetFromOpenDwg, dwgFilePath, prjNameDir, getSignValue, signLayer, spacename, loadingText, null, null, useExtractRule, out dsDrawingInfo, out dsPropertys);
        }
        public static void GetDwgProperty(bool isGetFromOpenDwg, string dwgFilePath, string prjNameDir, bool getSignValue, string signLayer, string spacename, string loadingText, List<long> blockRefHandles, List<string> blockLayers, bool useExtractRule, out DataSet dsDrawingInfo, out DataSet dsPropertys)
        {
            // Forwards every argument to ExtractDrawingBlocks, passing no blockContainPoints.
            ExtractDrawingBlocks(isGetFromOpenDwg, dwgFilePath, prjNameDir, getSignValue, signLayer, spacename, loadingText, blockRefHandles, blockLayers, useExtractRule, null, out dsDrawingInfo, out dsPropertys);
        }

        /// <summary>
        /// 得到可利用布局
        /// </summary>
        public static List<string> GetLayoutSpaces(DataSet dsDrawingInfo, string dwgFilePath)
        {
            // Collects the distinct spacename values of rows whose filePath equals dwgFilePath,
            // ignoring case, in first-seen order. The space names themselves are compared with
            // exact case.
            List<string> spaceNames = new List<string>();
            foreach (DataRow dr in dsDrawingInfo.Tables[0].Rows)
            {
                if (dr["filePath"].ToString().Equals(dwgFilePath, StringComparison.OrdinalIgnoreCase))
                {
                    string spaceName = dr["spacename"].ToString();
                    if (!spaceNames.Contains(spaceName))
                    {
                        spaceNames.Add(spaceName);
                    }
                }
            }
            return spaceNames;
        }

        /// <summary>
        /// 得到可利用布局
        /// </summary>
        public static List<string> GetLayoutSpaces(DataSet dsDrawingInfo)
        {
            // Works like the overload above without the file filter, so the spaces from every
            // drawing in the set are merged into one list.
            List<string> spaceNames = new List<string>();
            foreach (DataRow dr in dsDrawingInfo.Tables[0].Rows)
            {
                string spaceName = dr["spacename"].ToString();
                if (!spaceNames.Contains(spaceName))
                {
                    spaceNames.Add(spaceName);
                }
            }
            return spaceNames;
        }
    }
}
