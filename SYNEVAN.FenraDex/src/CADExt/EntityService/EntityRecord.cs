/*
 * Snapshots one drawing object as a record while a drawing is scanned. The constructor copies its
 * id, layer, kind, text and block name at once. OpenEntity later fetches the live entity through a
 * DwgTransaction and keeps it in CadEntity, and CloseEntity drops that reference.
 */
using Autodesk.AutoCAD.DatabaseServices;
using SYNEVAN.FenraDex.UI;

namespace SYNEVAN.FenraDex.CADExt.EntityService
{
    /// <summary>
    /// 遍历图纸时一个图元的记录：读取时取下种类、图层、文字、块名与所在空间；
    /// 需要图元本身时用 OpenEntity 在事务中打开，用完 CloseEntity。
    /// </summary>
    public class EntityRecord
    {
        public ObjectId AcObjectid { get; private set; }
        /// <summary>
        /// An alias of AcObjectid, so callers can use either name.
        /// </summary>
        public ObjectId Id
        {
            get { return AcObjectid; }
        }
        public ObjectType Type { get; private set; }
        public bool IsBlockref { get; private set; }
        public string Layer { get; private set; }
        /// <summary>
        /// 单行、多行文字的内容
        /// </summary>
        public string Text { get; private set; }
        /// <summary>
        /// 图块参照的块名
        /// </summary>
        public string BlockName { get; private set; }
        /// <summary>
        /// 所在空间（模型空间或布局名）
        /// </summary>
        public string Space { get; private set; }
        /// <summary>
        /// OpenEntity 打开的图元，关闭后为 null
        /// </summary>
        public Entity CadEntity { get; private set; }

        public EntityRecord(DBObject dbObj, string space)
        {
            AcObjectid = dbObj.ObjectId;
            Space = space;
            Entity entity = dbObj as Entity;
            // Only an Entity has a layer; any other DBObject leaves Layer null.
            if (entity != null)
            {
                Layer = entity.Layer;
            }
            // The first matching test sets the kind. Types outside this chain, block references
            // among them, get Other, and Text stays null for every kind except DBText and MText.
            if (dbObj is DBText)
            {
                Type = ObjectType.Text;
                Text = ((DBText)dbObj).TextString;
            }
            else if (dbObj is MText)
            {
                Type = ObjectType.MText;
                // MText.Text gives the content without its formatting codes, whereas Contents
                // would keep them.
                Text = ((MText)dbObj).Text;
            }
            else if (dbObj is Circle) Type = ObjectType.Circle;
            else if (dbObj is DBPoint) Type = ObjectType.DbPoint;
            else if (dbObj is Line) Type = ObjectType.Line;
            else if (dbObj is Arc) Type = ObjectType.Arc;
            else Type = ObjectType.Other;
            // This test is separate from the kind chain, so a block reference has Type Other and
            // IsBlockref true together.
            BlockReference br = dbObj as BlockReference;
            if (br != null)
            {
                IsBlockref = true;
                BlockName = br.Name;
            }
        }

        public Entity OpenEntity(DwgTransaction trans, OpenMode openMode)
        {
            // The cast gives null when the id does not name an Entity, and CadEntity then holds
            // null.
            CadEntity = trans.GetObject(AcObjectid, openMode) as Entity;
            return CadEntity;
        }

        public void CloseEntity()
        {
            // Only drops the reference; the object is not closed or disposed here.
            CadEntity = null;
        }
    }
}
