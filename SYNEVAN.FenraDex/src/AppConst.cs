/*
 * String keys for the draw-type tables and the catalog-name field, each equal to its constant's
 * name.
 */
namespace SYNEVAN.FenraDex
{
    public static class AppConst
    {
        public const string DrawType_Item_Table = "DrawType_Item_Table";
        public const string DrawType_Object_Table = "DrawType_Object_Table";
        public const string DrawType_Partial_Table = "DrawType_Partial_Table";
        public const string DrawType_Reuse_Table = "DrawType_Reuse_Table";
        public const string DrawType_Spec_Table = "DrawType_Spec_Table";
        public const string DrawType_Table = "DrawType_Table";
        /// <summary>
        /// These two names differ only in case, and so do their values. A case-sensitive lookup
        /// treats them as different keys.
        /// </summary>
        public const string FIELD_CATALOG_NAME = "FIELD_CATALOG_NAME";
        public const string FIELD_catalog_name = "FIELD_catalog_name";
    }
}
