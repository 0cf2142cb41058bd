/*
 * Extracts title-frame block data from one drawing into two DataSets: one row per frame block in
 * the drawing table, plus the related symbol values in the sign table. It first resolves a
 * Database, either from the document already open in the editor or, when not read-only, by loading
 * the file from disk. It then lists block references and filters them by space, layer and
 * contained points. All text in the relevant spaces is collected once, and each frame claims the
 * texts whose centres fall inside its extents. For each frame it resolves a drawing number and
 * name from the block's property definitions, BIM rules and fallbacks, then writes the drawing row
 * and syncs the matching sign rows. All of this runs under a per-path lock, a document lock and
 * one transaction that is committed even on failure; a database loaded here is disposed at the
 * end.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Security.Cryptography;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using DBTransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// CAD工程图提取函数
    /// </summary>
    public static partial class CadUtility
    {
        /// <summary>
        /// 提取图纸中的图框块信息
        /// </summary>
        /// <param name="drawingFilePath">图纸</param>
        /// <param name="drawingDataSet">输出的图纸表</param>
        /// <param name="signDataSet">输出的符号值</param>
        private static void ExtractDrawingBlocks(bool isReadOnly, string drawingFilePath, string res_outDir, bool isSignLayerVisible, string extractID, string blockNames, string message, List<long> blockRefHandles, List<string> blockLayers, bool isBimRuleEnable, List<double[]> blockContainPoints, out DataSet drawingDataSet, out DataSet signDataSet)
        {
            // The lock object comes from the file path, so the whole extraction for that path,
            // including opening and disposing the database, runs inside this one critical section.
            object ___lock = DwgLocker.GetGlobalLocker(drawingFilePath);
            lock (___lock)
            {
                // Both outputs are cleared before anything can fail, so every early return below
                // hands the caller null DataSets rather than partial ones.
                drawingDataSet = null;
                signDataSet = null;
                Document arxDocument = null;
                Database drawingDataBase = null;
                bool isOpenNew = false;
                DoCancel();
                try
                {
                    if (string.IsNullOrEmpty(drawingFilePath))
                    {
                        return;
                    }
                    // The document is activated before the lookup; GetArxDocument returning null
                    // means the file is not open in the editor.
                    ActivateDocument(drawingFilePath);
                    arxDocument = DwgHelper.GetArxDocument(drawingFilePath);
                    if (arxDocument == null)
                    {
                        // In read-only mode only an already open document is used; a closed file
                        // is never loaded, and the outputs stay null.
                        if (isReadOnly)
                        {
                            return;
                        }
                        if (File.Exists(drawingFilePath))
                        {
                            // isOpenNew reports whether this call created the Database, and the
                            // outer finally uses it to decide on disposal.
                            drawingDataBase = DwgHelper.GetDatabase(drawingFilePath,
                                out isOpenNew, false);
                        }
                    }
                    else
                    {
                        // A Database that belongs to an open document is reused and must not be
                        // disposed here, so isOpenNew is forced to false.
                        isOpenNew = false;
                        drawingDataBase = arxDocument.Database;
                    }
                    // Reached with a null Database when the path does not exist or loading failed;
                    // the outputs are still null at this point.
                    if (drawingDataBase == null)
                    {
                        return;
                    }
                    //初始化数据集
                    CreateEmptyDrawingSet(isSignLayerVisible, ref drawingDataSet, ref signDataSet);

                    // Only the first table of each DataSet is used below; CreateEmptyDrawingSet is
                    // relied on to have created both with their columns.
                    DataTable drawingTable = drawingDataSet.Tables[0];
                    DataTable signTable = signDataSet.Tables[0];
                    // arxDocument can still be null here when the Database was loaded from disk,
                    // so the locker is built with whatever document was found.
                    using (DwgLocker locker = new DwgLocker(arxDocument))
                    {
                    // All reads and writes share this single transaction, which the inner finally
                    // commits even when extraction throws part-way.
                    using (DwgTransaction transactionManager = new DwgTransaction(drawingDataBase, locker)) //上锁
                    {
                        try
                        {
                            // The finally block further down turns the sign layer back off unless
                            // it is configured to stay visible, so this switch is always paired
                            // with a restore.
                            if (isSignLayerVisible)
                            {
                                //暂时无法获取绘图空间里文本的数据，
                                //打开符号层，绘图空间里文本可以获取到数据，获取完毕再关闭符号层
                                DwgHelper.SetSignLayerIsOff(drawingDataBase, transactionManager, false);
                            }
                            try
                            {
                                // Collects each distinct space that holds at least one block
                                // passing the space filter; the later text scan is limited to
                                // these spaces.
                                List<string> allSpaceNames = new List<string>();
                                string pspaceName = DwgHelper.GetFirstSpaceName();
                                string mspaceName = DwgHelper.GetCurrentSpaceName();

                                // When specific block handles are requested but no space names are
                                // given, the search is narrowed to the current space. For example,
                                // handles [0x2A3] with blockNames empty gives spaceNames =
                                // [current space name].
                                if (blockRefHandles != null && blockRefHandles.Count > 0 && string.IsNullOrEmpty(blockNames))
                                {
                                    blockNames = mspaceName;
                                }
                                // A null or empty result from Split disables space filtering in
                                // the selection loop.
                                List<string> spaceNames = DataUtility.Split(blockNames, ',');
                                // TILEMODE 1 switches the editor to model space whenever the first
                                // space name differs from the current one, ignoring case.
                                if (!string.Equals(pspaceName, mspaceName, StringComparison.OrdinalIgnoreCase))
                                {
                                    SendCommand(drawingFilePath, "tilemode 1 ");
                                }

                                int drawingID = 0;
                                bool isFindDrawingBlock = true;
                                //图纸文件名称
                                string drawingFileName = Path.GetFileName(drawingFilePath);

                                // GetBlockReference fills this list. It is only consulted later
                                // for template type 4 frames, when no enclosing block reference is
                                // found.
                                List<Polyline> outerPolylines = new List<Polyline>();
                                DataTable blockReferenceTable = null;

                                string binProjectValue = null;
                                string checkProjectValue = null;
                                // Both BIM rule patterns are read once per drawing and reused for
                                // every frame; they stay null when BIM rules are off.
                                if (isBimRuleEnable)
                                {
                                    binProjectValue = BIMConfig.GetBIMValue("工程名称BIM体系");
                                    checkProjectValue = BIMConfig.GetBIMValue("负责人提取规则");
                                }

                                using (new Progress("正在解析图框范围与图纸文件..."))
                                {
                                    // The file ID is derived from the path together with the
                                    // current project ID and is stamped on every drawing and sign
                                    // row.
                                    drawingID = DataUtility.GetFileID(drawingFilePath, WebService.s_Proj_id);

                                    // Each returned row holds a space name and the BlockReference
                                    // object itself. The selection loop reads both by column, and
                                    // row order sets the order of the output rows.
                                    blockReferenceTable = BlockHelper.GetBlockReference(drawingFilePath, drawingDataBase,
                                        transactionManager, blockRefHandles,
                                        outerPolylines, isFindDrawingBlock);
                                }

                                // The counter is sized to every block reference found, while Next
                                // is called only for rows that pass the filters below.
                                using (Progress progress = new Progress(blockReferenceTable.Rows.Count, string.IsNullOrEmpty(message) ? "str373112" : message))
                                {
                                    // Both lists start empty before the collector callback runs.
                                    // They are read in parallel by index, so entry i of each must
                                    // describe the same text.
                                    jh textCollector = new jh();
                                    List<DataRow> drawingBlockRows = new List<DataRow>();
                                    textCollector.allTextEntitys = new List<Entity>();
                                    textCollector.allTextSpaces = new List<string>();

                                    //筛选符合空间、图层与包含点的图框块
                                    foreach (DataRow blockRow in blockReferenceTable.Rows)
                                    {
                                        string spaceName = blockRow["str373138"].ToString();
                                        // A block whose space is not in a non-empty spaceNames
                                        // list is dropped before its space is recorded.
                                        if (spaceNames != null && spaceNames.Count > 0 && !spaceNames.Contains(spaceName))
                                        {
                                            continue;
                                        }
                                        // The space is recorded before the layer and point checks,
                                        // so text in a space is still collected even if every
                                        // block there is later rejected.
                                        if (!allSpaceNames.Contains(spaceName))
                                        {
                                            allSpaceNames.Add(spaceName);
                                        }
                                        BlockReference blockRef = blockRow["str373152"] as BlockReference;
                                        // Layers are compared in upper case, so blockLayers
                                        // entries only match when written in upper case. A null
                                        // list means no layer filter, while an empty non-null list
                                        // rejects every block.
                                        if (blockLayers != null && !blockLayers.Contains(blockRef.Layer.ToUpper()))
                                        {
                                            continue;
                                        }
                                        // A block is kept when its extents contain at least one of
                                        // the given points; a null or empty list keeps every
                                        // block.
                                        if (blockContainPoints != null && blockContainPoints.Count > 0)
                                        {
                                            Extents3d blockExtents = DwgHelper.GetExtents3d(blockRef);
                                            if (!DwgHelper.ContainsAnyPoint(blockExtents, blockContainPoints))
                                            {
                                                continue;
                                            }
                                        }
                                        drawingBlockRows.Add(blockRow);
                                    }

                                    //找出所有的文本
                                    if (drawingBlockRows.Count > 0)
                                    {
                                        // The text scan walks the recorded spaces once for all
                                        // frames instead of once per frame, and it is skipped
                                        // entirely when no block survived the filters.
                                        DwgHelper.GetEntityRecords(drawingFilePath, drawingDataBase, transactionManager, OpenMode.ForRead,
                                            allSpaceNames, false, new DwgHelper.AfterGetEntityRecord(textCollector.CollectText));
                                    }

                                    foreach (DataRow blockRow in drawingBlockRows)
                                    {
                                        progress.Next();
                                        string blockName = null;
                                        string blockDefName = null;
                                        string xrefPath = null;
                                        string spaceName = blockRow["str373166"].ToString();
                                        BlockReference blockRef = blockRow["str373180"] as BlockReference;
                                        string rawBlockName = BlockHelper.GetBlockName(blockRef);
                                        // Both names start as the upper-cased block name because
                                        // AllBlockList is keyed in upper case; blockDefName may
                                        // later be replaced by the definition name resolved from
                                        // an external reference.
                                        blockName = blockDefName = rawBlockName.ToUpper();

                                        // A block missing from AllBlockList is only processed if
                                        // it is an external reference. Its path must contain the
                                        // fixed marker, res_outDir must be non-empty, and
                                        // IsExternalRefBlock must resolve a definition name;
                                        // otherwise the row is skipped without output.
                                        if (!AllBlockList.ContainsKey(blockName))
                                        {
                                            bool isSkip = true;
                                            AcadEntity acadEntity = DwgHelper.GetAcadEntity(blockRef);
                                            if (acadEntity is AcadExternalReference)
                                            {
                                                AcadExternalReference xref = acadEntity as AcadExternalReference;
                                                if (!string.IsNullOrEmpty(res_outDir) && xref.Path.Contains("str373194"))
                                                {
                                                    string xrefFullPath = GetXrefFullPath(drawingFilePath, xref.Path, res_outDir);
                                                    if (IsExternalRefBlock(xrefFullPath, out blockDefName))
                                                    {
                                                        isSkip = false;
                                                        xrefPath = xrefFullPath;
                                                    }
                                                }
                                            }
                                            if (isSkip)
                                            {
                                                continue;
                                            }
                                        }

                                        DataRow blockInfoRow = null;
                                        // blockInfoRow stays null when even the resolved
                                        // definition name is not in AllBlockList, so the
                                        // frame-size sign row and the copied extra columns below
                                        // are not produced.
                                        if (AllBlockList.ContainsKey(blockDefName))
                                        {
                                            blockInfoRow = AllBlockList[blockDefName];
                                        }
                                        string drawingNo = null;
                                        string drawingName = null;
                                        string originalDrawingNo = null;
                                        string originalDrawingName = null;
                                        string propValue1 = null;
                                        string frameSize = null;
                                        string propValue2 = null;
                                        string propValue3 = null;
                                        string propValue4 = null;
                                        List<Entity> textEntitys = new List<Entity>();

                                        //图框范围内的文本
                                        try
                                        {
                                            // A text belongs to this frame when it sits in the
                                            // same space (case-insensitive) and the centre of its
                                            // extents lies inside the frame's extents. For a frame
                                            // from (0,0) to (420,297), a text centred at (400,10)
                                            // in the same space is taken; the same text in another
                                            // space is not.
                                            Extents3d blockExtents = DwgHelper.GetExtents3d(blockRef);
                                            for (int i = 0; i < textCollector.allTextEntitys.Count; i++)
                                            {
                                                // Each text is guarded on its own, so one text whose
                                                // extents fail is logged and skipped. If the frame's
                                                // own extents fail, the outer catch leaves
                                                // textEntitys empty.
                                                try
                                                {
                                                    Entity textEntity = textCollector.allTextEntitys[i];
                                                    string textSpace = textCollector.allTextSpaces[i];
                                                    if (string.Equals(spaceName, textSpace, StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        Extents3d textExtents = DwgHelper.GetTextExtents(textEntity);
                                                        if (DwgHelper.ContainsPoint(blockExtents, DwgHelper.GetCenterPoint(textExtents)))
                                                        {
                                                            textEntitys.Add(textEntity);
                                                        }
                                                    }
                                                }
                                                catch (System.Exception textError)
                                                {
                                                    Log.Write(textError);
                                                }
                                            }
                                        }
                                        catch (System.Exception extentsError)
                                        {
                                            Log.Write(extentsError);
                                        }

                                        string tmtcDrawingName = null;
                                        long tmtcObjectId = 0L;
                                        long tmtcHandle = 0L;
                                        DataRow[] blockPropertyRows = GetBlockPropertys(blockDefName);
                                        List<DataRow> propertyRows = new List<DataRow>();
                                        bool isDefaultName = false;
                                        // With no property definitions, the name is the raw block
                                        // name in its original case. The number is the count of
                                        // earlier drawing rows matched by the filter, plus one,
                                        // appended to a fixed prefix, and only its last three
                                        // characters are kept. Single quotes are doubled so the
                                        // name is a valid literal in the DataTable.Select
                                        // expression. The original values, BIM rules and fallbacks
                                        // below are not applied on this path.
                                        if (blockPropertyRows.Length == 0)
                                        {
                                            DataRow[] sameRows = drawingTable.Select("str373204" + rawBlockName.Replace("'", "''") + "str373230");
                                            drawingName = rawBlockName;
                                            drawingNo = "str373236" + (sameRows.Length + 1).ToString();
                                            drawingNo = drawingNo.Substring(drawingNo.Length - 3, 3);
                                        }
                                        else
                                        {
                                            AcadEntity tmtcEntity = null;
                                            // The TMTC text is searched only among this frame's
                                            // texts. Its handle arrives as a hex string, so "2A3"
                                            // is stored as 675.
                                            tmtcDrawingName = GetTMTCDrawingName(textEntitys, out tmtcEntity);
                                            if (tmtcEntity != null)
                                            {
                                                tmtcObjectId = tmtcEntity.ObjectID;
                                                tmtcHandle = Convert.ToInt64(tmtcEntity.Handle, 16);
                                            }
                                            foreach (DataRow propertyRow in blockPropertyRows)
                                            {
                                                // Property rows flagged by CheckIsBlockLingjan are
                                                // skipped. Every other row may overwrite the ref
                                                // values and add rows to signDataSet, so a later row
                                                // can replace a value set by an earlier one.
                                                if (DwgHelper.CheckIsBlockLingjan(propertyRow))
                                                {
                                                    continue;
                                                }
                                                GetBlockProperty(arxDocument, blockRef, drawingDataBase, transactionManager, propertyRow,
                                                    isSignLayerVisible, textEntitys, ref signDataSet, ref drawingNo, ref drawingName,
                                                    ref propValue1, ref propValue2, ref propValue3, ref frameSize, ref propValue4, ref propertyRows);
                                            }
                                            // A frame-size sign row is synthesised only when no
                                            // sign row exists yet for this block handle and the
                                            // block's info row is known, so an extracted frame
                                            // size is never duplicated.
                                            DataRow[] blockSignRows = signTable.Select("str373250" + blockRef.Handle.Value.ToString());
                                            if (blockSignRows.Length == 0 && blockInfoRow != null)
                                            {
                                                frameSize = blockInfoRow["str373312"].ToString();
                                                string extendValue = blockInfoRow["str373332"].ToString();
                                                // Trim removes leading and trailing dots and zeros,
                                                // so "0.00" becomes "" and "1.50" becomes "1.5"
                                                // before the comparison decides whether the
                                                // extension is appended to the frame size.
                                                if (!string.IsNullOrEmpty(extendValue) && extendValue.Trim(new char[] { '.', '0' }) != "str373350")
                                                {
                                                    frameSize = frameSize + "str373356" + extendValue + "str373362";
                                                }
                                                DataRow frameSignRow = signTable.NewRow();
                                                frameSignRow["str373368"] = "str373380";
                                                frameSignRow["str373406"] = frameSize;
                                                frameSignRow["str373420"] = blockRef.Handle.Value;
                                                frameSignRow["str373434"] = DwgHelper.GetObjectId(blockRef);
                                                // The two numeric fields of the synthesised row are
                                                // set to zero.
                                                frameSignRow["str373452"] = 0;
                                                frameSignRow["str373472"] = 0;
                                                signTable.Rows.Add(frameSignRow);
                                            }
                                            // The values are captured before BIM rules, defaults
                                            // and the suffix change them, so the drawing row keeps
                                            // both the extracted and the final number and name.
                                            originalDrawingNo = drawingNo;
                                            originalDrawingName = drawingName;
                                            if (isBimRuleEnable)
                                            {
                                                // Each rule value is built from the extracted value,
                                                // the rule pattern and the sign rows of this block;
                                                // an empty result leaves the extracted value in
                                                // place.
                                                string ruleDrawingName = BIMHelper.CreateExtractRuleValue(drawingName, binProjectValue, signDataSet, blockName, blockRef.Handle.Value);
                                                string ruleDrawingNo = BIMHelper.CreateExtractRuleValue(drawingNo, checkProjectValue, signDataSet, blockName, blockRef.Handle.Value);
                                                if (!string.IsNullOrEmpty(ruleDrawingName))
                                                {
                                                    drawingName = ruleDrawingName;
                                                }
                                                if (!string.IsNullOrEmpty(ruleDrawingNo))
                                                {
                                                    drawingNo = ruleDrawingNo;
                                                }
                                            }
                                            // Fallback order for the name: extracted or BIM value,
                                            // then the block's configured default name, then a
                                            // generated name based on the current drawing row
                                            // count.
                                            if (string.IsNullOrEmpty(drawingName))
                                            {
                                                drawingName = GetBlockDefaultDrawingName(blockName);
                                            }
                                            if (string.IsNullOrEmpty(drawingName))
                                            {
                                                // Only a generated name sets isDefaultName; a
                                                // generated drawing number alone does not.
                                                isDefaultName = true;
                                                drawingName = BIMHelper.GetDefaultValue("str373488", drawingTable.Rows.Count);
                                            }
                                            if (string.IsNullOrEmpty(drawingNo))
                                            {
                                                // The generated number is based on the drawing row
                                                // count before this frame's row is added, the same
                                                // count used for a generated name.
                                                drawingNo = BIMHelper.GetDefaultValue("str373540", drawingTable.Rows.Count);
                                            }
                                            // The suffix is appended after all fallbacks, so
                                            // generated numbers receive it too.
                                            string drawingNoSuffix = GetBlockDrawingNoSuffix(blockName);
                                            if (!string.IsNullOrEmpty(drawingNoSuffix))
                                            {
                                                drawingNo += drawingNoSuffix;
                                            }
                                        }

                                        DataRow drawingRow = drawingTable.NewRow();
                                        drawingRow["str373588"] = drawingID;
                                        drawingRow["str373604"] = drawingFileName;
                                        drawingRow["str373624"] = drawingFilePath;
                                        drawingRow["str373644"] = blockName;
                                        drawingRow["str373666"] = drawingNo;
                                        drawingRow["str373688"] = drawingName;
                                        drawingRow["str373714"] = originalDrawingNo;
                                        drawingRow["str373744"] = originalDrawingName;
                                        drawingRow["str373778"] = propValue1;
                                        drawingRow["str373822"] = frameSize;
                                        drawingRow["str373848"] = propValue2;
                                        drawingRow["str373868"] = propValue3;
                                        // The block handle stored here is the key the sign rows
                                        // are matched on further down.
                                        drawingRow["str373888"] = blockRef.Handle.Value;
                                        drawingRow["str373904"] = xrefPath;
                                        drawingRow["str373928"] = propValue4;
                                        drawingRow["str373946"] = spaceName;
                                        drawingRow["str373960"] = blockRef.ScaleFactors.X;
                                        drawingRow["str373974"] = blockRef.Rotation;
                                        int templateType = 0;
                                        // templateType is returned through the out parameter and
                                        // decides below whether an enclosing frame is searched
                                        // for.
                                        drawingRow["str373990"] = GetBlockTemplateID(blockName, out templateType);
                                        drawingRow["str374014"] = templateType;
                                        drawingRow["str374036"] = tmtcDrawingName;
                                        drawingRow["str374072"] = tmtcObjectId;
                                        drawingRow["str374102"] = tmtcHandle;
                                        // The two extra values are copied only when the block's
                                        // info table carries the checked column; otherwise they
                                        // stay DBNull.
                                        if (blockInfoRow != null && blockInfoRow.Table.Columns.Contains("str374128"))
                                        {
                                            drawingRow["str374150"] = blockInfoRow["str374172"];
                                            drawingRow["str374194"] = blockInfoRow["str374228"];
                                        }
                                        drawingRow["str374262"] = blockRef.ObjectId.OldId;
                                        // The value just written is read back and used as the
                                        // filter argument. The first matching sign row receives
                                        // the final drawing number, which includes BIM rules and
                                        // the suffix, and gives two of its values to the drawing
                                        // row.
                                        object objectIdValue = drawingRow["str374282"];
                                        DataRow[] drawingNoRows = signTable.Select(string.Format("str374302", objectIdValue));
                                        if (drawingNoRows.Length != 0)
                                        {
                                            drawingNoRows[0]["str374374"] = drawingNo;
                                            drawingRow["str374388"] = drawingNoRows[0]["str374428"];
                                            drawingRow["str374448"] = drawingNoRows[0]["str374484"];
                                        }
                                        // Same lookup for the name: the first matching sign row
                                        // receives the final name and gives two of its values back
                                        // to the drawing row.
                                        DataRow[] drawingNameRows = signTable.Select(string.Format("str374500", objectIdValue));
                                        if (drawingNameRows.Length != 0)
                                        {
                                            drawingNameRows[0]["str374576"] = drawingName;
                                            drawingRow["str374590"] = drawingNameRows[0]["str374634"];
                                            drawingRow["str374654"] = drawingNameRows[0]["str374694"];
                                        }

                                        //图框范围
                                        object extentsMin = null;
                                        object extentsMax = null;
                                        Entity outerEntity = null;
                                        // Only template type 4 looks for an enclosing frame: first
                                        // another block reference from the table, then one of the
                                        // collected polylines. If neither is found, the frame's
                                        // own extents are used.
                                        if (templateType == 4)
                                        {
                                            outerEntity = DwgHelper.GetOuterBlockReference(blockReferenceTable, blockRef);
                                            if (outerEntity == null)
                                            {
                                                outerEntity = DwgHelper.GetOuterPolyline(outerPolylines, blockRef);
                                            }
                                        }
                                        if (outerEntity == null)
                                        {
                                            DwgHelper.GetExtents3d(blockRef, out extentsMin, out extentsMax);
                                        }
                                        else if (outerEntity is BlockReference || outerEntity is Polyline)
                                        {
                                            BlockReference outerBlockRef = outerEntity as BlockReference;
                                            if (outerBlockRef != null)
                                            {
                                                // The column is added lazily, so it exists only
                                                // after some frame had an enclosing block reference,
                                                // and rows added earlier hold DBNull in it.
                                                if (!drawingTable.Columns.Contains("str374710"))
                                                {
                                                    drawingTable.Columns.Add("str374744", typeof(string));
                                                }
                                                drawingRow["str374778"] = BlockHelper.GetBlockName(outerBlockRef).ToUpper();
                                                DwgHelper.GetExtents3d(outerBlockRef, out extentsMin, out extentsMax);
                                            }
                                            else if (outerEntity is Polyline)
                                            {
                                                DwgHelper.GetExtents3d(outerEntity, out extentsMin, out extentsMax);
                                            }
                                            // The object-ID column is likewise created on first
                                            // use and filled for both block and polyline
                                            // enclosures.
                                            if (!drawingTable.Columns.Contains("str374812"))
                                            {
                                                drawingTable.Columns.Add("str374844", typeof(long));
                                            }
                                            drawingRow["str374876"] = DwgHelper.GetObjectId(outerEntity);
                                        }
                                        // The extents come as objects from GetExtents3d and stay
                                        // null if that call does not set them.
                                        drawingRow["str374908"] = extentsMin;
                                        drawingRow["str374928"] = extentsMax;
                                        drawingTable.Rows.Add(drawingRow);

                                        // A generated name is pushed to the sign rows matched by
                                        // this block's handle, so the sign table and the drawing
                                        // row agree. Only the first match is updated.
                                        if (isDefaultName && !string.IsNullOrEmpty(drawingName))
                                        {
                                            DataRow[] nameRows = signTable.Select(string.Format("str374948", blockRef.Handle.Value));
                                            if (nameRows.Length != 0)
                                            {
                                                nameRows[0]["str375080"] = drawingName;
                                            }
                                        }
                                        // The same sync applies to the number, but only when the
                                        // name was generated; a number generated on its own is not
                                        // pushed here.
                                        if (isDefaultName && !string.IsNullOrEmpty(drawingNo))
                                        {
                                            DataRow[] noRows = signTable.Select(string.Format("str375094", blockRef.Handle.Value));
                                            if (noRows.Length != 0)
                                            {
                                                noRows[0]["str375222"] = drawingNo;
                                            }
                                        }
                                        if (isDefaultName)
                                        {
                                            // The flag column is set only for generated names and
                                            // otherwise keeps the default set by
                                            // CreateEmptyDrawingSet.
                                            drawingRow["str375236"] = 1;
                                        }
                                    }

                                    // This pass runs after every frame is processed and stamps the
                                    // file ID, name and path on every sign row, including rows
                                    // added by property extraction.
                                    foreach (DataRow signRow in signTable.Rows)
                                    {
                                        signRow["str375278"] = drawingID;
                                        signRow["str375294"] = drawingFileName;
                                        signRow["str375314"] = drawingFilePath;
                                        // User names are derived only when the table has the
                                        // column, the source value is non-empty and the target is
                                        // still empty, so values already filled are kept.
                                        if (signRow.Table.Columns.Contains("str375334") && signRow["str375356"].ToString().Length > 0 && signRow["str375378"].ToString().Length == 0)
                                        {
                                            signRow["str375392"] = DataUtility.GetUserNames(signRow["str375406"].ToString());
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                if (isSignLayerVisible)
                                {
                                    // The sign layer is switched off again unless
                                    // BIMHelper.ShowSignValueLayerAlways asks for it to stay
                                    // visible.
                                    DwgHelper.SetSignLayerIsOff(drawingDataBase, transactionManager, !BIMHelper.ShowSignValueLayerAlways);
                                }
                            }
                        }
                        finally
                        {
                            // Commit runs even after an exception, so layer changes and other
                            // edits made so far are kept.
                            transactionManager.Commit();
                        }
                    }
                    }
                }
                catch (System.Exception e)
                {
                    // Exceptions are logged and not rethrown. After CreateEmptyDrawingSet the
                    // caller receives whatever rows were added before the failure; before it, both
                    // outputs stay null.
                    CadApp.WriteLog("图纸变更操作中停止：", e);
                }///释放资源的操作
                finally
                {
                    // Only a Database that this call loaded from disk is disposed; a Database
                    // owned by an open document is left alone.
                    if (isOpenNew == true && drawingDataBase != null)
                    {
                        drawingDataBase.Dispose();
                    }
                    // A full garbage collection is forced after every extraction, whether it
                    // succeeded, failed or returned early.
                    GC.Collect();
                }
            }
        }
    }
}
