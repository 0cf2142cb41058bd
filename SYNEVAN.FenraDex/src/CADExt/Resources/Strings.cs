/*
 * Returns fixed Chinese messages about an empty or unmatched specialty field; the three properties
 * differ only in which numbered field they name.
 */
namespace SYNEVAN.FenraDex.CADExt.Resources
{
    /// <summary>
    /// 打印窗体的提示文字。
    /// </summary>
    internal class Strings
    {
        internal static string SpecialtyNameIsEmpty
        {
            get { return "打印项目中有专业为空或未匹配的专业，请选择专业！"; }
        }

        internal static string SpecialtyName2IsEmpty
        {
            get { return "打印项目中有专业2为空或未匹配的专业，请选择专业2！"; }
        }

        internal static string SpecialtyName3IsEmpty
        {
            get { return "打印项目中有专业3为空或未匹配的专业，请选择专业3！"; }
        }
    }
}
