/*
 * Holds Chinese UI texts for folder selection and search: an add label, YES/NO, a prompt to select
 * a folder, a prompt to enter one to find, and a notice that it does not exist.
 */
namespace SYNEVAN.ColleagueUI.GeneratePlanFrame
{
    public static class LangItem
    {
        public const string ADD = "新增";
        public const string NO = "NO";
        public const string SelectAtLeastOneFolder = "请至少选择一个目录！";
        public const string YES = "YES";
        public const string shejipinceshurushezhisuoshudemingcheng = "请输入要查找的目录！";
        public const string shejipinceshurushezhisuoshudemingcheng1 = "输入的目录不存在！";
    }
}
