// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.GraphicsSystem): the stand-in draws no graphics;
// it shows entities as text lines, both in the host window's listing and in plot files.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public static class EntityText
    {
        /// <summary>"[handle] description" of one object.</summary>
        public static string Of(DBObject obj)
        {
            return "[" + obj.Handle + "] " + obj.Describe();
        }
    }
}
