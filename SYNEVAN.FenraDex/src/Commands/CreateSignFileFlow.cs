/*
 * A menu command that starts a print task for the open drawing. Run takes its title from the
 * clicked menu item and stops, with a message, if a print form is already open, no drawing is
 * open, or the flow lookup returns an error. The lookup fills the fields below through out
 * parameters. Run then opens the drawing through a BIMOperator, and its AfterOpen handler builds a
 * Hashtable from those fields and calls Print on the command's session.
 */
using SYNEVAN.FenraDex.Forms;
using System.Windows.Forms;
using System.Collections;

namespace SYNEVAN.FenraDex.Commands
{
    public class CreateSignFileFlow : BaseCommand
    { 
        /// <summary>
        /// Run fills these fields, and the AfterOpen handler reads them later, so they keep their
        /// values on the instance between runs.
        /// </summary>
        string myflowtitle;
        string myflownodename;
        string myflowguid;
        string myflowurl;
        string myflowversion;
        string wfflowguid; 
        string wfflowname;
        string wfflowurl;
        string wfitemtitle;  
        string filepath; 
        string wfmode;         
        string signatorytitle;
        string signatoryurl;
        string signatoryflowguid;
        string signatoryflowname;
        string signatoryflowurl;
        string signatoryflowversion;
        string reportguid;
        string reportname;
        string reporttemplate;
        /// <summary>
        /// The session is created once per command instance when it is constructed, and it is used
        /// both to read the drawing path and to print.
        /// </summary>
        private BIMSession CMD = BIMSession.Create();

        public override void Run(object sender)
        {
            // Run expects a ToolStripItem as sender, because its Text is read directly and becomes
            // the title passed to Print.
            ToolStripItem tsi = sender as ToolStripItem;
            this.myflowtitle = tsi.Text;

            // Only one print form may be open at a time.
            if (BIMHelper.ExistPrintingForm)
            {
                BIMHelper.ShowMessage(BIMHelper.ExistPrintingMsg); return;
            }

            // CMD is the session made with the command.
            filepath= CMD.GetCurrentDwgPath();

            if (string.IsNullOrEmpty(filepath))
            {
                BIMHelper.ShowMessage("请打开图纸");
                return;
            }
            string errorMessage = null;
            

            // A single call fills every flow, signatory and report field; Run stops before opening
            // anything when errorMessage comes back non-empty.
            DataUtility.GetToPrintSetFlow(ProjectMenu.CurrentNavGuid,
                           out myflownodename, out myflowguid, out myflowurl, out myflowversion,
                           out wfflowguid, out wfflowname, out wfmode, out wfflowurl,
                           out signatorytitle, out signatoryurl, out signatoryflowguid, out signatoryflowname, out signatoryflowurl, out signatoryflowversion,
                           out reportguid, out reportname, out reporttemplate, out wfitemtitle,
                           ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                BIMHelper.ShowMessage(errorMessage);return;
            }

            // When no signatory title is configured, the default node name is used.
            if (string.IsNullOrEmpty(signatorytitle))
            {
                myflownodename = "图框新建打印任务";
            }

            // 获取需要打印的图纸数据
            BIMOperator CurrentOpt = new BIMOperator(filepath);
            // The parameters are built inside AfterOpen, so they use field values as they stand
            // when the drawing has finished opening.
            CurrentOpt.AfterOpen += delegate(object a, BIMOperator.CallBackEventArgs b)
            {
                string layoutName = null;
                // fileId stays null when it is passed to Print.
                string fileId = null; 
                Hashtable param = new Hashtable();
                param[(object)"modeltitle"] = signatorytitle;
                param[(object)"reporttemplate"] = signatoryurl;
                param[(object)"datEntityGuid"] = BIMHelper.GetSOPDataID("printwf");
                param[(object)"myflowguid"] = signatoryflowversion;
                param[(object)"myflowname"] = reportguid;
                // This overload fills layoutName through its ref parameter; its return value
                // becomes DataReaderType.
                param[(object)"DataReaderType"] = DataUtility.GetToPrintSetFlow(ProjectMenu.CurrentNavGuid, ref layoutName);
                param[(object)"WFEntityName"] = reportguid;
                param[(object)"AppGuid"] = reportname;
                param[(object)"LoginType"] = reporttemplate;
                param[(object)"DataTable"] = wfitemtitle;

                // param is passed by ref, so Print can change the table it gets; filepath is the
                // path read at the start of Run.
                CMD.Print(-1, -1, filepath, true, fileId, true, ref param, myflowtitle);
            };
            // The AfterOpen handler has to be attached before this call so that it runs once the
            // drawing opens; each Run creates a new operator and a new handler.
            CurrentOpt.Open();
        }
         
    }
}
