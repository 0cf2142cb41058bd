/*
 * Works with an open drawing database through a caller-supplied DwgTransaction: it finds or
 * creates table styles, removes entities by handle or layer, collects closed polylines and text
 * into DataTables, recentres hatches, and measures the drawing's overall extents. Most methods
 * hand a callback to DwgHelper.IterateEntityIds, which calls it once for each object it visits,
 * with the transaction, the object and the name of the space it belongs to. The query methods fill
 * a table or list inside that callback. The removal methods only gather ObjectIds during the walk
 * and pass them to trans.RemoveObjects once the walk has finished. The document-level
 * RemoveEntities overloads take their own locks and transaction and commit it themselves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.ComponentModel;
using Autodesk.AutoCAD.Interop;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class DwgHelper
    {
        /// <summary>
        /// Returns the table style stored under tableStyleName, opened for write, and reports
        /// through isNew whether it had to be made. The name test is an ordinal, case-sensitive
        /// string.Equals over every dictionary entry. When nothing matches, a blank TableStyle is
        /// added to the dictionary under that name and registered with the transaction, so it is
        /// saved when the transaction commits. The dictionary is opened for write so that this
        /// insertion is allowed.
        /// </summary>
        public static TableStyle CreateTableStyle(DwgTransaction trans, string tableStyleName, out bool isNew)
        {
            isNew = false;
            TableStyle ts = null;
            DBDictionary dict = (DBDictionary)trans.GetObject(trans.Database.TableStyleDictionaryId, OpenMode.ForWrite);
            foreach (DBDictionaryEntry entry in dict)
            {
                if (string.Equals(entry.Key, tableStyleName))
                    ts = (TableStyle)trans.GetObject(entry.Value, OpenMode.ForWrite);
            }
            if (ts == null)
            {
                isNew = true;
                ts = new TableStyle();
                dict[tableStyleName] = ts;
                trans.AddNewlyCreatedDBObject(ts, true);
            }

            return ts;
        }
        /// <summary>
        /// Read-only counterpart of CreateTableStyle. It uses the same case-sensitive name match,
        /// opens the style in the caller's openMode, and returns null when no entry has that name.
        /// </summary>
        public static TableStyle GetTableStyle(DwgTransaction trans, string tableStyleName, OpenMode openMode)
        {
            TableStyle ts = null;
            DBDictionary dict = (DBDictionary)trans.GetObject(trans.Database.TableStyleDictionaryId, OpenMode.ForRead);
            foreach (DBDictionaryEntry entry in dict)
            {
                if (string.Equals(entry.Key, tableStyleName))
                    ts = (TableStyle)trans.GetObject(entry.Value, openMode);
            }
            return ts;

        }

        public static string CheckCompareFile(string dwgFile, bool allowDeleteOld)
        {
            return dwgFile;
        }

        /// <summary>
        /// Resolves the drawing path to a Document through GetArxDocument and hands it to the
        /// Document overload, which returns quietly when no document is found.
        /// </summary>
        public static void RemoveEntities(string dwgFilePath, List<long> ids_remove)
        {
            Document arxDoc = GetArxDocument(dwgFilePath);

            RemoveEntities(arxDoc, ids_remove);
        }
        /// <summary>
        /// Erases the entities whose handle values are listed. An empty list or a null document
        /// returns at once. The global lock for the document name is taken first, then the document
        /// lock, then the transaction.
        /// </summary>
        public static void RemoveEntities(Document arxDoc, List<long> ids_remove)
        {
            if (arxDoc == null || ids_remove.Count == 0)
                return;
            try
            {
                lock (DwgLocker.GetGlobalLocker(arxDoc.Name))
                {
                    using (DwgLocker locker = new DwgLocker(arxDoc))
                    {
                        using (DwgTransaction trans = new DwgTransaction(arxDoc.Database, locker))
                        {
                            try
                            {
                                foreach (long handle in ids_remove)
                                {
                                    // A handle that resolves to a non-entity object gives null
                                    // from the as-cast and is passed over.
                                    ObjectId eid = GetObjectId(handle);
                                    Autodesk.AutoCAD.DatabaseServices.Entity entity = trans.GetObject(eid, OpenMode.ForWrite, false) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                    if (entity != null)
                                    {
                                        entity.Erase(true);
                                    }
                                }
                            }
                            finally
                            {
                                // Commit sits in finally, so entities erased before an exception
                                // in the loop stay erased; the exception then reaches the outer
                                // catch.
                                trans.Commit();
                            }

                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures are logged and swallowed, so callers get no signal that the removal
                // failed.
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Removes objects whose handle value is in deleteHandles. Each visited object costs a
        /// linear List.Contains, so the work grows with objects times handles. When ignoreXrefs is
        /// true, a matching block reference whose definition is an xref is kept.
        /// </summary>
        public static void RemoveEntities(DwgTransaction trans, List<long> deleteHandles, bool ignoreXrefs)
        {
            List<ObjectId> delEntityIds = new List<ObjectId>();
            DwgHelper.IterateEntityIds(trans, (t, bt, br, dbObj, spn, args) =>
            {
                if (dbObj != null && deleteHandles.Contains(dbObj.Handle.Value))
                {
                    bool added = true;
                    if (ignoreXrefs && dbObj is BlockReference)
                    {
                        BlockReference br2 = dbObj as BlockReference;
                        var btr = t.GetObject(br2.BlockTableRecord, OpenMode.ForRead, false) as BlockTableRecord;
                        if (IsXrefBlockTableRecord(btr))
                            added = false;
                    }
                    if (added)
                        delEntityIds.Add(dbObj.Id);
                }
            });
            // Removal waits until the walk is over, so the iteration never meets objects it has
            // already removed.
            trans.RemoveObjects(delEntityIds);

        }
        /// <summary>
        /// Removes every entity on a listed layer. The layer name is matched as stored or in upper
        /// case. Example: layer "Wall" is caught by list entry "Wall" or "WALL", but not by "wall".
        /// Entities with an empty layer name are never removed.
        /// </summary>
        public static void RemoveEntityByLayers(DwgTransaction trans, List<string> deleteLayers)
        {
            List<ObjectId> delEntityIds = new List<ObjectId>();
            DwgHelper.IterateEntityIds(trans, (t, bt, br, dbObj, spn, args) =>
            {
                Autodesk.AutoCAD.DatabaseServices.Entity entity = dbObj as Autodesk.AutoCAD.DatabaseServices.Entity;
                if (entity != null && !string.IsNullOrEmpty(entity.Layer) && (deleteLayers.Contains(entity.Layer) || deleteLayers.Contains(entity.Layer.ToUpper())))
                {
                    delEntityIds.Add(entity.Id);
                }
            });

            trans.RemoveObjects(delEntityIds);

        }

        /// <summary>
        /// Builds a row for each closed Polyline, Polyline2d or Polyline3d on a listed layer,
        /// matched case-sensitively. Each row holds the layer, object id, handle value and space
        /// name.
        /// </summary>
        public static DataTable GetClosePolyLine(DwgTransaction trans, List<string> layers)
        {
            var list = trans.CreateDataTable("polyline", "handle", "√ÊÚ∂", "strLayerName", "ObjectId", "spaceName", "√ÊÚ∂", System.Data.SqlDbType.Binary, "√ÊÚ∂");
            //ÀÈ
            DwgHelper.IterateEntityIds(trans, (t, bt, br, dbObj, spn, args) =>
            {
                if (dbObj is Polyline || dbObj is Polyline2d || dbObj is Polyline3d)
                {
                    var curve = dbObj as Curve;
                    if (curve.Closed && layers.Contains(curve.Layer))
                    {
                        var row = list.NewRow();
                        row["strLayerName"] = curve.Layer;
                        row["ObjectId"] = GetObjectId(curve);
                        row["handle"] = curve.Handle.Value;
                        row["spaceName"] = spn;
                        // If GetExtents3d throws, the exception is swallowed and the row is still
                        // added, only without the extents values.
                        try
                        {
                            var ext = GetExtents3d(curve);
                            var minPt = ext.MinPoint;
                            var maxPt = ext.MaxPoint;
                            row["√ÊÚ∂"] = new double[] { minPt.X, minPt.Y, minPt.Z };
                            row["√ÊÚ∂"] = new double[] { maxPt.X, maxPt.Y, maxPt.Z };
                        }
                        catch { }
                        list.Rows.Add(row);
                    }
                }
            });

            return list;
        }

        /// <summary>
        /// Collects text into one table: a row for each MText or DBText, and a row for each
        /// non-empty attribute of each block reference. A row holds the object id, the text after
        /// ResetText, the insertion point and the geometric extents. A block reference adds rows
        /// only for its attributes, never for itself.
        /// </summary>
        public static DataTable GetTextAttRefs(DwgTransaction trans)
        {
            var dt = trans.CreateDataTable("texts", "√ÊÚ∂", "√ÊÚ∂", System.Data.SqlDbType.NVarChar, "√ÊÚ∂", "√ÊÚ∂", "√ÊÚ∂", "√ÊÚ∂");

            DwgHelper.IterateEntityIds(trans, (t, bt, br, dbObj, spn, args) =>
            {
                string text = null;
                ObjectId tdbObjId = new ObjectId();
                Point3d tlocation = new Point3d();
                Extents3d text_Extents = new Extents3d();
                if (dbObj is MText) // √ÊÚ∂
                {
                    var mt = dbObj as MText;
                    text = GetMTextText(mt);
                    tdbObjId = (mt as DBObject).ObjectId;
                    tlocation = mt.Location;
                    text_Extents = (mt as Autodesk.AutoCAD.DatabaseServices.Entity).GeometricExtents;
                }
                else if (dbObj is DBText)
                {
                    var db_Text = dbObj as DBText;
                    text = db_Text.TextString;
                    tdbObjId = db_Text.ObjectId;
                    tlocation = db_Text.Position;
                    text_Extents = (db_Text as Autodesk.AutoCAD.DatabaseServices.Entity).GeometricExtents;
                }
                else if (dbObj is BlockReference) //TѬߚ≈¨Atts
                {
                    var br2 = dbObj as BlockReference;
                    //¶Õ√›...   Ã·»°∑÷‘⁄√¨∑Ï ±∑«≥£¬˝‰, ºÏ≤È∑ÀéÂ‘≠“Ú
                    var enums = br2.AttributeCollection.GetEnumerator();
                    // Each attribute is opened read-only through the transaction. Emptiness is
                    // tested after ResetText, so an attribute whose cleaned text is empty adds no
                    // row.
                    while (enums.MoveNext())
                    {
                        var dbObj1 = t.GetObject((ObjectId)enums.Current, OpenMode.ForRead);
                        var attRef = dbObj1 as AttributeReference;
                        var text1 = ResetText(attRef.TextString);
                        if (!string.IsNullOrEmpty(text1))
                        {
                            var row = dt.NewRow();
                            row["!CADDBŒƒº˛ObjectId"] = attRef.ObjectId;
                            row["√ÊÚ∂"] = text1;
                            row["‘≠ ºŒœ÷ÿ–Ú¬–¬Îÿ"] = attRef.Position;
                            row["—Áœ˝ŒœŒÔŒœΩÁ"] = GetExtents3d(attRef);
                            dt.Rows.Add(row);
                        }
                    }
                }

                // For MText and DBText, emptiness is tested on the raw text and ResetText is
                // applied afterwards.
                if (!string.IsNullOrEmpty(text)) //»Áπ˚≤ª «ø’◊÷∑˚¥Æ≤≈‘ –Ìº”»Î
                {
                    text = ResetText(text);
                    var row = dt.NewRow();
                    row["!CADDBŒƒº˛ObjectId"] = tdbObjId;
                    row["√ÊÚ∂"] = text;
                    row["‘≠ ºŒœ÷ÿ–Ú¬–¬Îÿ"] = tlocation;
                    row["—Áœ˝ŒœŒÔŒœΩÁ"] = text_Extents;
                    dt.Rows.Add(row);
                }

            });

            return dt;
        }

        /// <summary>
        /// Normalises every hatch. Its pattern origin is set to (0,0), and the whole hatch is then
        /// moved so that the point GetCenterPoint derives from its extents lands on the origin. The
        /// return value says whether any hatch was altered. The comparisons with zero are exact, so
        /// a tiny nonzero offset still counts as a change.
        /// </summary>
        public static bool FixHatchsOriginPoints(DwgTransaction trans)
        {
            bool result = false; // »Áπ˚√ª”–”Î◊◊≤ƒœ‡πÿµƒ ˝æ›£¨¥À ÷µ∏≥÷µŒ™false£¨∑Ò‘Úº¥Œ™ true
            bool changed = false;
            DwgHelper.IterateEntityIds(trans, (t, bt, br, dbObj, spn, args) =>
            {
                if (dbObj is Hatch)
                {
                    var hatch = dbObj as Hatch;
                    result = true; //¥À¥¶±Ì√˜”–”Î◊◊≤ƒœ‡πÿ ˝æ› 
                    if (hatch.Origin.X != 0 || hatch.Origin.Y != 0)
                    {
                        hatch.Origin = new Point2d(0, 0);
                        changed = true;
                    }

                    var box = hatch.GeometricExtents;
                    var pt2 = GetCenterPoint(box.MinPoint, box.MaxPoint);
                    if (pt2.X != 0 || pt2.Y != 0) // »Áπ˚÷––ƒµ„∑«¡„£¨‘Úø• ŒŸ◊◊≤ƒ∫·◊¯±Í∑≈µΩ¡„µ„
                    {
                        // Example: if that centre point is (4,6), the displacement is Origin minus
                        // (4,6), which is (-4,-6).
                        hatch.TransformBy(Matrix3d.Displacement(Point3d.Origin - pt2));
                        changed = true;
                    }
                }
            });

            return changed;
        }
        /// <summary>
        /// Returns the entity objects themselves, not their ids, for every entity whose layer
        /// equals layerName, ignoring case.
        /// </summary>
        public static List<Entity> GetEntitysEx(DwgTransaction trans, string layerName)
        {
            var entityids = new List<Entity>();
            DwgHelper.IterateEntityIds(trans, (t, bt, br, dbObj, spn, args) =>
            {
                var entity = dbObj as Entity;
                if (entity != null && String.Equals(entity.Layer, layerName, StringComparison.OrdinalIgnoreCase))
                {
                    entityids.Add(entity);
                }

            });
            return entityids;
        }
        /// <summary>
        /// Computes the bounding rectangle of all visited entities in X and Y. The first entity
        /// seeds all four values, and later ones only widen them. Example: extents (0,0)-(5,5)
        /// followed by (-2,1)-(3,9) give min (-2,0) and max (5,9). With no entities, the envelope
        /// stays at all zeros.
        /// </summary>
        public static Envelope GetModelArea(DwgTransaction trans)
        {
            int loop_Count = 0;
            double min_x = 0;
            double min_y = 0;
            double max_x = 0;
            double max_y = 0;

            DwgHelper.IterateEntityIds(trans, (t, bt, br, dbObj, spn, args) =>
            {

                if (dbObj is Entity)
                {
                    loop_Count++;
                    Extents3d ext = DwgHelper.GetExtents3d(dbObj as Entity);
                    min_x = loop_Count == 1 ? ext.MinPoint.X : min_x < ext.MinPoint.X ? min_x : ext.MinPoint.X;
                    min_y = loop_Count == 1 ? ext.MinPoint.Y : min_y < ext.MinPoint.Y ? min_y : ext.MinPoint.Y;
                    max_x = loop_Count == 1 ? ext.MaxPoint.X : max_x > ext.MaxPoint.X ? max_x : ext.MaxPoint.X;
                    max_y = loop_Count == 1 ? ext.MaxPoint.Y : max_y > ext.MaxPoint.Y ? max_y : ext.MaxPoint.Y;
                }
            });

            return new Envelope()
            {
                MinX = min_x,
                MinY = min_y,
                MaxX = max_x,
                MaxY = max_y
            };
        }
    }
}
