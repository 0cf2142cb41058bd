/*
 * Declares the command for checking the company standard drawing frame as a BaseCommand with its
 * own Run override.
 */
using System.Windows.Forms;


using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 检查公司标准图框
    /// </summary>
    public class CheckStandardFile : BaseCommand
    {
        public override void Run(object sender)
        {
        }
    }
}
