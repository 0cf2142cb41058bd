/*
 * Builds one condition row of an advanced search: a label taken from a column model and a text box
 * whose input becomes a LIKE filter. Two static helpers read a linked file id and a block name
 * from a DataRow by trying fixed column names in order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.Model;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 高级查询的一个查询条件
    /// </summary>
    public partial class UCAdvItem : UserControl
    {
        /// <summary>
        /// The column this condition filters on; set once in the constructor.
        /// </summary>
        private readonly DataColumnModel m_Column;

        public UCAdvItem(DataColumnModel column)
        {
            InitializeComponent();
            m_Column = column;
            labName.Text = column.DisplayName + "：";
        }

        /// <summary>
        /// 查询条件，未输入时为 null
        /// </summary>
        public string GetFilter()
        {
            // Trims the input and doubles single quotes so the value fits inside the quoted LIKE
            // literal.
            string value = txtValue.Text.Trim().Replace("'", "''");
            if (value.Length == 0)
                return null;
            // Wraps the input in % on both sides for a contains match, e.g. column NAME with input
            // ab gives NAME LIKE '%ab%'.
            return string.Format("{0} LIKE '%{1}%'", m_Column.ColumnName, value);
        }

        /// <summary>
        /// 数据行所链接的文件
        /// </summary>
        public static string GetFileID(DataRow dr)
        {
            // The first column that exists and has non-empty text wins; DBNull reads as empty text
            // and is skipped.
            foreach (string col in new string[] { "file_path", "affixid", "fileid" })
            {
                if (dr.Table.Columns.Contains(col) && dr[col].ToString().Length > 0)
                    return dr[col].ToString();
            }
            return null;
        }

        /// <summary>
        /// 数据行对应的图块名称：块名列，否则为文件名（不含扩展名）
        /// </summary>
        public static string GetBlockName(DataRow dr)
        {
            if (dr.Table.Columns.Contains("block_name") && dr["block_name"].ToString().Length > 0)
                return dr["block_name"].ToString();
            // Used only when block_name is missing or empty. The first of these columns that
            // exists decides the result even if its text is empty, e.g. a file_name of plan.dwg
            // gives plan.
            foreach (string col in new string[] { "file_name", "title" })
            {
                if (dr.Table.Columns.Contains(col))
                    return Path.GetFileNameWithoutExtension(dr[col].ToString());
            }
            return null;
        }
    }
}
