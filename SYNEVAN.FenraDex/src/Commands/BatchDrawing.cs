/*
 * Command for batch drawing processing; running it only shows a message that the feature is still
 * in development.
 */
using System.Windows.Forms;

using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 图纸批处理命令
    /// </summary>
    public class BatchDrawing : BaseCommand
    {
        public override void Run(object sender)
        {
            BIMHelper.ShowMessage("批处理相关功能还在开发中！");
        }
    }
}
