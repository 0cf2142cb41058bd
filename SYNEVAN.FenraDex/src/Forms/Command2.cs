/*
 * Holds the brackets that enclose the project code in a folder name; for example, code P01 and
 * name Plant give "[P01]Plant".
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class Command2
    {
        /// <summary>
        /// 项目文件夹名：[项目编号]项目名称
        /// </summary>
        public static class PrjName
        {
            public const string PrjFolderName = "[";
            public const string PrjFolderName_Org = "]";
        }
    }
}
