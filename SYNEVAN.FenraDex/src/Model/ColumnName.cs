/*
 * Holds column-name constants, each equal to its own name, with spelling and letter case kept
 * exactly as written.
 */
namespace SYNEVAN.FenraDex.Model
{
    public static class ColumnName
    {
        public const string Blockid = "Blockid";
        public const string Cat_DataEntityName = "Cat_DataEntityName";
        /// <summary>
        /// The Cdt_, cpt_ and dwg_ groups keep their prefix in the value, so lookups must use the
        /// full prefixed name.
        /// </summary>
        public const string Cdt_PrintTypeCode = "Cdt_PrintTypeCode";
        public const string Cdt_PrintTypeName = "Cdt_PrintTypeName";
        public const string Cdt_Unplotlayer = "Cdt_Unplotlayer";
        public const string FileType = "FileType";
        public const string Gtt_TskID = "Gtt_TskID";
        public const string ProjWorkgrpId = "ProjWorkgrpId";
        public const string ProjWorkgrpName = "ProjWorkgrpName";
        public const string Proj_name = "Proj_name";
        public const string SymbolHandle = "SymbolHandle";
        /// <summary>
        /// Lower-case names such as cat_id sit beside mixed-case ones such as Proj_name; where a
        /// lookup is case-sensitive, the exact spelling matters.
        /// </summary>
        public const string cat_data_author = "cat_data_author";
        public const string cat_id = "cat_id";
        public const string cpt_cp_mean = "cpt_cp_mean";
        public const string cpt_cp_value = "cpt_cp_value";
        public const string cpt_dwg_block_name = "cpt_dwg_block_name";
        public const string dwg_block_name = "dwg_block_name";
        public const string dwg_catalog_en_name = "dwg_catalog_en_name";
        public const string dwg_data_entity_name = "dwg_data_entity_name";
        public const string dwg_data_id = "dwg_data_id";
        public const string dwg_handle = "dwg_handle";
        public const string dwg_phase_id = "dwg_phase_id";
        public const string proj_gantt_task_id = "proj_gantt_task_id";
        public const string proj_guid = "proj_guid";
        public const string user_id = "user_id";
        public const string user_name = "user_name";
    }
}
