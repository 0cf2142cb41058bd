/*
 * One drawing type, wall_js; its numeric value is 0.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public enum BIMDwgType
    {
        wall_js
    }
}
