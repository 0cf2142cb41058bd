/*
 * Provides layer editing (create, hide, make plottable, erase contents) and drawing-database
 * access for DWG files. Overloads that take a file path find the document with GetArxDocument,
 * wrap the work in a DwgLocker and DwgTransaction, and commit in a finally block. Overloads that
 * take a Database and DwgTransaction run inside the caller's transaction and leave committing to
 * the caller. Most methods that do real work first lock on DwgLocker.GetGlobalLocker for the path,
 * database or document. GetEntityRecords unlocks locked layers, passes each entity record in the
 * chosen layouts to a callback, then relocks those layers; DeleteLayerEntities uses it to collect
 * entities before erasing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Data;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using AcCm = Autodesk.AutoCAD.Colors;
using AcGe = Autodesk.AutoCAD.Geometry;

using AcadInterop = Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Windows;
using ed = Autodesk.AutoCAD.EditorInput;
using SYNEVAN.FenraDex;
namespace SYNEVAN.FenraDex.CADExt {
    public static partial class DwgHelper {
        /// <summary>
        /// Erases every entity on the given layers that passes TestEntityIsInView, and returns how
        /// many erasures succeeded. Null or empty input returns 0, and null or empty names are
        /// skipped. Names are matched by upper-casing both sides, so {"wall", "", null} becomes
        /// {"WALL"} and matches an entity on layer "Wall".
        /// </summary>
        public static int DeleteLayerEntities(string dwgFilePath, Database db, DwgTransaction trans, string[] layers) {
            lock (DwgLocker.GetGlobalLocker(dwgFilePath)) {
                int count = 0;
                if (layers == null) { return 0; }
                if (layers.Length == 0) { return 0; }

                List<string> lockedLayers = null;

                List<string> layers2 = new List<string>();
                foreach (string layer in layers) {
                    if (string.IsNullOrEmpty(layer)) { continue; }
                    layers2.Add(layer.ToUpper());
                }

                // Locked layers are unlocked for the whole collect-and-erase pass because entities
                // on a locked layer cannot be erased; the finally block relocks them even if
                // erasing throws.
                try {
                    bool isInTangent = CadUtility.CheckIsInTangent();
                    List<ObjectId> delEntityIds = new List<ObjectId>();

                    lockedLayers = GetLockedLayers(dwgFilePath);
                    SetLayersLocked(db, trans, lockedLayers, false);

                    // The callback only collects ids and erasing waits until the walk ends, so no
                    // layout records are changed while they are being enumerated.
                    DwgHelper.GetEntityRecords(
                        dwgFilePath,
                        db,
                        trans,
                        OpenMode.ForRead,
                        false,
                        (filePath, _fdb, _trans, openMode, entRec, fdwg, fspaceName) => {
                            if (!_trans.TestEntityIsInView(fdwg, entRec)) {
                                return;
                            }
                            Entity ent = _trans.GetObject(entRec.Id, OpenMode.ForRead) as Entity;
                            if (ent != null) {
                                if (layers2.Contains(ent.Layer.ToUpper())) {
                                    // Keeps each id once, so an entity is erased and counted only
                                    // once.
                                    if (!delEntityIds.Contains(ent.ObjectId)) {
                                        delEntityIds.Add(ent.ObjectId);
                                    }
                                }
                            }
                            return;
                        });

                    foreach (ObjectId entId in delEntityIds) {
                        // Each collected entity is reopened for write in the caller's transaction.
                        // A failed erase is logged, is not counted and does not stop the remaining
                        // erasures.
                        DBObject obj = trans.GetObject(entId, OpenMode.ForWrite, false);
                        if (obj != null) {
                            try {
                                EraseEntity(db, trans, obj, isInTangent);
                                count++;
                            } catch (System.Exception ex) {
                                Log.Write(ex);
                            }
                        }
                    }
                } finally {
                    SetLayersLocked(db, trans, lockedLayers, true);
                }
                return count;
            }
        }

        /// <summary>
        /// Splits a comma-separated list and forwards it. Names are not trimmed and the later match
        /// is exact apart from case, so "A, B" looks for "A" and " B". An empty string does
        /// nothing, and any exception is logged and swallowed.
        /// </summary>
        public static void SetLayerPlottable(string dwgFilePath, string layernames, bool plottable, bool doSave) {
            try {
                if (!string.IsNullOrEmpty(layernames)) {
                    string[] _layernames = layernames.Split(new char[] { ',' });
                    SetLayerPlottable(dwgFilePath, _layernames, plottable, doSave);
                }
            } catch (System.Exception ex) {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Returns without changes when GetArxDocument finds no document. The commit is in finally,
        /// so any changes made before an exception are still committed.
        /// </summary>
        public static void SetLayerPlottable(string dwgFilePath, string[] layernames, bool plottable, bool doSave) {
            lock (DwgLocker.GetGlobalLocker(dwgFilePath)) {
                if (layernames != null && layernames.Length != 0) {
                    Document document = GetArxDocument(dwgFilePath);
                    if (document == null) { return; }
                    using (DwgLocker dwgLock = new DwgLocker(document)) {
                        using (DwgTransaction trans = new DwgTransaction(document.Database, dwgLock)) {
                            try {
                                DwgHelper.SetLayerPlottable(document.Database, trans, layernames, plottable);
                            } finally {
                                trans.Commit();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens every layer record for write, including records that do not match. Each record is
        /// compared against every requested name, ignoring case. Names that do not exist in the
        /// drawing are ignored, and duplicate names only set the same flag twice.
        /// </summary>
        public static void SetLayerPlottable(Database db, DwgTransaction trans, string[] layernames, bool plottable) {
            lock (DwgLocker.GetGlobalLocker(db)) {
            if (layernames != null && layernames.Length != 0) {
                    LayerTable layerTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                    foreach (ObjectId layerId in layerTable) {
                        LayerTableRecord layerTableRecord = (LayerTableRecord)trans.GetObject(layerId, OpenMode.ForWrite);
                        if (layerTableRecord == null) { continue; }
                        foreach (string item in layernames) {
                            if (String.Equals(item, layerTableRecord.Name, StringComparison.OrdinalIgnoreCase)) {
                                layerTableRecord.IsPlottable = plottable;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when no document is found. Otherwise it creates the layer as plottable
        /// inside its own transaction and commits it.
        /// </summary>
        public static bool CreateLayer(string dwgFilePath, string layername) {
            Document document = GetArxDocument(dwgFilePath);
            if (document == null) { return false; }
            using (DwgLocker dwgLock = new DwgLocker(document)) {
                using (DwgTransaction trans = new DwgTransaction(document.Database, dwgLock)) {
                    try {
                        return CreateLayer(document.Database, trans, layername, true);
                    } finally {
                        trans.Commit();
                    }
                }
            }
        }

        public static bool CreateLayer(Database db, DwgTransaction trans, string layername) {
            return CreateLayer(db, trans, layername, true);
        }

        /// <summary>
        /// Returns true only when it adds a new layer, and false when a layer with the same name in
        /// any case already exists. A null or empty name becomes "0", which every drawing already
        /// has, so that case returns false. The table is opened for write only when a layer has to
        /// be added.
        /// </summary>
        public static bool CreateLayer(Database db, DwgTransaction trans, string layername, bool isPlottable) {
            lock (DwgLocker.GetGlobalLocker(db)) {
            bool result = false;
            if (String.IsNullOrEmpty(layername)) {
                    layername = "0";
                }
                LayerTableRecord layer = null;
                LayerTable layerTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                foreach (ObjectId id in layerTable) {
                    LayerTableRecord rcd = (LayerTableRecord)trans.GetObject(id, OpenMode.ForRead);
                    if (rcd == null) { continue; }
                    if (rcd.Name.Equals(layername, StringComparison.OrdinalIgnoreCase)) {
                        layer = rcd;
                        break;
                    }
                }
                if (layer == null) {
                    result = true;
                    // Reopens the table for write because the first open was read-only and Add
                    // needs write access.
                    layerTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);
                    layer = new LayerTableRecord();
                    layer.Name = layername;
                    layer.IsPlottable = isPlottable;

                    layerTable.Add(layer);

                    // Registers the new record with the transaction so it is committed or rolled
                    // back with the transaction; this must come after layerTable.Add.
                    trans.AddNewlyCreatedDBObject(layer, true);
                }
                return result;
            }
        }

        /// <summary>
        /// Wraps the single name in a list so it goes through the colour-aware CreateLayers path,
        /// not the plottable-flag path above.
        /// </summary>
        public static bool CreateLayer(Database db, DwgTransaction trans, string layer, System.Drawing.Color color) {
            List<string> layers = new List<string>() { layer };
            return CreateLayers(db, trans, layers, color);
        }

        public static bool CreateLayers(Database db, DwgTransaction trans, List<string> layers) {
            // Color.Empty tells the worker below to leave each new layer's default colour
            // unchanged.
            return CreateLayers(db, trans, layers, Color.Empty);
        }

        public static bool CreateLayers(Database db, DwgTransaction trans, string layer, Color color) {
            List<string> layers = new List<string>();
            layers.Add(layer);
            return CreateLayers(db, trans, layers, color);
        }

        /// <summary>
        /// Reads every existing name once, in lower case, then adds each requested name that is
        /// missing. Returns true if at least one layer was added, and false for a null or empty
        /// list. A non-empty colour is converted with AcadColors.GetAcadColor. The table is opened
        /// for write up front because additions are expected.
        /// </summary>
        public static bool CreateLayers(Database db, DwgTransaction trans, List<string> layers, Color color) {
            lock (DwgLocker.GetGlobalLocker(db)) {
            if (layers == null) { return false; }
                if (layers.Count == 0) { return false; }

                bool isChanged = false;
                List<string> layerlist = new List<string>();
                LayerTable layerTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForWrite);
                foreach (ObjectId id in layerTable) {
                    LayerTableRecord rcd = (LayerTableRecord)trans.GetObject(id, OpenMode.ForRead);
                    if (rcd == null) { continue; }
                    layerlist.Add(rcd.Name.ToLower());
                }

                foreach (string layername in layers) {
                    if (layerlist.Contains(layername.ToLower())) continue;
                    LayerTableRecord layer = new LayerTableRecord();
                    layer.Name = layername;
                    if (color != Color.Empty) {
                        layer.Color = AcadColors.GetAcadColor(color);
                    }

                    layerTable.Add(layer);
                    trans.AddNewlyCreatedDBObject(layer, true);
                    isChanged = true;
                }
                return isChanged;
            }
        }

        /// <summary>
        /// Path overload; it does nothing when GetArxDocument finds no document, and it logs and
        /// swallows any exception.
        /// </summary>
        public static void SetSignLayerIsOff(string dwgFilePath, bool isOff) {
            lock (DwgLocker.GetGlobalLocker(dwgFilePath)) {
            try {
                Document document = GetArxDocument(dwgFilePath);
                if (document != null) {
                    using (DwgLocker dwgLock = new DwgLocker(document)) {
                        using (DwgTransaction trans = new DwgTransaction(document.Database, dwgLock)) {
                            try {
                                SetSignLayerIsOff(document.Database, trans, isOff);
                            } finally {
                                trans.Commit();
                            }
                        }
                    }
                }
            } catch (System.Exception ex) {
                    Log.Write(ex);
                }
            }
        }

        /// <summary>
        /// Sets IsOff on every layer whose name starts with s_Sign_Prefix, ignoring case. These are
        /// the names GetSignLayerName builds, for example s_Sign_Prefix + "-" + "WALL" for property
        /// layer "WALL".
        /// </summary>
        public static void SetSignLayerIsOff(Database db, DwgTransaction trans, bool isOff) {
            lock (DwgLocker.GetGlobalLocker(db)) {
            LayerTable layerTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                foreach (ObjectId layerId in layerTable) {
                    LayerTableRecord layerTableRecord = (LayerTableRecord)trans.GetObject(layerId, OpenMode.ForWrite);
                    if (layerTableRecord == null) { continue; }
                    if (layerTableRecord.Name.StartsWith(s_Sign_Prefix, StringComparison.OrdinalIgnoreCase)) {
                        layerTableRecord.IsOff = isOff;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the row's layer column in upper case when the table has that column. Otherwise, or
        /// when the value is empty, it falls back to defaultLayer without changing its case. A
        /// DBNull cell gives an empty string and therefore the default. Example: "pipe" gives
        /// "PIPE".
        /// </summary>
        public static string GetPropertyLayerName(string defaultLayer, DataRow drProperty) {
            string plannedLayer = null;
            if (drProperty.Table.Columns.Contains(DwgDataType.FieldKey_Layer)) {
                plannedLayer = drProperty[DwgDataType.FieldKey_Layer].ToString().ToUpper();
            }
            if (string.IsNullOrEmpty(plannedLayer)) {
                plannedLayer = defaultLayer;
            }
            return plannedLayer;
        }

        /// <summary>
        /// Builds the sign layer name from the resolved property layer, so it matches the prefix
        /// test in SetSignLayerIsOff.
        /// </summary>
        public static string GetSignLayerName(string defaultLayer, DataRow drProperty) {
            string plannedLayer = GetPropertyLayerName(defaultLayer, drProperty);
            return string.Format("{0}-{1}", s_Sign_Prefix, plannedLayer);
        }

        /// <summary>
        /// Makes sure the default layer ("0" when none is given) and every layer named in the first
        /// table of dsProperty exist. CreateLayer skips names that already exist, so a repeated
        /// name only costs another scan of the layer table.
        /// </summary>
        public static void CreateLayers(Database db, DwgTransaction trans, string defaultLayer, DataSet dsProperty) {
            lock (DwgLocker.GetGlobalLocker(db)) {
            if (string.IsNullOrEmpty(defaultLayer)) {
                    defaultLayer = "0";
                }
                List<string> layers = new List<string>();
                CreateLayer(db, trans, defaultLayer);
                layers.Add(defaultLayer.ToLower());

                foreach (DataRow dr in dsProperty.Tables[0].Rows) {
                    string plannedLayer = GetPropertyLayerName(defaultLayer, dr);
                    if (string.IsNullOrEmpty(plannedLayer)) { continue; }
                    if (layers.Contains(plannedLayer.ToLower())) { continue; }
                    layers.Add(plannedLayer);
                    DwgHelper.CreateLayer(db, trans, plannedLayer);
                }
            }
        }

        /// <summary>
        /// Changes only the first layer whose name matches, ignoring case, and does nothing for an
        /// empty name. Layer records are opened for write until a match is found.
        /// </summary>
        public static void SetLayerIsOff(Database db, DwgTransaction trans, string layer, bool isOff) {
            lock (DwgLocker.GetGlobalLocker(db)) {
            if (string.IsNullOrEmpty(layer)) { return; }
                LayerTable layerTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                foreach (ObjectId layerId in layerTable) {
                    LayerTableRecord layerTableRecord = (LayerTableRecord)trans.GetObject(layerId, OpenMode.ForWrite);
                    if (layerTableRecord == null) { continue; }
                    if (layerTableRecord.Name.Equals(layer, StringComparison.OrdinalIgnoreCase)) {
                        layerTableRecord.IsOff = isOff;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a layer by name, ignoring case, through the COM interop collection. Returns
        /// null when acadDoc is null or no layer has that name.
        /// </summary>
        public static AcadInterop.Common.AcadLayer GetAcadLayer(AcadInterop.AcadDocument acadDoc, string layerName) {
            lock (DwgLocker.GetGlobalLocker(acadDoc)) {
            AcadInterop.Common.AcadLayer layer = null;
                if (acadDoc != null) {
                    foreach (AcadInterop.Common.AcadLayer lay in acadDoc.Layers) {
                        if (lay.Name.Equals(layerName, StringComparison.OrdinalIgnoreCase)) {
                            layer = lay;
                            break;
                        }
                    }
                }
                return layer;
            }
        }

        /// <summary>
        /// Convenience overload that discards the sharing-violation flag.
        /// </summary>
        public static Database GetDatabase(string dwgFilePath, out bool isNew, bool allowDBSave = false) {
            bool isFileSharingViolation = false;
            return GetDatabase(dwgFilePath, out isNew, allowDBSave, out isFileSharingViolation);
        }

        /// <summary>
        /// Returns null when the file does not exist or is not a DWG, DWT or DWS file. If the
        /// drawing is open as a document, it returns that document's Database with isNew false.
        /// Otherwise it reads the file into a new Database, sets isNew true and does not dispose
        /// that Database, so the caller owns it.
        /// </summary>
        public static Database GetDatabase(string dwgFilePath, out bool isNew, bool allowDBSave, out bool isFileSharingViolation) {
            lock (DwgLocker.GetGlobalLocker(dwgFilePath)) {
            isNew = false;
                isFileSharingViolation = false;
                if (!File.Exists(dwgFilePath)) { return null; }
                if (!IsDWGFile(dwgFilePath) && !IsDWTFile(dwgFilePath) && !IsDWSFile(dwgFilePath)) { return null; }

                //has opened , return the db
                Document doc = GetArxDocument(dwgFilePath);
                Database db = null;
                if (doc == null) {
                    if (File.Exists(dwgFilePath)) {
                        try {
                            lock (DwgLocker.GetGlobalLocker()) {
                                // When no documents are open, one is added before the side
                                // database is read; this is done under the global locker.
                                if (Application.DocumentManager.Count == 0) {
                                    Application.DocumentManager.Add(null);
                                }
                            }

                            lock (s_Locker) {
                                isNew = true;
                                {
                                    // Creates a Database with no default drawing and no document;
                                    // allowDBSave chooses a ReadWrite or Read share mode for
                                    // ReadDwgFile.
                                    db = new Database(false, true);
                                    try {
                                        if (allowDBSave) {
                                            db.ReadDwgFile(dwgFilePath, FileShare.ReadWrite, true, null);
                                        } else {
                                            db.ReadDwgFile(dwgFilePath, FileShare.Read, true, null);
                                        }
                                    } catch (System.Exception ex) {
                                        // Disposes the partly read database before rethrowing, so
                                        // only the outer catch deals with the failure.
                                        db.Dispose();
                                        db = null;
                                        throw ex;
                                    }
                                }
                            }
                        } catch (System.Exception ex) {
                            Log.Write(ex);
                            // A sharing violation is detected from the exception message. In that
                            // case the exception is swallowed and null is returned with the flag
                            // set; isNew is already true at this point. Any other error is passed
                            // to ThrowDbException.
                            isFileSharingViolation
                                   = !String.IsNullOrEmpty(ex.Message) && ex.Message.Contains("AT::E_FileSharingViolation");
                            if (!isFileSharingViolation) {
                                ThrowDbException(ex);
                            }
                        }

                    } else {
                        // Reached only if the file disappeared after the first existence check.
                        throw new System.Exception("图形文件不存在！");
                    }
                } else {
                    db = doc.Database;
                }
                return db;
            }
        }

        /// <summary>
        /// Returns true when tp is one of the listed types or its direct base type is one of them;
        /// deeper ancestors do not count. Example: if tp derives from B and B derives from C,
        /// listing B matches and listing only C does not. A null array returns false.
        /// </summary>
        public static bool InDbObjectType(Type tp, Type[] dbObjTypes) {
            bool result = false;
            if (dbObjTypes == null) { return result; }
            foreach (Type dboType in dbObjTypes) {
                if (tp == dboType || tp.BaseType == dboType) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Passes a null transaction, so the final overload creates its own transaction and commits
        /// it.
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, OpenMode openMode, AfterGetEntityRecord afterGetEntityRecord) {
            GetEntityRecords(dwgFilePath, db, null, openMode, false, false, afterGetEntityRecord);
        }

        public static void GetEntityRecords(string dwgFilePath, Database db, OpenMode openMode, bool modelSpaceOnly, AfterGetEntityRecord afterGetEntityRecord) {
            GetEntityRecords(dwgFilePath, db, null, openMode, modelSpaceOnly, false, afterGetEntityRecord);
        }

        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, AfterGetEntityRecord afterGetEntityRecord) {
            GetEntityRecords(dwgFilePath, db, trans, openMode, false, false, afterGetEntityRecord);
        }

        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, bool modelSpaceOnly, AfterGetEntityRecord afterGetEntityRecord) {
            GetEntityRecords(dwgFilePath, db, trans, openMode, modelSpaceOnly, false, afterGetEntityRecord);
        }

        /// <summary>
        /// modelSpaceOnly limits the walk to the layout named by GetFirstSpaceName(); otherwise the
        /// null list means all layouts.
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, bool modelSpaceOnly, bool searchSubBlock, AfterGetEntityRecord afterGetEntityRecord) {
            List<string> spaceNames = null;
            if (modelSpaceOnly) {
                spaceNames = new List<string>();
                spaceNames.Add(GetFirstSpaceName());
            }
            GetEntityRecords(dwgFilePath, db, trans, openMode, spaceNames, searchSubBlock, afterGetEntityRecord);
        }

        /// <summary>
        /// A non-null empty list returns at once without any callbacks, while null walks every
        /// layout. Layout keys and requested names are compared in upper case. When trans is null,
        /// a DwgLocker on db.Filename and a new transaction are created here; the finally block
        /// commits that transaction and disposes the locker.
        /// </summary>
        public static void GetEntityRecords(string dwgFilePath, Database db, DwgTransaction trans, OpenMode openMode, List<string> spaceNames, bool searchSubBlock, AfterGetEntityRecord afterGetEntityRecord) {
            lock (DwgLocker.GetGlobalLocker(dwgFilePath)) {
                if (spaceNames != null && spaceNames.Count == 0) { return; }
                bool newTrans = false;
                DwgLocker dwgLock = null;
                List<string> lockedLayers = new List<string>();
                try {
                    if (trans == null) {
                        newTrans = true;
                        dwgLock = new DwgLocker(db.Filename);
                        trans = new DwgTransaction(db, dwgLock);
                    }

                    List<string> spaces = new List<string>();
                    if (spaceNames != null) {
                        foreach (string item in spaceNames) {
                            spaces.Add(item.ToUpper());
                        }
                    }
                    // Layers stay unlocked for the whole walk, so callbacks can write to entities
                    // on locked layers.
                    lockedLayers = GetLockedLayers(db, trans);
                    SetLayersLocked(db, trans, lockedLayers, false);

                    BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, openMode);
                    DBDictionary layoutDict = (DBDictionary)trans.GetObject(db.LayoutDictionaryId, openMode);
                    foreach (DBDictionaryEntry entry in layoutDict) {
                        if (spaces.Count == 0 || spaces.Contains(entry.Key.ToUpper())) {
                            Layout l = (Layout)trans.GetObject(entry.Value, openMode);
                            BlockTableRecord btr = (BlockTableRecord)trans.GetObject(l.BlockTableRecordId, openMode);
                            // Passes each selected layout's block record and its dictionary key as
                            // the space name, so the callback receives the layout name.
                            GetBlockEntityRecords(dwgFilePath, db, trans, openMode, bt, btr.ObjectId, entry.Key, searchSubBlock, afterGetEntityRecord);
                        }
                    }
                } finally {
                    // Relocks the layers before committing an owned transaction, so the relocking
                    // is part of the committed changes.
                    SetLayersLocked(db, trans, lockedLayers, true);
                    if (newTrans) {
                        trans.Commit();
                    }
                    if (dwgLock != null) {
                        dwgLock.Dispose();
                    }
                }
            }
        }
    }
}
