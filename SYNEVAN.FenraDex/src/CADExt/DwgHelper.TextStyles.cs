/*
 * Static helpers for DWG drawings: finding or creating a layout, collecting the entities on a
 * layer, reading a file's version code from its header, counting external references plus raster
 * image definitions, and checking text styles for font files that cannot be found. Work on a file
 * path mostly follows one pattern. Where used, it takes the per-file global monitor, then opens a
 * DwgLocker and gets the database through GetDatabase, whose isNew flag reports whether the
 * database was loaded just for this call. The work runs inside a DwgTransaction that is committed
 * in a finally block, and the database is disposed only when isNew is true. The font checks build
 * lookup lists with GetWinFonts and GetCadFontDirPaths and pass them to CheckTextStyleTableRecord
 * for each text style record. Both the read-only report in CheckTextStyleFiles and the interactive
 * repair in UpdateTextStyleFiles use that path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.IO;
using SYNEVAN.FenraDex.CADExt.Forms;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Drawing;
using SYNEVAN.FenraDex.CADExt.EntityService;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>    
    /// 类说明：EntityHelper 类实现AUTOCAD中特定实体保存，并可方便进行读取操作
    /// </summary>
    public static partial class DwgHelper
    {
        /// <summary>
        /// Returns the layout named spaceName, creating it only when autoCreate is true. An
        /// existing layout is opened for read. A layout created by the manual path is returned
        /// still open for write in the caller's transaction.
        /// </summary>
        public static Layout GetLayout(Database db, DwgTransaction trans, string spaceName, bool autoCreate)
        {
            // A non-empty Key on the returned entry is the only signal that a layout with this
            // name exists in the layout dictionary.
            DBDictionaryEntry entry = GetDBDictionaryEntry(db, trans, spaceName);

            if (!string.IsNullOrEmpty(entry.Key))
            {
                return trans.GetObject(entry.Value, OpenMode.ForRead) as Layout;
            }

            if (!autoCreate)
            {
                return null;
            }

            // LayoutManager works on the active document, so it is used only when db is that
            // document's database.
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc != null && doc.Database == db)
            {
                ObjectId layoutId = LayoutManager.Current.CreateLayout(spaceName);
                return trans.GetObject(layoutId, OpenMode.ForRead) as Layout;
            }

            // For a database that is not the active document, the layout is built by hand, and
            // both tables are opened for write because each gets a new entry.
            BlockTable blockTable = trans.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
            DBDictionary layoutDict = trans.GetObject(db.LayoutDictionaryId, OpenMode.ForWrite) as DBDictionary;

            Layout layout = new Layout();
            // Each layout needs its own block table record to hold its entities. The record must
            // be added to the block table first so that its ObjectId exists before it is linked to
            // the layout.
            BlockTableRecord record = new BlockTableRecord();
            layout.LayoutName = spaceName;
            layout.BlockTableRecordId = blockTable.Add(record);
            // Storing the layout under spaceName in the layout dictionary makes it findable by the
            // same lookup that GetDBDictionaryEntry performs above.
            layoutDict[spaceName] = layout;
            // Both new objects must be registered with the transaction, or they would not be
            // committed with it.
            trans.AddNewlyCreatedDBObject(record, true);
            trans.AddNewlyCreatedDBObject(layout, true);

            return layout;
        }

        #region 获取图层的图元
        /// <summary>
        /// Returns every entity whose Layer equals layerName, ignoring case, scanning through
        /// GetEntityRecords. An empty list means no entity matched or the scan produced none.
        /// </summary>
        public static List<Entity> GetLayerEntitys(string dwgFileName, string layerName)
        {
            // The global monitor for this file is held for the whole call, so concurrent callers
            // on the same file run one at a time. It is released in the outer finally, even when
            // loading fails.
            object globalLocker = DwgLocker.GetGlobalLocker(dwgFileName);
            System.Threading.Monitor.Enter(globalLocker);
            try
            {
                List<Entity> entitys = new List<Entity>();
                bool isNew = false;

                using (DwgLocker locker = new DwgLocker(dwgFileName))
                {
                    // isNew is true when GetDatabase loaded the file just for this call; only then
                    // is the database disposed below.
                    Database currDatabase = GetDatabase(dwgFileName, out isNew, false);

                    try
                    {
                        using (DwgTransaction trans = new DwgTransaction(currDatabase, locker))
                        {
                            try
                            {
                                // The callback runs once per entity record found and filters by
                                // layer name, so the list fills as a side effect of the scan.
                                GetEntityRecords(null, currDatabase, OpenMode.ForRead, true,
                                    delegate (object transP, object itemP, string keyP, EntityRecord erP, Entity entityP)
                                    {
                                        if (StringExtend.Equals(entityP.Layer, layerName, StringExtend.StringCompareMethod.ByIgnoreCase))
                                        {
                                            entitys.Add(entityP);
                                        }
                                    });

                            }
                            finally
                            {
                                // Commit runs in finally, so the transaction is ended even when
                                // the scan throws.
                                trans.Commit();
                            }
                        }
                    }
                    finally
                    {
                        if (isNew && currDatabase != null)
                        {
                            currDatabase.Dispose();
                        }
                    }
                }

                return entitys;
            }
            finally
            {
                System.Threading.Monitor.Exit(globalLocker);
            }
        }
        #endregion

        #region 文件版本及格式
        /// <summary>
        /// 当前DWG图纸版本
        /// </summary>
        public static string CurrVersion
        {
            // The value is a fixed string and does not depend on any drawing.
            get
            {
                string v = "AutoCAD2007/LT2007 Drawing";
                return v;
            }
        }

        /// <summary>
        /// Returns the first six bytes of a .dwg file as characters, which is the version code at
        /// the start of the DWG header. It returns null for a missing file, a non-.dwg extension or
        /// any read failure.
        /// </summary>
        public static string GetDwgFileVersion(string fileName)
        {
            bool isAgent = false;

            try
            {
                if (!File.Exists(fileName))
                {
                    return null;
                }

                if (!string.Equals(System.IO.Path.GetExtension(fileName), ".dwg", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }

                // CheckAndCopyTempFile may substitute a temporary copy and set isAgent. fileName
                // is reassigned here, so the finally block deletes that copy and never the
                // original file.
                fileName = FileService.CheckAndCopyTempFile(fileName, out isAgent);

                using (FileStream fStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader binStream = new BinaryReader(fStream))
                    {
                        fStream.Seek(0, SeekOrigin.Begin);

                        try
                        {
                            // ReadBytes returns fewer bytes for a file shorter than six bytes, so
                            // the result can be shorter than six characters.
                            byte[] bt = binStream.ReadBytes(6);
                            StringBuilder sbResult = new StringBuilder();

                            foreach (byte b in bt)
                            {
                                // Each byte becomes one character directly, with no text encoding
                                // applied.
                                sbResult.Append(Convert.ToChar(b));
                            }

                            return sbResult.ToString();
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
            }
            catch(System.Exception ex)
            {
                Log.Write(ex);

                // The message box is suppressed when IsShareDiskMode2 is set. The exception is
                // logged in either case.
                if (!BIMHelper.IsShareDiskMode2)
                {
                    BIMHelper.ShowMessage(ex.Message);
                }

                return null;
            }
            finally
            {
                if (isAgent && File.Exists(fileName))
                {
                    FileService.DeleteFile(fileName);
                }
            }
        }

        /// <summary>
        /// Maps the header code from GetDwgFileVersion to an integer. Any other code, including
        /// null for an unreadable file, gives 0. For example, a header beginning "AC1018" yields
        /// 32.
        /// </summary>
        public static int GetDwgFileVersion2(string dwgFilePath)
        {
            string str = GetDwgFileVersion(dwgFilePath);
            switch (str) {
                case "AC1014":
                    return 12;
                case "AC1015":
                    return 24;
                case "AC1018":
                    return 32;
                case "AC1021":
                    return 48;
                case "AC1024":
                    return 60;
                case "AC1027":
                    return 64;
            }
            return 0;
        }
        #endregion

        #region GetXRefCount--获取参照数量=参照数量 + 光栅图像数量
        /// <summary>
        /// 获取参照数量=参照数量 + 光栅图像数量
        /// </summary>
        /// <param name="dwgFullPath"></param>
        /// <returns></returns>
        public static int GetXRefCount(string dwgFullPath)
        {
            // Only paths that IsDWGFile accepts are opened, and any other path counts as 0.
            if (!BIMHelper.IsDWGFile(dwgFullPath))
            {
                return 0;
            }

            using (DwgLocker locker = new DwgLocker(dwgFullPath))
            {
                bool isNew = false;
                Database database = null;

                try
                {
                    database = DwgHelper.GetDatabase(dwgFullPath, out isNew, false);

                    // Counting happens in the Database overload. This overload only supplies the
                    // database and disposes it afterwards if it was loaded here.
                    return GetXRefCount(database);
                }
                finally
                {
                    if (isNew && database != null)
                    {
                        database.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the number of nodes in the host's xref graph minus one, plus the number of
        /// raster image definitions that getRasterImageDef resolves. Any exception stops the count
        /// where it is and returns the partial total.
        /// </summary>
        public static int GetXRefCount(Database db)
        {
            int xrefCount = 0;

            object globalLocker = DwgLocker.GetGlobalLocker(db);
            System.Threading.Monitor.Enter(globalLocker);
            try
            {
                using (DwgLocker locker = new DwgLocker(db.Filename))
                {
                    using (DwgTransaction trans = new DwgTransaction(db, locker))
                    {
                        try
                        {
                            try
                            {
                                XrefGraph xGraph = DwgHelper.GetHostDwgXrefGraph(db);

                                if (xGraph != null)
                                {
                                    // The xref graph includes the host drawing as a node, so one
                                    // is subtracted. For example, a host with two attached
                                    // references gives 3 nodes and a count of 2.
                                    xrefCount = xGraph.NumNodes - 1;
                                }

                                try
                                {
                                    DBDictionary rasterDefDict = DwgHelper.GetRasterImageDefs(db, trans);

                                    if (rasterDefDict != null)
                                    {
                                        foreach (DBDictionaryEntry de in rasterDefDict)
                                        {
                                            string path = null;
                                            // Dictionary entries for which getRasterImageDef
                                            // returns null are skipped and not counted.
                                            RasterImageDef rDef = DwgHelper.getRasterImageDef(trans, de, ref path, null, null);

                                            if (rDef == null)
                                                continue;

                                            xrefCount++;
                                        }
                                    }
                                }
                                catch
                                {

                                }
                            }
                            catch
                            {

                            }
                        }
                        finally
                        {
                            // Commit sits in finally because the inner catch blocks swallow errors
                            // and the transaction still has to end.
                            trans.Commit();
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(globalLocker);
            }

            return xrefCount;
        }
        #endregion

        #region 检查文本样式支持
        /// <summary>
        /// 取得字体列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetWinFonts()
        {
            // The default list is lower-cased, matching the case-insensitive lookups in
            // CheckTextStyleTableRecord.
            return GetWinFonts(true);
        }

        /// <summary>
        /// Builds the names of the installed font families from InstalledFontCollection, taken
        /// through GetName with argument 1. Families whose name comes back empty are left out, and
        /// duplicates are not removed.
        /// </summary>
        public static List<string> GetWinFonts(bool toLower)
        {
            List<string> fontNames = new List<string>();
            InstalledFontCollection fontsCollection = new System.Drawing.Text.InstalledFontCollection();
            FontFamily[] fontFamilies = fontsCollection.Families;

            for (int i = 0; i < fontFamilies.Length; i++)
            {
                FontFamily font = fontFamilies[i];
                string name = font.GetName(1);

                if (!string.IsNullOrEmpty(name))
                {
                    if (toLower)
                    {
                        fontNames.Add(name.ToLower());
                    }
                    else
                    {
                        fontNames.Add(name);
                    }
                }
            }
            return fontNames;
        }

        /// <summary>
        ///检查是否是大字体库
        /// </summary>
        /// <param name="shxFilePath"></param>
        /// <returns></returns>
        public static bool CheckIsBigFont(string shxFilePath)
        {
            FileInfo fi = new FileInfo(shxFilePath);

            if (fi.Length > 0)
            {
                using (StreamReader sr = fi.OpenText())
                {
                    string text = sr.ReadLine();

                    if (!string.IsNullOrEmpty(text))
                    {
                        return text.IndexOf("bigfont", StringComparison.OrdinalIgnoreCase) > 0;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks every text style in the drawing and fixes missing font files by asking the user
        /// for replacements. It saves the drawing only when autoSave is set and at least one dialog
        /// choice was applied. Errors are logged and not rethrown.
        /// </summary>
        public static void UpdateTextStyleFiles(string dwgFilePath, bool autoSave)
        {
            if (!File.Exists(dwgFilePath)) { return; }

            bool isNew = false;
            Database database = null;
            bool isUpdated = false;

            try
            {
                using (DwgLocker locker = new DwgLocker(dwgFilePath))
                {
                    // Unlike the read-only checks, this call passes true to GetDatabase, and the
                    // records below are opened for write so that file names can be changed.
                    database = DwgHelper.GetDatabase(dwgFilePath, out isNew, true);

                    using (DwgTransaction trans = new DwgTransaction(database, locker))
                    {
                        try
                        {
                            // Maps a lower-cased missing font name to the replacement chosen
                            // earlier in this call. Later styles with the same missing font reuse
                            // that choice without another dialog.
                            Dictionary<string, string> updatedFonts = new Dictionary<string, string>();
                            List<string> winFonts = DwgHelper.GetWinFonts();
                            List<string> cadFontDirPaths = DwgHelper.GetCadFontDirPaths();

                            TextStyleTable tsTable = trans.GetObject(database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

                            foreach (ObjectId tableId in tsTable)
                            {
                                try
                                {
                                    string errorFontName = null;
                                    string errorBigFontName = null;
                                    TextStyleTableRecord styleRecord = trans.GetObject(tableId, OpenMode.ForWrite) as TextStyleTableRecord;

                                    if (!DwgHelper.CheckTextStyleTableRecord(styleRecord, winFonts, cadFontDirPaths, out errorFontName, out errorBigFontName))
                                    {
                                        if (!string.IsNullOrEmpty(errorFontName) || !string.IsNullOrEmpty(errorBigFontName))
                                        {
                                            bool isUpdateRecord = false;

                                            if (!string.IsNullOrEmpty(errorBigFontName))
                                            {
                                                if (updatedFonts.ContainsKey(errorBigFontName.ToLower()))
                                                {
                                                    isUpdateRecord = true;
                                                    styleRecord.BigFontFileName = updatedFonts[errorBigFontName.ToLower()];
                                                }
                                            }

                                            if (!string.IsNullOrEmpty(errorFontName))
                                            {
                                                if (updatedFonts.ContainsKey(errorFontName.ToLower()))
                                                {
                                                    isUpdateRecord = true;
                                                    styleRecord.FileName = updatedFonts[errorFontName.ToLower()];
                                                }
                                            }

                                            // If either missing name already had a mapping, the
                                            // record is finished here. No dialog opens for the
                                            // other name on this record.
                                            if (isUpdateRecord)
                                            {
                                                continue;
                                            }

                                            if (!string.IsNullOrEmpty(errorFontName))
                                            {
                                                using (FrmSelectTextStyle frm = new FrmSelectTextStyle(styleRecord.Name, errorFontName, false))
                                                {
                                                    if (frm.ShowDialog() == DialogResult.OK)
                                                    {
                                                        isUpdated = true;
                                                        // Only the file name without extension is stored on
                                                        // the style. For example, a selection of "abc.shx"
                                                        // sets FileName to "abc".
                                                        styleRecord.FileName = Path.GetFileNameWithoutExtension(frm.GetSelectedSHXName());
                                                        updatedFonts[errorFontName.ToLower()] = styleRecord.FileName;
                                                    }
                                                }
                                            }

                                            // The big font dialog opens only if that name was not
                                            // mapped in the meantime, for example by a main font
                                            // choice above that used the same name.
                                            if (!string.IsNullOrEmpty(errorBigFontName) && !updatedFonts.ContainsKey(errorBigFontName.ToLower()))
                                            {
                                                using (FrmSelectTextStyle frm = new FrmSelectTextStyle(styleRecord.Name, errorBigFontName, true))
                                                {
                                                    if (frm.ShowDialog() == DialogResult.OK)
                                                    {
                                                        isUpdated = true;
                                                        styleRecord.BigFontFileName = Path.GetFileNameWithoutExtension(frm.GetSelectedBigName());
                                                        updatedFonts[errorBigFontName.ToLower()] = styleRecord.BigFontFileName;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception ex) { Log.Write(ex); }
                            }
                        }
                        finally
                        {
                            // Commit runs even after per-record failures, so every change made to
                            // the records so far is kept in the database.
                            trans.Commit();
                        }
                    }
                }
            }
            catch (System.Exception ex) { Log.Write(ex); }
            finally
            {
                // The screen is refreshed only for a database that was already open, because a
                // newly loaded one is not on screen.
                if (isUpdated && !isNew)
                {
                    Application.UpdateScreen();
                }

                // The single & evaluates both flags, and a save happens only when isUpdated is
                // true.
                if (autoSave & isUpdated)
                {
                    DwgHelper.SaveAs(database, dwgFilePath);
                }

                if (isNew && database != null)
                {
                    database.Dispose();
                }
            }
        }

        /// <summary>
        /// 检查文字样式
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="isEducation"></param>
        /// <param name="isFileSharingViolation"></param>
        /// <returns></returns>
        public static List<string> CheckTextStyleFiles(string dwgFilePath, out bool isEducation, out bool isFileSharingViolation)
        {
            isEducation = false;
            isFileSharingViolation = false;
            bool isNew = false;
            Database database = null;
            List<string> errorFonts = new List<string>();
            List<string> errorFontNames = new List<string>();

            string currentFontStyle = BIMConfig.GetBIMValue(BIMConfig.BIM_CONFIG_TITLE_CZZT_KEY);

            // The check runs only when the configured value for this key equals the expected
            // constant, so an empty list can also mean the check was switched off.
            if (string.IsNullOrEmpty(dwgFilePath) || currentFontStyle != BIMConfig.BIM_CONFIG_TITLE_CZZT_VALUE)
            {
                return errorFonts;
            }

            AcadDocument acadDocument = GetAcadDocument(dwgFilePath);

            // When GetAcadDocument returns a document for this path, the check is skipped and an
            // empty list is returned.
            if (acadDocument != null)
            {
                return errorFonts;
            }

            try
            {
                using (DwgLocker locker = new DwgLocker(dwgFilePath))
                {
                    database = GetDatabase(dwgFilePath, out isNew, false, out isFileSharingViolation);

                    // On a sharing violation the list comes back empty. Callers must read
                    // isFileSharingViolation to tell this case apart from a drawing with no
                    // missing fonts.
                    if(isFileSharingViolation)
                    {
                        return errorFonts;
                    }

                    isEducation = CheckIsEducation(database);

                    using (DwgTransaction trans = new DwgTransaction(database, locker))
                    {
                        try
                        {
                            List<string> winFonts = DwgHelper.GetWinFonts();
                            List<string> cadFontDirPaths = DwgHelper.GetCadFontDirPaths();

                            TextStyleTable tsTable = trans.GetObject(database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

                            foreach (ObjectId tableId in tsTable)
                            {
                                try
                                {
                                    string errorFontName = null;
                                    string errorBigFontName = null;
                                    TextStyleTableRecord styleRecord = trans.GetObject(tableId, OpenMode.ForRead) as TextStyleTableRecord;

                                    if (!DwgHelper.CheckTextStyleTableRecord(styleRecord, winFonts, cadFontDirPaths, out errorFontName, out errorBigFontName))
                                    {
                                        // Both names go into the same list, so main font and big
                                        // font names are not told apart in the result.
                                        string[] fs = new string[] { errorFontName, errorBigFontName };

                                        foreach (string f in fs)
                                        {
                                            if (!string.IsNullOrEmpty(f))
                                            {
                                                string f2 = f.ToLower();

                                                // Deduplication compares lower-cased names, while
                                                // the list keeps the caller-facing spelling.
                                                if (!errorFontNames.Contains(f2))
                                                {
                                                    errorFontNames.Add(f2);
                                                    errorFonts.Add(f);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception ex) { Log.Write(ex); }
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
                if (isNew && database != null)
                {
                    database.Dispose();
                }
            }

            return errorFonts;
        }

        /// <summary>
        /// 取得cad的字体路径
        /// </summary>
        /// <returns></returns>
        public static List<string> GetCadFontDirPaths()
        {
            List<string> cadFontDirPaths = new List<string>();
            string cadFontDir = System.IO.Path.Combine(CadApp.CadPath, "Fonts");
            cadFontDirPaths.Add(cadFontDir.ToLower());

            Microsoft.Win32.RegistryKey rkey = GetGeneralSettingRegistryKey();

            if (rkey != null)
            {
                // Extra directories come from this registry value, which holds paths separated by
                // semicolons.
                Object s = rkey.GetValue("PrinterStyleSheetDir");

                if (s != null)
                {
                    string[] dirPaths = s.ToString().Trim().Split(';');

                    for (int n = 0; n < dirPaths.Length; n++)
                    {
                        string dirPath = dirPaths[n];
                        string dirPath2 = dirPath.Trim().ToLower();

                        // Each path is trimmed and lower-cased, and it is skipped when it is empty
                        // or does not exist on disk.
                        if (string.IsNullOrEmpty(dirPath2) || !Directory.Exists(dirPath2))
                        {
                            continue;
                        }

                        if (!cadFontDirPaths.Contains(dirPath2))
                        {
                            // A path is added only if it contains "third party" or "thirdparty".
                            // For example, of "x;y\third party\fonts", only the second path is
                            // added, and only if it exists.
                            if (dirPath2.Contains("third party") || dirPath2.Contains("thirdparty"))
                            {
                                cadFontDirPaths.Add(dirPath2);
                            }
                        }
                    }
                }
            }

            return cadFontDirPaths;
        }

        /// <summary>
        /// Returns true when the font file exists in the Windows fonts folder or in any of the
        /// given directories. An empty name counts as present.
        /// </summary>
        public static bool CheckTextFontFile(string fontFileName, List<string> cadFontDirPaths)
        {
            if (string.IsNullOrEmpty(fontFileName))
            {
                return true;
            }

            // Any directory in the stored name is dropped and only the file name is searched for.
            // A name with no extension gets ".shx", so "abc" is looked for as "abc.shx".
            string fontFileName2 = System.IO.Path.GetFileName(fontFileName);
            string extension = System.IO.Path.GetExtension(fontFileName);

            if (string.IsNullOrEmpty(extension))
            {
                fontFileName2 += ".shx";
            }

            // The Windows fonts folder is found as the parent of the System folder plus "fonts".
            // For example, a System folder of C:\Windows\System32 gives C:\Windows\fonts\.
            string dir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.System)), @"fonts\");
            string systemTempFilePath = System.IO.Path.Combine(dir, fontFileName2);

            if (File.Exists(systemTempFilePath))
            {
                return true;
            }

            foreach (string cadFontDir in cadFontDirPaths)
            {
                string tempFilePath = System.IO.Path.Combine(cadFontDir, fontFileName2);

                if (File.Exists(tempFilePath))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collapses the two error names into one out value and prefers the main font name. For
        /// example, if only the big font is missing, errorFontName returns the big font name.
        /// </summary>
        public static bool CheckTextStyleTableRecord(TextStyleTableRecord styleRecord, List<string> winFonts, List<string> cadFontDirPaths, out string errorFontName)
        {
            string errorBigFontName = null;
            bool b = CheckTextStyleTableRecord(styleRecord, winFonts, cadFontDirPaths, out errorFontName, out errorBigFontName);

            if (string.IsNullOrEmpty(errorFontName))
            {
                errorFontName = errorBigFontName;
            }

            return b;
        }

        /// <summary>
        /// Returns true only when neither error name was set. Styles with no TypeFace are checked
        /// as SHX files, and styles with a TypeFace are checked against the installed font list.
        /// </summary>
        public static bool CheckTextStyleTableRecord(TextStyleTableRecord styleRecord, List<string> winFonts, List<string> cadFontDirPaths, out string errorFontName, out string errorBigFontName)
        {
            errorFontName = null;
            errorBigFontName = null;

            try
            {
                if (string.IsNullOrEmpty(styleRecord.Font.TypeFace))
                {
                    #region 检查SHX文件
                    // The big font file and the main SHX file are each checked, so both error
                    // names may come back from this branch.
                    if (!string.IsNullOrEmpty(styleRecord.BigFontFileName))
                    {
                        if (!CheckTextFontFile(styleRecord.BigFontFileName, cadFontDirPaths))
                        {
                            // Error names are always reported as the base name plus ".shx",
                            // whatever extension the style stored.
                            errorBigFontName = System.IO.Path.GetFileNameWithoutExtension(styleRecord.BigFontFileName) + ".shx";
                        }
                    }
                    if (!string.IsNullOrEmpty(styleRecord.FileName))
                    {
                        if (!CheckTextFontFile(styleRecord.FileName, cadFontDirPaths))
                        {
                            errorFontName = System.IO.Path.GetFileNameWithoutExtension(styleRecord.FileName) + ".shx";
                        }
                    }
                    #endregion
                }
                else if (!string.IsNullOrEmpty(styleRecord.Font.TypeFace))
                {
                    #region 检查系统字体
                    // The face is mapped through GetFontName first, so alias spellings match the
                    // installed name. The list comes from GetWinFonts(true) and is lower case,
                    // so the comparison ignores case.
                    if (!winFonts.Contains(GetFontName(styleRecord.Font.TypeFace), StringComparer.CurrentCultureIgnoreCase))
                    {
                        errorFontName = styleRecord.Font.TypeFace;
                    }
                    #endregion
                }
            }
            catch (System.Exception ex) { Log.Write(ex); }

            // If an exception was logged midway, the result reflects only the names set before it
            // was thrown.
            return string.IsNullOrEmpty(errorFontName) && string.IsNullOrEmpty(errorBigFontName);
        }

        /// <summary>
        /// Resolves the style name through GetTextStyleId, so an unknown name falls back to the
        /// database's current style and does not throw.
        /// </summary>
        public static void SetTextStyleId(Database db, DwgTransaction trans, DBText dbText, string textStyle)
        {
            SetTextStyleId(db, trans, dbText, GetTextStyleId(db, trans, textStyle));
        }

        public static void SetTextStyleId(Database db, DwgTransaction trans, DBText dbText, ObjectId textStyleid)
        {
            dbText.TextStyle = textStyleid;
        }

        public static void SetTextStyleId(Database db, DwgTransaction trans, MText mText, string textStyle)
        {
            SetTextStyleId(db, trans, mText, GetTextStyleId(db, trans, textStyle));
        }

        public static void SetTextStyleId(Database db, DwgTransaction trans, MText mText, ObjectId textStyleid)
        {
            mText.TextStyle = textStyleid;
        }

        /// <summary>
        /// Returns null when the MText has no style, when its style has been erased, or when
        /// opening it fails. Callers must handle null.
        /// </summary>
        public static TextStyleTableRecord GetTextStyleRecord(DwgTransaction trans, MText mText)
        {
            ObjectId styleId = ObjectId.Null;
            styleId = mText.TextStyle;

            if (styleId == ObjectId.Null || styleId.IsErased)
            {
                return null;
            }

            try
            {
                // The false argument asks GetObject not to open erased objects.
                TextStyleTableRecord tr = trans.GetObject(styleId, OpenMode.ForRead, false) as TextStyleTableRecord;
                return tr;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// An empty name is treated as "Standard". A name missing from the table falls back to
        /// db.Textstyle, the database's current text style, so the result is never an id for a
        /// missing name.
        /// </summary>
        public static ObjectId GetTextStyleId(Database db, DwgTransaction trans, string textStyle)
        {
            textStyle = string.IsNullOrEmpty(textStyle) ? "Standard" : textStyle;
            TextStyleTable textStyleTable = trans.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
            return textStyleTable.Has(textStyle) ? textStyleTable[textStyle] : db.Textstyle;
        }

        /// <summary>
        /// Maps the exact font key constants to their file name constants. Any other name, or a
        /// match that differs only in case, returns null.
        /// </summary>
        public static string CheckTypeFace(string fontName)
        {
            if (string.IsNullOrEmpty(fontName))
            {
                return null;
            }

            switch (fontName)
            {
                case GeneralConstDefine.FONT_HZTXT_KEY:
                    return GeneralConstDefine.FONT_HZTXT_KEY_FILENAME;
                case GeneralConstDefine.FONT_XCH_KEY:
                    return GeneralConstDefine.FONT_XCH_KEY_FILENAME;
                case GeneralConstDefine.FONT_DIMM_KEY:
                    return GeneralConstDefine.FONT_DIMM_KEY_FILENAME;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Lower-cases the face and compares it with the key constants, mapping alias keys to one
        /// canonical key. An unmatched face is returned unchanged, in its original case.
        /// </summary>
        public static string GetFontName(string typeFace)
        {
            if (string.IsNullOrEmpty(typeFace))
            {
                return null;
            }

            switch (typeFace.ToLower())
            {
                case GeneralConstDefine.FONT_HZTXT_KEY:
                    return GeneralConstDefine.FONT_HZTXT_KEY;
                case GeneralConstDefine.FONT_XCH_KEY:
                case GeneralConstDefine.FONT_XCH_KEY2:
                    return GeneralConstDefine.FONT_XCH_KEY;
                case GeneralConstDefine.FONT_DIMM_KEY:
                case GeneralConstDefine.FONT_DIMM_KEY_FILENAME2:
                    return GeneralConstDefine.FONT_DIMM_KEY;
                default:
                    return typeFace;
            }
        }
        #endregion
    }
}
