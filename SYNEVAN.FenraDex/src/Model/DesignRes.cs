/*
 * Holds fixed Chinese message texts; the ones ending in a full-width colon are lead-ins that take
 * further detail after them.
 */
namespace SYNEVAN.FenraDex.Model
{
    /// <summary>
    /// 数据树窗口的提示文字
    /// </summary>
    public static class DesignRes
    {
        public const string CONFIRM_DELETE_NODE = "确定要删除选中的节点吗？";
        public const string DELETE_NODE_EXCEPTION = "删除节点出错：";
        public const string EXPAND_DATASET_EXCEPTION = "展开节点出错：";
        public const string MODIFY_NODE_ERROR = "修改节点出错：";
        public const string NEW_NODE_ERROR = "新建节点出错：";
        public const string NO_FILE = "没有可操作的文件！";
        public const string READ_FILE_DENY = "没有读取该文件的权限！";
        public const string READ_FILE_ERROR = "读取文件出错！";
        /// <summary>
        /// Begins with a possessive particle, so it reads as the middle of a sentence: a name goes
        /// before it and the missing field names after it.
        /// </summary>
        public const string SERVER_DATASET_EXCEPTION = "的数据集缺少字段：";
        public const string PROGRESS_COLLECT_FILE = "正在收集文件...";
    }
}
