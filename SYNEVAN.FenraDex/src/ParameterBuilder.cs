/*
 * Describes named parameters and packs them into a one-row DataTable or DataSet whose columns
 * carry each parameter's value, then reads output values back from such a table. ParameterBuilder
 * keeps an ordered list of DataParameter objects in which names are unique ignoring case, and
 * getParameterTable turns that list into the table. Output parameters get a "$!" suffix on their
 * column names, and the GetOutputParameterValue overloads use that suffix to find them again. The
 * DataSet is built once and cached until Clear, while the DataTable is rebuilt on every read.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SYNEVAN.FenraDex
{
    public class ParameterBuilder
    {
        /// <summary>
        /// The list order is the column order of the generated table; adding a name that already
        /// exists moves it to the end.
        /// </summary>
        private List<DataParameter> _Parameters;
        /// <summary>
        /// Cached by the DataSet getter and reset only by Clear, so parameters added after the
        /// first read of DataSet do not appear in it.
        /// </summary>
        private DataSet _DataSet;
        /// <summary>
        /// Holds the table from the most recent DataTable read, so that GetOutputParameterValue can
        /// read values from it.
        /// </summary>
        private DataTable _DataTable;

        public List<DataParameter> Parameters
        {
            get { return _Parameters; }
        }
        public DataSet DataSet
        {
            get
            {
                // With no parameters the getter returns null and does not cache, so a later read
                // after adding parameters still builds the set.
                if (_Parameters.Count == 0) return null;
                if (_DataSet == null)
                {
                    DataTable objSet = getParameterTable();
                    _DataSet = new DataSet();
                    _DataSet.Tables.Add(objSet);
                }

                return _DataSet;
            }
        }
        public DataTable DataTable
        {
            get
            {
                // Rebuilt from the current list on each access, which replaces any table returned
                // earlier.
                _DataTable = getParameterTable();
                return _DataTable;
            }
        }
        
        public ParameterBuilder()
        {
            _Parameters = new List<DataParameter>();
        }
 
        public DataTable GlobalParams
        {
            get
            {
                // A name/value/autoset listing with one row per parameter, built fresh on each
                // read; unlike getParameterTable it adds no "$!" suffix and stores AutoSet as 1 or
                // 0.
                DataTable dt = new DataTable();
                dt.Columns.Add("name");
                dt.Columns.Add("value");
                dt.Columns.Add("autoset");
                foreach (var item in Parameters)
                {
                    var row = dt.NewRow();
                    row["name"] = item.Name;
                    row["value"] = item.Value;
                    row["autoset"] = item.AutoSet ? 1 : 0;
                    dt.Rows.Add(row);
                }

                return dt;
            }
        }

        /// <summary>
        /// Builds a single-row table in two passes: first one column per parameter, then the values
        /// into row 0, where null becomes DBNull.Value.
        /// </summary>
        private System.Data.DataTable getParameterTable()
        {
            System.Data.DataTable paramTable = new System.Data.DataTable();

            DataRow row;

            foreach (DataParameter column in Parameters)
            {
                string colName = column.Name;
                // An output parameter named "Total" becomes column "Total$!", which is the name
                // the GetOutputParameterValue overloads look up.
                if (column.Direction == Direction.Output)
                {
                    colName += "$!"; //输出参数需要加特殊标识
                }
                System.Data.DataColumn col = new System.Data.DataColumn(colName, column.Type);

                // A maximum length is applied only to string and byte-array columns; other column
                // types ignore Size.
                if (column.Type == typeof(System.String) || column.Type == typeof(System.Byte[]))
                {
                    col.MaxLength = column.Size;
                }
                paramTable.Columns.Add(col);
            }
            row = paramTable.NewRow();
            paramTable.Rows.Add(row);
            foreach (DataParameter column in Parameters)
            {
                string colName = column.Name;
                if (column.Direction == Direction.Output)
                {
                    colName += "$!";
                }
                row[colName] = column.Value == null ? DBNull.Value : column.Value;
            }
            // Marks the single row as Unchanged, so it carries no pending-add state.
            paramTable.AcceptChanges();
            paramTable.TableName = "_DataParams_";
            return paramTable;
        }

        /// <summary>
        /// Reads row 0 of the first table of any DataSet built this way; a missing output column or
        /// a DBNull value both give null.
        /// </summary>
        public static object GetOutputParameterValue(DataSet ps, string ParameterName)
        {
            object paraValue = null;
            DataRow row = ps.Tables[0].Rows[0];
            if (row != null)
            {
                string paraName = ParameterName + "$!";

                if (row.Table.Columns.Contains(paraName))
                {
                    paraValue = row[paraName] == DBNull.Value ? null : row[paraName];
                }
            }

            return paraValue;
        }

        public object GetOutputParameterValue(string ParameterName)
        {
            object paraValue = null;
            DataRow row = null;
            // When both a DataSet and a DataTable have been built, the DataTable's row is the one
            // used, because it is assigned second.
            if (_DataSet != null)
            {
                row = _DataSet.Tables[0].Rows[0];
            }
            if (_DataTable != null)
            {
                row = _DataTable.Rows[0];
            }
            if (row != null)
            {
                string paraName = ParameterName + "$!";

                if (row.Table.Columns.Contains(paraName))
                {
                    paraValue = row[paraName] == DBNull.Value ? null : row[paraName];
                }
            }

            return paraValue;
        }

        private DataParameter getParameter(string name)
        {
            foreach (DataParameter p in _Parameters)
            {
                // Names match case-insensitively, so "Id" and "ID" count as the same parameter.
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return p;
                }
            }

            return null;
        }
        public void Clear()
        {
            _DataTable = null;
            _DataSet = null;
            // A new list is created, so a list obtained earlier through Parameters keeps its old
            // contents.
            _Parameters = new List<DataParameter>();
        }

        private void RemoveParameter(string name)
        {
            DataParameter dp = getParameter(name);
            if (dp != null)
            {
                _Parameters.Remove(dp);
            }
        }
        /// <summary>
        /// Replaces rather than duplicates: after adding "Id" = 1 and then "ID" = 2, the list holds
        /// a single entry, "ID" = 2, at the end.
        /// </summary>
        public void AddParameter(DataParameter dp)
        {
            RemoveParameter(dp.Name);
            this._Parameters.Add(dp);
        }

        public void AddParameter(string name, object value)
        {
            this.AddParameter(new DataParameter(name, value));
        }
        public void AddParameter(string name, object value, bool autoSet)
        {
            this.AddParameter(new DataParameter(name, value, autoSet));
        }

        public void AddParameter(string name, int size, Type type, Direction darameterDirection, object value)
        {
            this.AddParameter(new DataParameter(name, size, type, darameterDirection, value));
        }
        public void AddParameter(string name, int size, Type type, object value)
        {
            this.AddParameter(new DataParameter(name, size, type, value));
        }
        public void AddParameter(string name, Type type, object value)
        {
            this.AddParameter(new DataParameter(name, type, value));
        }

        /// <summary>
        /// Only the first row is used; each column becomes a parameter named after the column, and
        /// a null or empty table adds nothing.
        /// </summary>
        public void AddParameter(DataTable dt)
        {
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                foreach (DataColumn dc in dt.Columns)
                {
                    this.AddParameter(dc.ColumnName, dr[dc.ColumnName]);
                }
            }
        }
    }

    public partial class DataParameter
    {
        public DataParameter(string name, int size, Type type, object value)
            : this(name, size, type, Direction.Input, value)
        {
        }
        public DataParameter(string name, Type type, object value)
            : this(name, 1024, type, Direction.Input, value)
        { }
        /// <summary>
        /// The two-argument forms pass a size of 1024 and a null type.
        /// </summary>
        public DataParameter(string name, object value)
            : this(name, 1024, null, Direction.Input, value)
        {

        }

        public DataParameter(string name, object value, bool autoSet)
            : this(name, 1024, null, Direction.Input, value)
        {
            this.autoSet = autoSet;
        }

        #region Fields
        private string _Name;
        private Type _Type;
        private object _Value;
        private bool autoSet;
        private const int DEFAULT_SIZE = 1024;
        private int size;
        private Direction _Direction;

        #endregion

        #region Properties
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public Type Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        public bool AutoSet
        {
            get { return autoSet; }
            set { autoSet = value; }
        }
        
        public int Size
        {
            get { return size; }
            set { size = value; }
        }

        public Direction Direction
        {
            get { return _Direction; }
            set { _Direction = value; }
        }

        #endregion
    }
}
