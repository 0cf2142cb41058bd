/*
 * Holds message texts, form and control names with their captions, and key names for a
 * file-selection form and for catalog creation.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class TotalHelper
    {
        /// <summary>
        /// {0} takes the catalog name in the duplicate-catalog message.
        /// </summary>
        public const string CatalogExistsFormat = "目录“{0}”已存在！";
        public const string CatalogPathColumn = "CatalogPathColumn";
        public const string CreateCatalogFailedMessage = "创建目录失败：";
        public const string IsUpdateFilesKey = "IsUpdateFilesKey";
        public const string LockedFilesTitle = "锁定的文件";
        public const string NewCatalogTitle = "新建目录";
        public const string NoUpdateFilesMessage = "没有需要更新的文件！";
        /// <summary>
        /// Each control of the selection form has a Name constant, paired with a display Text
        /// constant where the control shows one.
        /// </summary>
        public const string SelectFilesCancelButtonName = "btnCancel";
        public const string SelectFilesCancelButtonText = "取消";
        public const string SelectFilesCheckAllName = "chkAll";
        public const string SelectFilesCheckAllText = "全选";
        public const string SelectFilesFormName = "FrmUserSelectFiles";
        public const string SelectFilesFormText = "选择文件";
        /// <summary>
        /// The key under which WinForms designer resources store a form's icon.
        /// </summary>
        public const string SelectFilesIconResourceKey = "$this.Icon";
        public const string SelectFilesOKButtonName = "btnOK";
        public const string SelectFilesOKButtonText = "确定";
        public const string SelectFilesOpenCatalogButtonName = "btnOpenCatalogFrm";
        public const string SelectFilesOpenCatalogButtonText = "新建目录";
        public const string SelectFilesPanelName = "panel1";
        public const string SelectFilesTreeViewName = "treeView";
        public const string SelectFilesTreeViewTag = "SelectFilesTreeViewTag";
        public const string SelectNodeMessage = "请先选择目录！";
        public const string StageIdColumn = "StageIdColumn";
        public const string StopRecursionNodeType = "StopRecursionNodeType";
        public const string SubjectColumn = "SubjectColumn";
    }
}
