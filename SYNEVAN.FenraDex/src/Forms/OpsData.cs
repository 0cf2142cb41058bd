/*
 * Holds eighteen field-name constants, each valued as its own name, so code can use the identifier
 * wherever the literal key is expected.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class OpsData
    {
        public const string Field_File_Affix_ID = "Field_File_Affix_ID";
        public const string Field_File_Attach_IMG = "Field_File_Attach_IMG";
        /// <summary>
        /// The value differs from Field_File_Attach_IMG only in letter case, so an ordinal
        /// comparison treats the two as different keys; a case-insensitive one treats them as the
        /// same key.
        /// </summary>
        public const string Field_File_Attach_Img = "Field_File_Attach_Img";
        public const string Field_File_Attach_Name = "Field_File_Attach_Name";
        public const string Field_File_Creator_Name = "Field_File_Creator_Name";
        public const string Field_File_ID = "Field_File_ID";
        public const string Field_File_Name = "Field_File_Name";
        public const string Field_File_Object_Name = "Field_File_Object_Name";
        public const string Field_Folder_Data_ID = "Field_Folder_Data_ID";
        public const string Field_Folder_Data_Perms = "Field_Folder_Data_Perms";
        public const string Field_Folder_ID = "Field_Folder_ID";
        public const string Field_Folder_Name = "Field_Folder_Name";
        public const string Field_Folder_Type = "Field_Folder_Type";
        public const string Field_PFolder_ID = "Field_PFolder_ID";
        public const string Field_Proj_ID = "Field_Proj_ID";
        public const string Field_Rel_File_Creator_Name = "Field_Rel_File_Creator_Name";
        public const string Field_Rel_File_ID = "Field_Rel_File_ID";
        public const string Field_Rel_File_Name = "Field_Rel_File_Name";
    }
}
