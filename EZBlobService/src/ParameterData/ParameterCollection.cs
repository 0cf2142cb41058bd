/*
 * Keeps an ordered list of Parameter2 values keyed by name without regard to case, and turns it
 * into a one-row DataTable named INPUT with one column per parameter, where output parameters get
 * a $OUTPUT suffix on the column name. GetDataSet caches that table inside a DataSet, while
 * GetDataTable rebuilds it on every call. GetValue and GetValueFromDataSet later read results back
 * only from the $OUTPUT columns of that row. Adding a parameter under an existing name replaces
 * the old entry, and Clear drops the list and both cached tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EZBlobService.Core;
using ParameterModels;

namespace ParameterData
{
    class ParameterCollection
    {
        /// <summary>
        /// Clear replaces this with a new list, so a list obtained earlier from GetParameters is
        /// not emptied.
        /// </summary>
        private List<Parameter2> EntityParameters;
        private DataSet m_tList;
        private DataTable m_InputTable;

        public List<Parameter2> GetParameters()
        {
            return EntityParameters;
        }

        /// <summary>
        /// Returns null for an empty collection; otherwise it builds the table on the first call
        /// and returns the same DataSet until Clear, so parameters added afterward do not appear in
        /// it.
        /// </summary>
        public DataSet GetDataSet()
        {
            if (EntityParameters.Count == 0) return null;
            if (m_tList == null)
            {
                DataTable table = CreateOLUKDataTable();
                m_tList = new DataSet();
                m_tList.Tables.Add(table);
            }
            return m_tList;
        }

        /// <summary>
        /// Builds a fresh table on every call and keeps it in m_InputTable, which GetValue prefers
        /// over m_tList.
        /// </summary>
        public DataTable GetDataTable()
        {
            m_InputTable = CreateOLUKDataTable();
            return m_InputTable;
        }

        public DataTable GetSummaryTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Caption");
            table.Columns.Add("DefaultValue");
            table.Columns.Add("IsSecrecy");

            foreach(Parameter2 param in GetParameters())
            {
                DataRow row = table.NewRow();
                row["Caption"] = param.GetName();
                row["DefaultValue"] = param.GetValue();
                // The IsSecrecy column holds 1 or 0 from Parameter2.IsNullable, which returns the
                // secrecy flag.
                row["IsSecrecy"] = param.IsNullable() ? 1 : 0;
                table.Rows.Add(row);
            }
            return table;
        }

        private DataTable CreateOLUKDataTable()
        {
            DataTable m_InputTable = new DataTable();
            DataColumn m_column;
            DataRow m_newRow;
            foreach (Parameter2 param in GetParameters())
            {
                string ColumnName = param.GetName();
                if (param.GetDirection() == Direction.Output)
                {
                    ColumnName += "$OUTPUT";
                }
                // Example: AddTypedParameter("Total", 20, typeof(string), Direction.Output, null)
                // yields a string column named Total$OUTPUT with MaxLength 20, and its cell below
                // gets DBNull.Value.
                m_column = new DataColumn(ColumnName, param.GetValueType());
                if (param.GetValueType() == typeof(System.String) || param.GetValueType() == typeof(string))
                {
                    m_column.MaxLength = param.GetMaxLength();
                }
                m_InputTable.Columns.Add(m_column);
            }
            // Exactly one row is added; every reader in this class takes Rows[0].
            m_newRow = m_InputTable.NewRow();
            m_InputTable.Rows.Add(m_newRow);

            foreach (Parameter2 param in GetParameters())
            {
                string ColumnName = param.GetName();
                if (param.GetDirection() == Direction.Output)
                {
                    ColumnName += "$OUTPUT";
                }
                // Null values are stored as DBNull.Value, and the readers below map DBNull back to
                // null.
                m_newRow[ColumnName] = param.GetValue() == null ? DBNull.Value : param.GetValue();
            }

            // Marks the row Unchanged so that it is not reported as an added row.
            m_InputTable.AcceptChanges();
            m_InputTable.TableName = "INPUT";
            return m_InputTable;
        }

        /// <summary>
        /// Reads the first row of the first table; a name without an output column and a DBNull
        /// cell both return null.
        /// </summary>
        public static object GetValueFromDataSet(DataSet ds, string parameterName)
        {
            object val = null;
            DataRow row = ds.Tables[0].Rows[0];
            if (row == null)
                return val;
            string outputParameterName = parameterName + "$OUTPUT";
            if (row.Table.Columns.Contains(outputParameterName))
                val = row[outputParameterName] == DBNull.Value ? null : row[outputParameterName];
            return val;
        }

        public object GetValue(string name)
        {
            object row = null;
            DataRow m_row = null;
            string columnName;
            if (m_tList != null)
                m_row = m_tList.Tables[0].Rows[0];
            // m_InputTable wins when both tables exist because it is checked second.
            if (m_InputTable != null)
                m_row = m_InputTable.Rows[0];
            if (m_row != null)
            {
                columnName = name + "$OUTPUT";
                if (m_row.Table.Columns.Contains(columnName))
                {
                    row = m_row[columnName] == DBNull.Value ? null : m_row[columnName];
                }
            }
            return row;
        }

        private Parameter2 findParameter(string name)
        {
            foreach(Parameter2 p in GetParameters())
            {
                if (string.Equals(p.GetName(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return p;
                }
            }
            return null;
        }

        private void removeParameter(string name)
        {
            Parameter2 param = findParameter(name);
            if (param != null) GetParameters().Remove(param);
        }

        /// <summary>
        /// Any parameter with the same name, compared without case, is removed first, so the new
        /// one ends up last in the list.
        /// </summary>
        public void AddParameter(Parameter2 param)
        {
            removeParameter(param.GetName());
            GetParameters().Add(param);
        }

        public void AddValue(string name, object value)
        {
            this.AddParameter(new Parameter2(name, value));
        }

        public void AddValueFlag(string name, object value, bool isSecrecy)
        {
            this.AddParameter(new Parameter2(name, value, isSecrecy));
        }

        public void AddSizedParameter(string name, int size, Type type, object value)
        {
            this.AddParameter(new Parameter2(name, size, type, value));
        }

        public void AddTypedValue(string name, Type type, object value)
        {
            this.AddParameter(new Parameter2(name, type, value));
        }

        public void AddTypedParameter(string name, int size, Type type, Direction direction, object value)
        {
            this.AddParameter(new Parameter2(name, size, type, direction, value));
        }

        /// <summary>
        /// Reads only the first row. Each column becomes an input parameter through AddValue, which
        /// replaces any parameter with the same name, and DBNull cells are kept as DBNull rather
        /// than null.
        /// </summary>
        public void LoadFromDataTable(DataTable table)
        {
            if (table != null && table.Rows.Count > 0)
            {
                DataRow row = table.Rows[0];
                foreach (DataColumn column in table.Columns)
                {
                    this.AddValue(column.ColumnName, row[column.ColumnName]);
                }
            }
        }

        #region 方法

        public ParameterCollection()
        {
            EntityParameters = new List<Parameter2>();
        }

        public void Clear()
        {
            m_InputTable = null;
            m_tList = null;
            EntityParameters = new List<Parameter2>();
        }
        #endregion
    }
}
