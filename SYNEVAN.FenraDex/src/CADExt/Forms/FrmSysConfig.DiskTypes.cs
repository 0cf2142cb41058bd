/*
 * Fills the shared static disk-type list with three drive labels once, before FrmSysConfig is
 * first used.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    public partial class FrmSysConfig : BaseForm
    {
        static FrmSysConfig()
        {
            // Assigns a new list, so it overwrites any value set by a field initializer.
            s_disktypes = new List<string>() { "D盘:", "E盘:", "F盘:" };
        }
    }
}
