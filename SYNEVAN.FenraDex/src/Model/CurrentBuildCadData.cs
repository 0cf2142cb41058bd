/*
 * Runs a callback over every entity of the active drawing, inside a document lock and a
 * transaction. The handler comes from CadApp.EventHandler, so it must be set before ExecMultiCut
 * is called. DwgHelper.IterateEntityIds does the walk and calls the handler.
 */
using Autodesk.AutoCAD.ApplicationServices;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Model
{
    /// <summary>
    /// 当前图纸的数据
    /// </summary>
    public static class CurrentBuildCadData
    {
        /// <summary>
        /// 遍历当前图纸的全部图元，每个图元交给 CadApp.EventHandler 处理（没有处理者时不遍历）
        /// </summary>
        public static void ExecMultiCut()
        {
            // Read once into a local, so the same handler is checked and used for the whole walk.
            DwgHelper.AfterGetEntityRecord handler = CadApp.EventHandler;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (handler == null || doc == null) return;
            // The lock is taken before the transaction opens and is released after it closes,
            // because nested using blocks dispose in reverse order.
            using (DwgLocker locker = new DwgLocker(doc))
            {
                using (DwgTransaction trans = new DwgTransaction(doc.Database, locker))
                {
                    try
                    {
                        DwgHelper.IterateEntityIds(trans, handler);
                    }
                    finally
                    {
                        // Commit sits in finally, so it is reached even when iteration throws; the
                        // exception still propagates afterwards.
                        trans.Commit();
                    }
                }
            }
        }
    }
}
