namespace SYNEVAN.FenraDex.Model
{
    /// <summary>
    /// 明细模型：数据模型 JSON 中 Details 的一项，描述子数据集与主数据集的关联。
    /// </summary>
    public class DataDetailModel
    {
        /// <summary>
        /// 明细数据集的 DataID
        /// </summary>
        public string DataID { get; set; }
        /// <summary>
        /// 明细的用途，如 attachmentlist（附件列表）
        /// </summary>
        public string Properties { get; set; }
        /// <summary>
        /// 主数据集中被关联的列
        /// </summary>
        public string MasterColumns { get; set; }
        /// <summary>
        /// 明细数据集中关联主数据的列（外键）
        /// </summary>
        public string DetailColumns { get; set; }
        public string FormTabName { get; set; }
        /// <summary>
        /// "true" 时可成批新增明细行
        /// </summary>
        public string BatchNewRow { get; set; }
    }
}
