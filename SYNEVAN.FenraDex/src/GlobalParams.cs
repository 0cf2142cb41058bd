/*
 * Holds named parameter values in a three-column DataTable (Name, OldValue, AutoSet) that callers
 * read through Table; AutoSet is stored as the text 是 or 否 rather than a bool.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SYNEVAN;

namespace SYNEVAN.FenraDex
{
    public class GlobalParams
    {
        private DataTable _params;
        public DataTable Table
        {
            get
            {
                return _params;
            }
        }

        public GlobalParams()
        {
            _params = new DataTable();
            _params.Columns.Add("Name", typeof(string));
            _params.Columns.Add("OldValue", typeof(object));
            _params.Columns.Add("AutoSet", typeof(string));
        }

        public int Count
        {
            get
            {
                return _params.Rows.Count;
            }
        }

        /// <summary>
        /// Upserts by name: the filter doubles single quotes so names with apostrophes still match,
        /// and a null name is searched as an empty string. An existing row keeps its place and only
        /// has its value and flag replaced.
        /// </summary>
        public void Add(string name, object value, bool autoset)
        {
            DataRow[] existRows = _params.Select("[Name]='" + (name ?? string.Empty).Replace("'", "''") + "'");
            if (existRows.Length == 0)
            {
                DataRow row = _params.NewRow();
                row["Name"] = name;
                row["OldValue"] = value;
                row["AutoSet"] = autoset ? "是" : "否";
                _params.Rows.Add(row);
            }
            else
            {
                existRows[0]["OldValue"] = value;
                existRows[0]["AutoSet"] = autoset ? "是" : "否";
            }
        }

        public void Add(string name, object value)
        {
            Add(name, value, false);
        }

        /// <summary>
        /// Appends one row per key without looking for existing names, so a name added earlier ends
        /// up in two rows, and later single-name Add calls update only existRows[0].
        /// </summary>
        public void Add(Dictionary<string, object> ps, bool autoset)
        {
            foreach (string name in ps.Keys)
            {
                DataRow row = _params.NewRow();
                row["Name"] = name;
                row["OldValue"] = ps[name];
                row["AutoSet"] = autoset ? "是" : "否";
                _params.Rows.Add(row);
            }
        }

        public void Add(Dictionary<string, object> ps)
        {
            Add(ps, false);
        }
    }
}
