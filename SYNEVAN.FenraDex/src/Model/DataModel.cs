/*
 * Holds one data model together with lookup helpers over its columns and detail models. The
 * constructor starts both lists empty. Each lookup also guards against a list having been set to
 * null and then returns null or an empty list instead of throwing. Column and detail lookups
 * ignore case, while the Visible and Search flags must be exactly "true".
 */
using System;
using System.Collections.Generic;

namespace SYNEVAN.FenraDex.Model
{
    /// <summary>
    /// 数据模型：服务器 DataModelHandler.ashx 的 GetDataModel 返回的 JSON（dataModel）。
    /// 描述一个数据集：表、主键、列、明细（子数据集）、表单与流程。
    /// </summary>
    public class DataModel
    {
        public string DataID { get; set; }
        public string DataName { get; set; }
        /// <summary>
        /// 数据所在的表（或视图）名
        /// </summary>
        public string TableName { get; set; }
        /// <summary>
        /// 主键列名
        /// </summary>
        public string PrimaryKey { get; set; }
        /// <summary>
        /// 新建/编辑数据的表单
        /// </summary>
        public string DataForm { get; set; }
        public string FormReport { get; set; }
        public string FlowID { get; set; }
        public List<DataColumnModel> Columns { get; set; }
        /// <summary>
        /// 明细数据集
        /// </summary>
        public List<DataDetailModel> Details { get; set; }

        /// <summary>
        /// Both lists start empty, so a model built without those parts can still be iterated.
        /// </summary>
        public DataModel()
        {
            Columns = new List<DataColumnModel>();
            Details = new List<DataDetailModel>();
        }

        public string getPrimaryKey()
        {
            return PrimaryKey;
        }

        public string getTableName()
        {
            return TableName;
        }

        /// <summary>
        /// 按列名（不区分大小写）取列模型，没有时返回 null
        /// </summary>
        public DataColumnModel getColumnModel(string columnName)
        {
            // Name matching ignores case; if names repeat, the first match wins.
            if (Columns == null || string.IsNullOrEmpty(columnName)) return null;
            foreach (DataColumnModel dcm in Columns)
            {
                if (string.Equals(dcm.ColumnName, columnName, StringComparison.OrdinalIgnoreCase))
                    return dcm;
            }
            return null;
        }

        /// <summary>
        /// 取第 index 个可见列（从 0 开始），没有时返回 null
        /// </summary>
        public DataColumnModel getVisibleColumnModel(int index)
        {
            if (Columns == null) return null;
            foreach (DataColumnModel dcm in Columns)
            {
                // Only an exact "true" counts, and hidden columns do not use up an index.
                if (dcm.Visible != "true") continue;
                // The index counts visible columns only: with A visible, B hidden and C visible,
                // index 1 returns C. A negative or too large index returns null.
                if (index == 0) return dcm;
                index--;
            }
            return null;
        }

        /// <summary>
        /// 按明细数据集的 DataID 取明细模型，没有时返回 null
        /// </summary>
        public DataDetailModel getDetailModel(string dataID)
        {
            if (Details == null || string.IsNullOrEmpty(dataID)) return null;
            foreach (DataDetailModel ddm in Details)
            {
                // Matching ignores case; if ids repeat, the first match wins.
                if (string.Equals(ddm.DataID, dataID, StringComparison.OrdinalIgnoreCase))
                    return ddm;
            }
            return null;
        }

        /// <summary>
        /// 可作为查询条件的列
        /// </summary>
        public List<DataColumnModel> getSearchColumnModels()
        {
            // Never returns null. Columns are added in their original order, and Search must be
            // exactly "true".
            List<DataColumnModel> list = new List<DataColumnModel>();
            if (Columns == null) return list;
            foreach (DataColumnModel dcm in Columns)
            {
                if (dcm.Search == "true") list.Add(dcm);
            }
            return list;
        }
    }
}
