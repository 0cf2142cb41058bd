/*
 * Static AutoCAD drawing helpers: they create or update text styles, add or erase entities in
 * model space, measure drawing extents, delete entities, collect handles and lock layers. They
 * also read the save format from the current user's AutoCAD registry settings, map its numeric
 * code to a year or a DwgVersion, and build a DataTable of save formats for the UI. The registry
 * path runs GetFileSaveVersion2 → GetGeneralSettingRegistryKey → GetProfilesRegistryKey →
 * GetCurrVersionRegistryKey, with FindRegistryKey as the fallback. Methods that change a drawing
 * serialize on DwgLocker.GetGlobalLocker, keyed by the database or the file path. A database is
 * disposed only when GetDatabase reports that it opened it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using IAcadInterop = Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Interop;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Microsoft.Win32;
using SYNEVAN.FenraDex.Forms;
using System.Windows.Forms;
using System.Drawing;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class DwgHelper
    { 
        /// <summary>
        /// 创建字体样式
        /// </summary>
        /// <param name="textStyle">字体样式名</param>
        /// <param name="fontName">字体名</param>
        public static ObjectId CreateTextStyle(Database db, DwgTransaction trans, string textStyle, string fontName)
        {
            // An empty font name creates nothing and leaves textStyle untouched. It returns the id
            // of the "Standard" style instead.
            if (string.IsNullOrEmpty(fontName))
                return DwgHelper.GetTextStyleId(db, trans, "Standard");
            // The table is opened for write because the else branch may add a record to it.
            TextStyleTable styleTable = trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;
            // An existing record is reused only when the name is present and its id is neither
            // null nor erased. Otherwise the else branch builds a new record.
            if (styleTable.Has(textStyle) && CheckObjectId(styleTable[textStyle]))
            {
                TextStyleTableRecord styleRecord = trans.GetObject(styleTable[textStyle],
                    OpenMode.ForWrite) as TextStyleTableRecord;
                // The font is rewritten only when GetFontName of the current typeface differs from
                // fontName, ignoring case. Calling again with the same font leaves the record
                // unchanged.
                if (!string.Equals(GetFontName(styleRecord.Font.TypeFace), fontName, StringComparison.OrdinalIgnoreCase))
                {
                    SetTextStyleFont(styleRecord, fontName);
                }
                return styleRecord.Id;
            }
            else
            {
                // The record is named and given its font before Add, and it is registered with the
                // transaction after Add. Its Id is valid only once it is in the table.
                TextStyleTableRecord styleNew = new TextStyleTableRecord();
                styleNew.Name = textStyle;
                SetTextStyleFont(styleNew, fontName);

                styleTable.Add(styleNew);
                trans.AddNewlyCreatedDBObject(styleNew, true);

                return styleNew.Id;
            }
        }
        /// <summary>
        /// 设置字体
        /// </summary>
        /// <param name="styleRecord"></param>
        /// <param name="fontName"></param>
        public static void SetTextStyleFont(TextStyleTableRecord styleRecord, string fontName)
        {
            // The first attempt uses fontName directly as a non-bold, non-italic typeface. If
            // constructing or assigning it throws, the catch retries with the name returned by
            // CheckTypeFace.
            try
            {
                styleRecord.Font = new Autodesk.AutoCAD.GraphicsInterface.FontDescriptor(fontName, false, false, 0x1, 0);
            }
            catch (System.Exception)
            {
                try
                {
                    // If CheckTypeFace returns an empty name, or the second attempt also throws,
                    // the record keeps whatever font it had before.
                    string typename = CheckTypeFace(fontName);
                    if (!string.IsNullOrEmpty(typename))
                    {
                        styleRecord.Font = new Autodesk.AutoCAD.GraphicsInterface.FontDescriptor(typename, false, false, 0x1, 0);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        /// <summary>
        /// Copies a style by name only. The typeface is read from the source, and CreateTextStyle
        /// in the destination creates the style or updates its font. A style that is missing or
        /// erased in the source is skipped, as is one whose TypeFace is empty.
        /// </summary>
        public static void CopyTextStyle(string styleName, Database db_src, DwgTransaction trans_src,
            Database db_dest, DwgTransaction trans_dest)
        {
            TextStyleTable styleTable = trans_src.GetObject(db_src.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
            if (styleTable.Has(styleName) && CheckObjectId(styleTable[styleName]))
            {
                // 查询源，创建目标
                TextStyleTableRecord styleRecord = trans_src.GetObject(styleTable[styleName],
                    OpenMode.ForRead) as TextStyleTableRecord;
                if (!string.IsNullOrEmpty(styleRecord.Font.TypeFace))
                {
                    DwgHelper.CreateTextStyle(db_dest, trans_dest, styleName, styleRecord.Font.TypeFace);
                }
            }
        }
        /// <summary>
        /// 检测ObjectId是否无效
        /// </summary>
        /// <param name="objid"></param>
        /// <returns></returns>
        public static bool CheckObjectId(ObjectId objid)
        {
            // Returns true for a usable id, one that is neither null nor erased. CreateTextStyle
            // and CopyTextStyle use it to decide whether a named record really exists.
            return !objid.IsNull && !objid.IsErased;
        }
        public static void AppendEntities(Database db, DwgTransaction trans, List<Entity> entities)
        {
            // The lock is taken per database, so concurrent appends to the same drawing run one at
            // a time. An empty list returns before model space is opened for write.
            lock (DwgLocker.GetGlobalLocker(db))
            {
                if (entities.Count == 0)
                {
                    return;
                }
                BlockTableRecord currModel = BlockHelper.GetCurrModelSpaceBlock(trans, db, OpenMode.ForWrite);

                foreach (Entity en in entities)
                {
                    // Each entity is appended to the current model space block and then registered
                    // with the transaction. Both steps are needed so that the commit writes the
                    // entity into the drawing.
                    currModel.AppendEntity(en);
                    trans.AddNewlyCreatedDBObject(en, true);
                }
            }
        }
        public static void AppendEntity(Database db, DwgTransaction trans, Entity entity)
        {
            lock (DwgLocker.GetGlobalLocker(db))
            {
                // A null entity is ignored after the lock is taken. Otherwise the steps match
                // AppendEntities for a single entity.
                if (entity == null)
                {
                    return;
                }
                BlockTableRecord currModel = BlockHelper.GetCurrModelSpaceBlock(trans, db, OpenMode.ForWrite);
                currModel.AppendEntity(entity);
                trans.AddNewlyCreatedDBObject(entity, true);
            }
        }
        public static bool RemoveEntities(DwgTransaction trans, BlockTableRecord btr, string entitylayer)
        {
            bool removed = false;
            // Every object in the block record is opened for write, including those on other
            // layers. Objects that are not entities are skipped.
            foreach (ObjectId id in btr)
            {
                Entity entity = trans.GetObject(id, OpenMode.ForWrite) as Entity;
                if (entity == null)
                {
                    continue;
                }
                // Layer names are compared without regard to case. For example, an entity on
                // "walls" is erased when entitylayer is "WALLS".
                if (!string.Equals(entity.Layer, entitylayer, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // Erasing inside the enumeration happens through the open transaction. The return
                // value is true when at least one entity was erased.
                entity.Erase();
                removed = true;
            }
            return removed;
        }
        public static bool RemoveEntities(Database db, DwgTransaction trans, string layer)
        {
            // Runs the layer removal against the current model space block only. Other block
            // records are not touched.
            BlockTableRecord currModel = BlockHelper.GetCurrModelSpaceBlock(trans, db, OpenMode.ForWrite);
            return RemoveEntities(trans, currModel, layer);
        }
        public static Extents3d GetExtents3d(string dwgFilePath)
        {
            // Passing null makes the overload below open the database from the file path itself.
            return GetExtents3d(dwgFilePath, null);
        }
        public static Extents3d GetExtents3d(string dwgFilePath, Database db)
        {
            // The bounds start at zero. If no record supplies extents, the result is the
            // degenerate box (0,0,0)-(0,0,0).
            double min_x = 0; double min_y = 0; double max_x = 0; double max_y = 0;
            int loop_count = 0;
            bool isnew = false;
            if (db == null)
            {
                // Opens the database only when none was supplied. isnew tells whether this method
                // owns it and must dispose it at the end.
                db = GetDatabase(dwgFilePath, out isnew, false);
            }
            // DwgLocker is keyed by the database file name, and the transaction runs under that
            // locker.
            using (var dwgLocker = new DwgLocker(db.Filename))
            {
                using (var trans = new DwgTransaction(db, dwgLocker))
                {
                    try
                    {
                        GetEntityRecords(dwgFilePath, db, trans, OpenMode.ForRead, delegate(object[] record)
                        {
                            BlockTableRecord entRecord = record[0] as BlockTableRecord;
                            // Proxy block records are skipped, as are records whose second element
                            // is not an Extents3d. Neither kind affects the bounds.
                            if (entRecord != null && entRecord.IsProxy)
                            {
                                return;
                            }
                            Extents3d? e = record[1] as Extents3d?;
                            if (e == null)
                            {
                                return;
                            }
                            // The first counted record seeds all four bounds, and later records
                            // only widen them. For example, extents (0,0)-(10,5) and then
                            // (-2,3)-(4,8) give (-2,0)-(10,8).
                            if (loop_count == 0)
                            {
                                min_x = e.Value.MinPoint.X;
                                min_y = e.Value.MinPoint.Y;
                                max_x = e.Value.MaxPoint.X;
                                max_y = e.Value.MaxPoint.Y;
                            }
                            else
                            {
                                min_x = Math.Min(min_x, e.Value.MinPoint.X);
                                min_y = Math.Min(min_y, e.Value.MinPoint.Y);
                                max_x = Math.Max(max_x, e.Value.MaxPoint.X);
                                max_y = Math.Max(max_y, e.Value.MaxPoint.Y);
                            }
                            loop_count++;
                        });
                    }
                    finally
                    {
                        // Committing in finally ends the read transaction on both the success path
                        // and the failure path.
                        trans.Commit();
                    }
                }

                // A database supplied by the caller, or one already open elsewhere, is left alive.
                // Only one this method opened is disposed, after its transaction has ended.
                if (isnew)
                {
                    db.Dispose();
                }
            }
            // Only X and Y are collected, so both corners of the result have Z set to 0.
            return new Extents3d(new Point3d(min_x, min_y, 0), new Point3d(max_x, max_y, 0));
        }
        public static double GetWidth(Extents3d exts)
        {
            // Math.Abs makes the result independent of corner order. For example, MinPoint.X 10
            // and MaxPoint.X -2 give a width of 12.
            return Math.Abs(exts.MaxPoint.X - exts.MinPoint.X);
        }
        public static double GetHeight(Extents3d exts)
        {
            // Same as GetWidth, on the Y axis.
            return Math.Abs(exts.MaxPoint.Y - exts.MinPoint.Y);
        }
        public static RegistryKey GetCurrVersionRegistryKey()
        {
            RegistryKey ret = null;
            // The path is HKCU\Software\Autodesk\ followed by the CadUtility version string. The
            // key is opened read-only.
            string subkeystr = string.Format(@"Software\Autodesk\{0}", CadUtility.GetCadVersion());
            RegistryKey key = Registry.CurrentUser.OpenSubKey(subkeystr);
            // The CurVer value names the release subkey. When CurVer is absent, or names no
            // subkey, the method returns null.
            object name = key.GetValue("CurVer");
            if (name != null)
            {
                ret = key.OpenSubKey(name.ToString());//获取CAD当前版本
            }
            return ret;
        }
        public static RegistryKey GetProfilesRegistryKey()
        {
            RegistryKey ret = null;
            RegistryKey versionkey = GetCurrVersionRegistryKey();
            if (versionkey != null)
            {
                // A null release key propagates as null, and so does a missing Profiles subkey.
                ret = versionkey.OpenSubKey(@"Profiles");
            }
            return ret;
        }
        public static RegistryKey GetGeneralSettingRegistryKey()
        {
            RegistryKey ret = null;
            RegistryKey profilekey = DwgHelper.GetProfilesRegistryKey();
            if (profilekey != null)
            {
                // GetValue(null) reads the unnamed default value of Profiles. That value is used
                // as the name of the active profile subkey.
                object curname = profilekey.GetValue(null);
                if (curname != null)
                {
                    RegistryKey currkey = profilekey.OpenSubKey(curname.ToString());
                    if (currkey != null)
                    {
                        ret = currkey.OpenSubKey(@"General");//该profile的所有配置
                    }
                }
            }
            // If any step of the current-profile path yields nothing, the method falls back to
            // scanning installed releases. Even that fallback can still return null.
            if (ret == null)
            {
                ret = FindRegistryKey();
            }
            return ret;
        }
        private static RegistryKey FindRegistryKey()
        {
            string cadname = CadUtility.GetCadName();
            RegistryKey ret = null;
            // The scan path inserts "AutoCAD" between Autodesk and the version string, unlike
            // GetCurrVersionRegistryKey.
            string subkeystr = string.Format(@"Software\Autodesk\AutoCAD\{0}", CadUtility.GetCadVersion());
            RegistryKey key = Registry.CurrentUser.OpenSubKey(subkeystr);
            // Only subkeys whose names start with "R" (any case) are examined, and each must have
            // Profiles and then General subkeys. ret is not reset between releases.
            foreach (string name in key.GetSubKeyNames())
            {
                if (!name.StartsWith("R", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                RegistryKey versionkey = key.OpenSubKey(name);//获取CAD所有安装版本
                if (versionkey == null)
                {
                    continue;
                }
                RegistryKey profileskey = versionkey.OpenSubKey(@"Profiles");
                if (profileskey == null)
                {
                    continue;
                }
                List<RegistryKey> profilelist = new List<RegistryKey>();
                foreach (string profilename in profileskey.GetSubKeyNames())
                {
                    RegistryKey profilekey = profileskey.OpenSubKey(profilename);
                    if (profilekey == null)
                    {
                        continue;
                    }
                    RegistryKey generalkey = profilekey.OpenSubKey(@"General");
                    if (generalkey == null)
                    {
                        continue;
                    }
                    profilelist.Add(generalkey);
                    // A profile whose name contains the CAD name wins, and it overwrites any
                    // earlier choice. Among several releases with such a match, the last one
                    // scanned decides. An empty CAD name disables this match.
                    if (!string.IsNullOrEmpty(cadname) && profilename.IndexOf(cadname, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        ret = generalkey;
                        break;
                    }
                }
                // Without a name match, the first General key that has the default template
                // location value is taken. A name match in a later release can still replace it.
                if (ret == null)
                {
                    foreach (RegistryKey k in profilelist)
                    {
                        object str = k.GetValue("Current Drawing Default Template File Location");
                        if (str == null)
                        {
                            continue;
                        }
                        ret = k;
                        break;
                    }
                }
            }
            return ret;
        }
        public static DwgVersion GetFileSaveVersion()
        {
            // Reads the raw registry format code and converts it to a DwgVersion through the
            // switch further below.
            int saveFileFormatInt = GetFileSaveVersion2();
            return GetFileSaveVersion(saveFileFormatInt);
        }
        /// <summary>
        /// 直接获取CAD注册表的值，与上面返回的一致
        /// </summary>
        /// <returns></returns>
        public static int GetFileSaveVersion2()
        {
            RegistryKey currkey = DwgHelper.GetGeneralSettingRegistryKey();
            // A missing value gives 0, which GetFileSaveVersion maps to the default DwgVersion.
            // Convert.ToInt32 accepts a DWORD or a numeric string.
            object val1 = currkey.GetValue(@"Default Format For Save");
            if (val1 == null)
            {
                return 0;
            }
            return Convert.ToInt32(val1);
        }
        /// <summary>
        /// 根据CAD注册表的值，转换为文件版本对应的年份
        /// </summary>
        /// <returns></returns>
        public static int GetFileSaveVersionYear(int defaultFormatForSave)
        {
            // Only the six listed codes have years. Any other code, including 0, returns 0, which
            // the UI table treats as the empty choice.
            switch (defaultFormatForSave)
            {
                case 12: return 2000;
                case 24: return 2004;
                case 36: return 2007;
                case 48: return 2010;
                case 60: return 2013;
                case 64: return 2018;
            }
            return 0;
        }
        /// <summary>
        /// 获取显示的文件版本说明
        /// </summary>
        /// <returns></returns>
        public static string GetFileSaveVersionName(int submitFileVersion)
        {
            // The lookup uses the table without an empty row, filtered to the running CAD year. A
            // code missing from it falls through to a generic label.
            DataTable table = GetFileSaveVersions(false, null);
            foreach (DataRow row in table.Rows)
            {
                if (Convert.ToInt32(row["Value"]) == submitFileVersion)
                {
                    return row["Name"].ToString();
                }
            }
            // For example, code 64 on a CAD year of 2013 is filtered out of the table, so the
            // label is built as "AutoCAD 2018 文件". An unknown code yields year 0 in that label.
            int year = GetFileSaveVersionYear(submitFileVersion);
            return @"AutoCAD " + year.ToString() + @" 文件";
        }
        public static void SetFileSaveVersionName(DataRow versionRow)
        {
            string nameText = string.Empty;
            int year = Convert.ToInt32(versionRow["Year"]);
            // The label depends on the row's position, so this must run on a table that is already
            // sorted and filtered. The last row is treated as the newest format.
            bool lastver = versionRow.Table.Rows.IndexOf(versionRow) == versionRow.Table.Rows.Count - 1;
            // A Year of 0 leaves Name empty, which is how the optional empty row gets a blank
            // label.
            if (year > 0)
            {
                if (lastver)
                {
                    nameText = @"最新（AutoCAD " + year.ToString() + @" 文件）";
                }
                else
                {
                    nameText = @"AutoCAD " + year.ToString() + @" 及更高版本文件（*.dwg）、AutoCAD " + year.ToString() + @" 格式的 DXF " + @"（*.dxf）";
                }
            }
            versionRow["Name"] = nameText;
        }
        /// <summary>
        /// 获取表示文件版本的数据源，用于绑定到UI
        /// </summary>
        /// <returns></returns>
        public static DataTable GetFileSaveVersions(bool createEmpty, string emptyText)
        {
            // Value holds the registry format code and Year its year from GetFileSaveVersionYear.
            // Name is filled in only after sorting and filtering.
            DataTable table = new DataTable();
            table.Columns.Add("Value", typeof(int));
            table.Columns.Add("Year", typeof(int));
            table.Columns.Add("Name", typeof(string));
            DataRow dr = null;
            // The optional empty row has Value 0 and Year 0. The sort and filter below keep it and
            // place it first.
            if (createEmpty)
            {
                dr = table.NewRow();
                dr["Value"] = 0;
                dr["Year"] = 0;
                table.Rows.Add(dr);
            }
            dr = table.NewRow();
            dr["Value"] = 12;
            dr["Year"] = GetFileSaveVersionYear(12);
            table.Rows.Add(dr);
            dr = table.NewRow();
            dr["Value"] = 24;
            dr["Year"] = GetFileSaveVersionYear(24);
            table.Rows.Add(dr);
            dr = table.NewRow();
            dr["Value"] = 36;
            dr["Year"] = GetFileSaveVersionYear(36);
            table.Rows.Add(dr);
            dr = table.NewRow();
            dr["Value"] = 48;
            dr["Year"] = GetFileSaveVersionYear(48);
            table.Rows.Add(dr);
            dr = table.NewRow();
            dr["Value"] = 60;
            dr["Year"] = GetFileSaveVersionYear(60);
            table.Rows.Add(dr);
            dr = table.NewRow();
            dr["Value"] = 64;
            dr["Year"] = GetFileSaveVersionYear(64);
            table.Rows.Add(dr);
            int year = CadUtility.GetCadYear();
            // Sorting ascending puts the empty row (Year 0) first and the newest allowed format
            // last. SetFileSaveVersionName depends on this order.
            table.DefaultView.Sort = "Year asc";
            // Rows whose year is above the running CAD year are dropped. The Year=0 term keeps the
            // optional empty row. For example, with CadUtility.GetCadYear() returning 2013, the
            // rows for 2018 are filtered out and 60 (2013) becomes the last row.
            table.DefaultView.RowFilter = "Year<=" + year.ToString() + " or Year=0";
            // ToTable copies the view with its sort and filter applied. That makes row indexes in
            // newTable match display order, which SetFileSaveVersionName relies on.
            DataTable newTable = table.DefaultView.ToTable();
            foreach (DataRow row in newTable.Rows)
            {
                SetFileSaveVersionName(row);
            }
            return newTable;
        }
        public static DwgVersion GetFileSaveVersion(int defaultFormatForSave)
        {
            // AC1021 is the default. Only codes 12 and 24 select older formats, so 0, 36, 48, 60
            // and 64 all return AC1021.
            DwgVersion version = DwgVersion.AC1021;
            switch (defaultFormatForSave)
            {
                case 12: version = DwgVersion.AC1015; break;
                case 24: version = DwgVersion.AC1800; break;
            }
            return version;
        }
        public static bool CheckSubmitFileVersion(string dwgFilePath, string actionText, ref string errorMessage)
        {
            // The check applies only to DWG files and only when the configured submit version is
            // positive. Otherwise it returns true and leaves errorMessage untouched.
            int submitFileVersion = BIMConfig.SubmitFileVersion;
            if (BIMHelper.IsDWGFile(dwgFilePath) && submitFileVersion > 0)
            {
                int val = DwgHelper.GetDwgFileVersion2(dwgFilePath);
                // The file's value from GetDwgFileVersion2 is compared numerically with the
                // configured code. For example, a setting of 24 and a file value of 36 fail, and
                // the message names the format for code 24.
                if (val > submitFileVersion)
                {
                    string verName = DwgHelper.GetFileSaveVersionName(submitFileVersion);
                    errorMessage = "文件\"" + Path.GetFileName(dwgFilePath) + "\"的文件格式高于当前设定的版本（" + verName +
                        "），无法" + actionText + "。\n\n" + "您可通过“BIM配置编辑器”，修改BIM提交时使用的文件版本。\n如有疑问，请联系BIM技术支持人员。";
                    return false;
                }
            }
            return true;
        }
        public static bool CheckSubmitFileVersion(string[] filePaths, string actionText)
        {
            string errorMessage = null;
            // The files are checked in order, and the first failure shows one message and stops.
            // An empty array returns true.
            foreach (string dwgFilePath in filePaths)
            {
                bool flag = CheckSubmitFileVersion(dwgFilePath, actionText, ref errorMessage);
                if (!flag)
                {
                    BIMHelper.ShowMessage(errorMessage);
                    return false;
                }
            }
            return true;
        }
        public static bool CheckSubmitFileVersion(List<TreeNode> fileNodes, string actionText)
        {
            BIMDesignPanel ui = BIMDesignPanel.Instance;
            List<string> list = new List<string>();
            foreach (TreeNode node in fileNodes)
            {
                // File paths come from the design panel singleton for each tree node. The path
                // checks then run on the collected array.
                string dwgFilePath = ui.GetFilePath(node);
                list.Add(dwgFilePath);
            }
            return CheckSubmitFileVersion(list.ToArray(), actionText);
        }
        /// <summary>
        /// 获取图形的关系图
        /// </summary>
        public static XrefGraph GetHostDwgXrefGraph(Database db)
        {
            // Builds the graph without resolving xrefs first.
            return GetHostDwgXrefGraph(db, false);
        }
        /// <summary>
        /// 获取图形的关系图
        /// </summary>
        public static XrefGraph GetHostDwgXrefGraph(Database db, bool doResolveXrefs)
        {
            Document doc = GetArxDocument(db.Filename);
            // Xrefs are resolved only when requested and only when the database is not open as a
            // document.
            if (doc == null && doResolveXrefs)
            {
                db.ResolveXrefs(false, true);
            }
            XrefGraph xGraph = null;
            try
            {
                // Any exception from building the graph is swallowed, so callers must handle a
                // null result.
                xGraph = db.GetHostDwgXrefGraph(true);
            }
            catch (System.Exception)
            {
            }
            return xGraph;
        }
        public static bool DeleteAllEntities(string dwgFilePath, bool ignoreXrefs, bool autoSave)
        {
            // DoCancel runs before the path-keyed lock is taken, and the database is then opened
            // through GetDatabase.
            CadUtility.DoCancel();
            bool changed = false;
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                bool newdb = false;
                Database db = GetDatabase(dwgFilePath, out newdb, true);
                using (var dwgLocker = new DwgLocker(dwgFilePath))
                {
                    using (var trans = new DwgTransaction(db, dwgLocker))
                    {
                        try
                        {
                            // The CheckIsInTangent result is computed once and passed to every
                            // EraseEntity call.
                            bool isonlyme = CadUtility.CheckIsInTangent();
                            var ids = new List<ObjectId>();

                            // Ids are collected in a read-only pass first, and erasing happens in
                            // a separate loop. That keeps the record enumeration from running
                            // while objects are being erased.
                            GetEntityRecords(dwgFilePath, db, OpenMode.ForRead, true, delegate(object[] record)
                            {
                                ObjectId id = (ObjectId)record[2];
                                ids.Add(id);
                            });

                            foreach (ObjectId id in ids)
                            {
                                // Passing false means erased objects are not opened. Anything that
                                // comes back null is skipped.
                                DBObject obj = trans.GetObject(id, OpenMode.ForWrite, false);
                                if (obj == null)
                                {
                                    continue;
                                }
                                // A failure on one entity is logged and the loop continues with
                                // the rest. changed becomes true once at least one EraseEntity
                                // call returns normally.
                                try
                                {
                                    DwgHelper.EraseEntity(db, trans, obj, isonlyme);
                                    changed = true;
                                }
                                catch (System.Exception ex)
                                {
                                    Log.Write(ex);
                                }
                            }
                        }
                        finally
                        {
                            // The commit runs before SaveAs so that the saved file contains the
                            // erasures. A save happens only when something changed and autoSave is
                            // set.
                            trans.Commit();
                            if (changed && autoSave)
                            {
                                DwgHelper.SaveAs(db, dwgFilePath);
                            }
                            try
                            {
                                // Only a database opened by this call is disposed. Errors during
                                // disposal are ignored so that they do not mask the result.
                                if (newdb && db != null)
                                {
                                    db.Dispose();
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            return changed;
        }
        public static List<long> GetAllEntityHandles(string dwgFilePath)
        {
            CadUtility.DoCancel();
            var allHandles = new List<long>();
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                bool newdb = false;
                Database db = GetDatabase(dwgFilePath, out newdb, false);
                try
                {
                    // No transaction is opened here. Each record's first element that is a
                    // DBObject contributes its handle as a long value.
                    GetEntityRecords(dwgFilePath, db, OpenMode.ForRead, true, delegate(object[] record)
                    {
                        DBObject obj = record[0] as DBObject;
                        if (obj != null)
                        {
                            allHandles.Add(obj.Handle.Value);
                        }
                    });
                }
                finally
                {
                    try
                    {
                        // As in DeleteAllEntities, only a database this method opened is disposed,
                        // and disposal errors are ignored.
                        if (newdb && db != null)
                        {
                            db.Dispose();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return allHandles;
        }
        public static void SetAllLayersLocked(string dwgFilePath, bool locked)
        {
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                try
                {
                    // Locking goes through the COM document for the file. If the file is not open
                    // as a document, the method returns without changes.
                    AcadDocument acadDoc = GetAcadDocument(dwgFilePath);
                    Document doc = GetArxDocument(dwgFilePath);
                    if (acadDoc == null)
                    {
                        return;
                    }
                    // 修改锁定状态
                    using (var dwgLocker = new DwgLocker(doc))
                    {
                        // Each layer is locked or unlocked on its own. A layer that throws is
                        // logged and skipped, and the rest are still processed.
                        foreach (AcadLayer layer in acadDoc.Layers)
                        {
                            try
                            {
                                layer.Lock = locked;
                            }
                            catch (System.Exception ex)
                            {
                                Log.Write(ex);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Any other failure is logged rather than thrown, so the caller gets no signal
                    // that layers were left unchanged.
                    Log.Write(ex);
                }
            }
        }
    }
}
