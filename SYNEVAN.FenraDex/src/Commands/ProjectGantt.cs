/*
 * Checks that the project panel holds initialization info and, if reading it throws, logs the
 * error and shows the failure message.
 */
using System;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    class ProjectGantt : BaseCommand
    {
        public override void Run(object sender)
        {

            try
            {
                if (BIMProjectPanel.Instance.PrjInitInfo == null) return;
            }
            catch (Exception err)
            {
                Log.Write(err);
                BIMHelper.ShowMessage("获取任务进度表书签失败，" + err.Message);
            }
        }
    }
}
