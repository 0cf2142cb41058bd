/*
 * Turns a permission string or a data row into a PermissionInfo carrying add, modify and delete
 * flags. The row overload reads the permission column and hands its text to the string parser, and
 * CheckRowPermission keeps only the modify flag.
 */
using System;
using System.Data;
using SYNEVAN.FenraDex.Model;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 解析服务器给出的权限串：逗号分隔的 add、modify、delete，all 表示全部。
    /// 数据行的权限在 DesignConst.DATA_PERM 列；没有该列的行不受限制。
    /// </summary>
    public static class Permission
    {
        public static PermissionInfo GetPermission(string perm)
        {
            PermissionInfo info = new PermissionInfo();
            // A null or empty string yields all three flags false, the opposite of a row that
            // lacks the column.
            if (string.IsNullOrEmpty(perm)) return info;
            // Tokens are trimmed and compared ignoring case, unknown tokens are skipped, and
            // repeats are harmless; for example " Add ,DELETE,x" gives add and delete true and
            // modify false.
            foreach (string item in perm.Split(','))
            {
                string p = item.Trim();
                bool all = p.Equals("all", StringComparison.OrdinalIgnoreCase);
                if (all || p.Equals("add", StringComparison.OrdinalIgnoreCase)) info.AddEnabled = true;
                if (all || p.Equals("modify", StringComparison.OrdinalIgnoreCase)) info.ModifyEnabled = true;
                if (all || p.Equals("delete", StringComparison.OrdinalIgnoreCase)) info.DeleteEnabled = true;
            }
            return info;
        }

        public static PermissionInfo GetPermission(DataRow row)
        {
            if (row == null || !row.Table.Columns.Contains(DesignConst.DATA_PERM))
            {
                return new PermissionInfo { AddEnabled = true, ModifyEnabled = true, DeleteEnabled = true };
            }
            // A DBNull cell converts to an empty string and so denies every operation.
            return GetPermission(row[DesignConst.DATA_PERM].ToString());
        }

        /// <summary>
        /// 数据行可否修改
        /// </summary>
        public static bool CheckRowPermission(DataRow row)
        {
            return GetPermission(row).ModifyEnabled;
        }
    }
}
