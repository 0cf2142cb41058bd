using System.Windows.Forms;


namespace FenraDex.Install
{
    public partial class Setup : Form
    {
    }
}
