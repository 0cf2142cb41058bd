using System.Windows.Forms;

namespace ezbrowser
{
    /// <summary>
    /// 主窗体资源的持有者：BaseForm 从 Form1 的资源文件读取窗体图标。
    /// </summary>
    public class Form1 : Form
    {
    }
}
