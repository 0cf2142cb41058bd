/*
 * Wraps a folder DataRow and a file DataRow behind a WinForms TreeNode and exposes their values as
 * typed properties, so tree code can ask for IDs, names and permissions without knowing which
 * columns a given query returned. Each property checks that a column exists by name before reading
 * it. Every property recomputes on each read, so nothing is cached and swapping a row changes all
 * results at once. When a node has no folder row, several folder-level values are taken from the
 * ArchNodeTag in ParentNode.Tag, walking up the tree until an ancestor has a folder row.
 * File-level values come from FileRow through the static GetFileID and GetFileName helpers, and
 * the three permission flags decode positions of the string that DataPermission returns.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.IO;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 节点的标签
    /// </summary>
    public class ArchNodeTag
    {
        /// <summary>
        /// Only stores the three references, and either row may be null. A node with a null
        /// FolderRow relies on ParentNode carrying an ArchNodeTag in its Tag for the values it
        /// inherits.
        /// </summary>
        public ArchNodeTag(TreeNode parentNode, DataRow folderRow, DataRow fileRow)
        {
            ParentNode = parentNode;
            FolderRow = folderRow;
            FileRow = fileRow;
        }

        /// <summary>
        /// These are settable, so a tag can be pointed at other rows after creation; because no
        /// property caches, the next read reflects the new rows.
        /// </summary>
        public TreeNode ParentNode { get; set; }
        public DataRow FolderRow { get; set; }
        public DataRow FileRow { get; set; }

        /// <summary>
        /// 是否第一层 项目节点
        /// </summary>
        public bool IsProjNode
        {
            get
            {
                // NodeType is null whenever FolderRow is null or lacks the type column, so for
                // file-only nodes that null is what gets compared.
                return NodeType == SiteData.ProjType;
            }
        }

        /// <summary>
        /// 项目ID
        /// </summary>
        public int Proj_ID
        {
            get
            {
                // Tries the project ID column first, then FOLDERPKID, then the parent's Proj_ID,
                // and finally returns 0. Values pass through ToString and Convert.ToInt32, so
                // non-numeric text, including the empty string a DBNull cell gives, throws
                // FormatException rather than returning 0.
                if (FolderRow != null && FolderRow.Table.Columns.Contains(OpsData.Field_Proj_ID))
                {
                    return Convert.ToInt32(FolderRow[OpsData.Field_Proj_ID].ToString());
                }
                else if (FolderRow != null && FolderRow.Table.Columns.Contains("FOLDERPKID"))
                {
                   return Convert.ToInt32(FolderRow["FOLDERPKID"].ToString());
                }
                else if (ParentNode != null)
                {
                    // Reached whenever neither ID column can be read, including a FolderRow that
                    // lacks both columns. FolderID, DataID and FolderName differ: they consult the
                    // parent only when FolderRow is null.
                    ArchNodeTag tag = ParentNode.Tag as ArchNodeTag;
                    return Convert.ToInt32(tag.Proj_ID);
                }
                return 0;
            }
        }

        public string NodeName
        {
            get
            {
                // A folder row takes precedence, so a tag holding both rows is named by its
                // folder. The result can still be null if that folder row lacks the name column.
                if (FolderRow != null)
                {
                    return FolderName;
                }
                else if (FileRow != null)
                {
                    return FileName;
                }

                return null;
            }
        }
        /// <summary>
        /// 文件夹ID
        /// </summary>
        public string FolderID
        {
            get
            {
                // The parent is consulted only when FolderRow is null; a folder row without the ID
                // column returns null instead of inheriting.
                if (FolderRow != null)
                {
                    if (FolderRow.Table.Columns.Contains(OpsData.Field_Folder_ID))
                    {
                        return FolderRow[OpsData.Field_Folder_ID].ToString();
                    }
                }
                else if (ParentNode != null)
                {
                    // For a file node this resolves to the nearest ancestor with a folder row, so
                    // a file reports the folder it sits in.
                    ArchNodeTag tag = ParentNode.Tag as ArchNodeTag;
                    return tag.FolderID;
                }
                return null;
            }
        }
        /// <summary>
        /// 父类文件夹ID
        /// </summary>
        public string PFolderID
        {
            get
            {
                // Unlike the other folder properties there is no parent fallback, so a node
                // without a folder row always gives null.
                if (FolderRow != null)
                {
                    if (FolderRow.Table.Columns.Contains(OpsData.Field_PFolder_ID))
                    {
                        return FolderRow[OpsData.Field_PFolder_ID].ToString();
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// 数据ID
        /// </summary>
        public string DataID
        {
            get
            {
                // Same rule as FolderID: the value is inherited from the parent only when
                // FolderRow is null. DataPermission and IsSheetNode both depend on this value.
                if (FolderRow != null)
                {
                    if (FolderRow.Table.Columns.Contains(OpsData.Field_Folder_Data_ID))
                    {
                        return FolderRow[OpsData.Field_Folder_Data_ID].ToString();
                    }
                }
                else if (ParentNode != null)
                {
                    ArchNodeTag tag = ParentNode.Tag as ArchNodeTag;
                    return tag.DataID;
                }

                return null;
            }
        }

        /// <summary>
        /// 文件夹名称
        /// </summary>
        public string FolderName
        {
            get
            {
                if (FolderRow != null)
                {
                    if (FolderRow.Table.Columns.Contains(OpsData.Field_Folder_Name))
                    {
                        return FolderRow[OpsData.Field_Folder_Name].ToString();
                    }
                }
                else if (ParentNode != null)
                {
                    // Recursion stops at the first ancestor that has a folder row, or at a node
                    // with no parent, which gives null.
                    ArchNodeTag tag = ParentNode.Tag as ArchNodeTag;
                    return tag.FolderName;
                }
                return null;
            }
        }
        /// <summary>
        /// 是否成果图纸节点
        /// </summary>
        public bool IsSheetNode
        {
            get
            {
                // This check comes first, so a file-only node is never a sheet node, even though
                // DataID would otherwise be inherited from its parent.
                if (FolderRow == null)
                    return false;
                // The service is queried only with a non-empty data ID. Its answer is inverted, so
                // a node counts as a sheet node exactly when the call returns false for the sheet
                // data type.
                if (String.IsNullOrEmpty(DataID))
                    return false;

                bool flag = DataService.CheckIsAttachmentDetial(SiteData.TSType_SheetData, DataID);

                return !flag;
            }
        }

        /// <summary>
        /// 节点类型
        /// </summary>
        public string NodeType
        {
            get
            {
                if (FolderRow != null)
                {
                    if (FolderRow.Table.Columns.Contains(OpsData.Field_Folder_Type))
                    {
                        return FolderRow[OpsData.Field_Folder_Type].ToString();
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// 文件ID
        /// </summary>
        public string File_ID
        {
            get
            {
                // Reads only the file ID column, without the fallbacks GetFileID applies; AffixID
                // is the property that uses those.
                if (FileRow != null && FileRow.Table.Columns.Contains(OpsData.Field_File_ID))
                {
                    return FileRow[OpsData.Field_File_ID].ToString();
                }
                else
                    return null;
            }

        }

        /// <summary>
        /// 获取文件ID
        /// </summary>
        /// <param name="fileRow">文件数据行</param>
        /// <returns>文件ID</returns>
        public static string GetFileID(DataRow fileRow)
        {
            // Resolves an ID in stages. If the attachment-name column exists, its value picks
            // ATTACHMENT_ID, ATTACHMENT_TF or the file ID column. Otherwise the first present of
            // the file ID, related file ID and affix ID columns is used, even if its cell is
            // empty.
            string fileId = null;
            if (fileRow != null)
            {
                bool fg_id = fileRow.Table.Columns.Contains(OpsData.Field_File_ID);
                bool fg_att = fileRow.Table.Columns.Contains("ATTACHMENT_ID");
                bool fg_att_tf = fileRow.Table.Columns.Contains("ATTACHMENT_TF");
                if (fileRow.Table.Columns.Contains(OpsData.Field_File_Attach_Name))
                {
                    string attachName = fileRow[OpsData.Field_File_Attach_Name].ToString();
                    if (attachName == OpsData.Field_File_Attach_Img && fg_att)
                    {
                        fileId = fileRow["ATTACHMENT_ID"].ToString();
                    }
                    else if (attachName == OpsData.Field_File_Attach_IMG
                         && fg_att_tf)
                    {
                        fileId = fileRow["ATTACHMENT_TF"].ToString();
                    }
                    else if (attachName == OpsData.Field_File_Attach_Img && fg_att)
                    {
                        fileId = fileRow["ATTACHMENT_TF"].ToString();
                    }
                    else if (fg_id)
                    {
                        fileId = fileRow[OpsData.Field_File_ID].ToString();
                    }
                }
                else if (fileRow.Table.Columns.Contains(OpsData.Field_File_ID))
                {
                    fileId = fileRow[OpsData.Field_File_ID].ToString();
                }
                else if (fileRow.Table.Columns.Contains(OpsData.Field_Rel_File_ID))
                {
                    fileId = fileRow[OpsData.Field_Rel_File_ID].ToString();
                }
                else if (fileRow.Table.Columns.Contains(OpsData.Field_File_Affix_ID))
                {
                    fileId = fileRow[OpsData.Field_File_Affix_ID].ToString();
                }
                // Final fallback when the earlier stages left null or an empty string, which is
                // what a DBNull cell gives through ToString. Example: a row whose file ID cell is
                // empty and whose ATTACHMENT_ID is "A7" gets "" from the column stage, then "A7"
                // here. If ATTACHMENT_ID is present but empty, ATTACHMENT_TF is tried next.
                if (String.IsNullOrEmpty(fileId) && fg_att)
                {
                    fileId = fileRow["ATTACHMENT_ID"].ToString();
                    if (String.IsNullOrEmpty(fileId) && fg_att_tf)
                    {
                        fileId = fileRow["ATTACHMENT_TF"].ToString();
                    }
                }
            }
            return fileId;
        }

        /// <summary>
        /// 文件ID
        /// </summary>
        public string AffixID
        {
            get
            {
                // Unlike File_ID, this runs through all of GetFileID's fallbacks, so it may return
                // an attachment ID when the plain file ID is empty.
                return GetFileID(FileRow);
            }
        }

        public string AffixID_print
        {
            get
            {
                // Read directly from a named column. The result is null when FileRow is null or
                // the column is missing, and an empty string for a DBNull cell.
                if (FileRow != null && FileRow.Table.Columns.Contains("IMG_medium"))
                {
                    return FileRow["IMG_medium"].ToString();
                }
                else
                { return null; }
            }
        }

        public string AffixID_sign
        {
            get
            {
                if (FileRow != null && FileRow.Table.Columns.Contains("ID_sign"))
                {
                    return FileRow["ID_sign"].ToString();
                }
                else
                { return null; }
            }
        }
        public string FileExt
        {
            get
            {
                // Path.GetExtension keeps the leading dot, so "Plan.DWG" gives ".dwg" and a name
                // without an extension gives an empty string. The name comes only from FileRow.
                if (!String.IsNullOrEmpty(FileName))
                {
                    return Path.GetExtension(FileName).ToLower();
                }

                return null;
            }
        }
        /// <summary>
        /// 获取文件名称
        /// </summary>
        /// <param name="fileRow">文件数据行</param>
        /// <returns>文件名称</returns>
        public static string GetFileName(DataRow fileRow)
        {
            if (fileRow != null)
            {
                // The first column that exists wins, even if its cell is empty; later columns are
                // not tried as a fallback.
                if (fileRow.Table.Columns.Contains(OpsData.Field_File_Name))
                {
                    return fileRow[OpsData.Field_File_Name].ToString();
                }
                else if (fileRow.Table.Columns.Contains(OpsData.Field_File_Object_Name))
                {
                    return fileRow[OpsData.Field_File_Object_Name].ToString();
                }
                else if (fileRow.Table.Columns.Contains(OpsData.Field_Rel_File_Name))
                {
                    return fileRow[OpsData.Field_Rel_File_Name].ToString();
                }
            }

            return null;
        }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName
        {
            get
            {
                return GetFileName(FileRow);
            }
        }

        /// <summary>
        /// 文件创建者
        /// </summary>
        public string FileCreator
        {
            get
            {
                if (FileRow != null)
                {
                    if (FileRow.Table.Columns.Contains(OpsData.Field_File_Creator_Name))
                    {
                        return FileRow[OpsData.Field_File_Creator_Name].ToString();
                    }
                    else if (FileRow.Table.Columns.Contains(OpsData.Field_Rel_File_Creator_Name))
                    {
                        return FileRow[OpsData.Field_Rel_File_Creator_Name].ToString();
                    }

                    // The people column is checked only when neither creator column exists,
                    // because both earlier branches return.
                    if (FileRow.Table.Columns.Contains("CCHENGGUOATTACHMENT_PEOPLE"))
                        return FileRow["CCHENGGUOATTACHMENT_PEOPLE"].ToString();
                }

                return null;
            }
        }

        /// <summary>
        /// 数据权限
        /// </summary>
        public string DataPermission
        {
            get
            {
                // Checked first, so a node with no data ID, its own or inherited, gets no
                // permission string even if its folder row carries one. As elsewhere, the parent
                // is consulted only when FolderRow is null.
                if (String.IsNullOrEmpty(DataID))
                {
                    return null;
                }
                else if (FolderRow != null)
                {
                    if (FolderRow.Table.Columns.Contains(OpsData.Field_Folder_Data_Perms))
                    {
                        return FolderRow[OpsData.Field_Folder_Data_Perms].ToString();
                    }
                }
                else if (ParentNode != null)
                {
                    ArchNodeTag tag = ParentNode.Tag as ArchNodeTag;
                    return tag.DataPermission;
                }
                return null;
            }
        }

        /// <summary>
        /// 是否有权限添加数据
        /// </summary>
        public bool DataPerms_Add
        {
            get
            {
                // The permission string is read by position: index 0 for add, 1 for edit and 2 for
                // delete, and only the character '1' grants. A null, empty or too short string
                // grants by default. Example: "101" allows add and delete but not edit, while "1"
                // allows all three because indexes 1 and 2 are missing.
                string perms = DataPermission;

                if (!String.IsNullOrEmpty(perms))
                {
                    if (perms.Length >= 1)
                        return perms[0] == '1';
                }

                return true;
            }
        }

        /// <summary>
        /// 是否有权限修改数据
        /// </summary>
        public bool DataPerms_Edit
        {
            get
            {
                string perms = DataPermission;

                if (!String.IsNullOrEmpty(perms))
                {
                    // Needs at least two characters; a one-character string leaves edit allowed
                    // whatever that character is.
                    if (perms.Length >= 2)
                        return perms[1] == '1';
                }

                return true;
            }
        }

        /// <summary>
        /// 是否有权限删除数据
        /// </summary>
        public bool DataPerms_Delete
        {
            get
            {
                string perms = DataPermission;

                if (!String.IsNullOrEmpty(perms))
                {
                    // Needs three characters; any character other than '1' at index 2, such as
                    // '0', denies delete.
                    if (perms.Length >= 3)
                        return perms[2] == '1';
                }

                return true;
            }
        }
    }
}
