using System.Windows.Forms;

namespace EZBlobService
{
    /// <summary>
    /// 加载中：刷新令牌时显示，由 Program 在刷新完成后关闭
    /// </summary>
    public partial class FrmLoading : Form
    {
        public FrmLoading()
        {
            InitializeComponent();
        }
    }
}
