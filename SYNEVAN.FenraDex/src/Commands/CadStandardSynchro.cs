/*
 * Checks the locally installed CAD standard library against the server's list and opens a
 * synchronization form for any entries that are missing or differ. Run reads three local library
 * roots from the registry for the session's CAD version, downloads the server file list into a
 * DataSet, and passes both to FileCompare, which fills a list of rows needing update. Each row is
 * mapped to a local path by its distribution mode or, when it names an audit, by a lookup. A row
 * is listed when that file is absent or its computed abstract differs from the server's.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using SYNEVAN.FenraDex.Forms;


namespace SYNEVAN.FenraDex.Commands
{
    public class CadStandardSynchro : BaseCommand
    {
        /// <summary>
        /// Nothing runs unless the user may use the standard-browse module; the registry read and
        /// the download each stop with a message on failure, before any form is shown.
        /// </summary>
        public override void Run(object sender)
        {
            if (BIMConfig.CanDoCommand(ModuleGuid.CadStandardBrowse))
            {
                base.Run(sender);

                // The CAD version string read here keys both the registry lookup and the server
                // query, and is passed on to the form.
                BIMSession session = BIMSession.Create ();
                string CRV = session.GetCADVersion (null);

                // 从注册表读取CAD标准图库路径
                string message = null;
                string standardpath4, standardpath5, standardpath6;
                bool success = BIMHelper.GetCadPathFromRegedit(CRV, out standardpath4, out standardpath5, out standardpath6, ref message);
                if (!success)
                {
                    BIMHelper.ShowMessage(message);
                    return;
                }

                DataSet ds = null;                
                List<DataRow> editedfiles = new List<DataRow>();
                using (Progress progress = new Progress("创建标准图库临时选择文件"))
                {
                    // On failure the helper returns null and leaves its reason in message, which
                    // is appended to the error shown.
                    ds = DataUtility.GetCadStandardFile(CRV, ref message);
                    if (ds == null)
                    {
                        progress.Dispose();
                        BIMHelper.ShowMessage("下载图库临时数据失败！" + message);
                        return;
                    }

                    //判断文件是否需要更新

                    FileCompare(ds, standardpath4, standardpath5, standardpath6, ref editedfiles);
                }

                // The three roots go to the form along with the rows, so it can resolve the same
                // local paths FileCompare used.
                if (editedfiles.Count > 0)
                {
                    FrmStandardSynchro frm = new FrmStandardSynchro();
                    frm.InitStandard(editedfiles, CRV, standardpath4, standardpath5, standardpath6);
                    frm.Show();
                }
                else
                {
                    // The up-to-date notice is shown only when a sender is given; a call with a
                    // null sender finishes silently when nothing needs updating.
                    if (sender != null)
                    {
                        BIMHelper.ShowMessage("已经是最新CAD标准图库，无需更新！");
                    }
                }
            }
        }

        /// <summary>
        /// Returns false, which excludes the row from comparison, when the trimmed XRefName ends
        /// with "_A.pdf" or "_A.doc"; the ending test is case-sensitive, so "_a.pdf" is still
        /// compared.
        /// </summary>
        private bool CheckVersion(DataRow row)
        {
            string XRefName = row["XRefName"].ToString().Trim();
            string VersionNumber = row["VersionNumber"].ToString().Trim();
            string ChildVersion = row["ChildVersion"].ToString().Trim();

            if (XRefName.EndsWith("_A.pdf") || XRefName.EndsWith("_A.doc"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the server-supplied relative path unchanged; FileCompare combines it under the
        /// chosen root.
        /// </summary>
        internal static string CheckStandardPath(string standardpath)
        {
            return standardpath;
        }

        /// <summary>
        /// editedfiles must be non-null on entry; rows are appended in the view's sort order.
        /// </summary>
        private void FileCompare(DataSet ds, string standardpath4, string standardpath5, string standardpath6, ref List<DataRow> editedfiles)
        {

            string specName;
            string XRefName;
            string drawingname;
            string serverabstract;
            int DistributionMode;
            string standardpath;
            string AuditName;

            // The sort fixes the order of the resulting list: by distribution mode, then index
            // number, then spec name.
            ds.Tables[0].DefaultView.Sort = "DistributionMode ASC, IndexNumber ASC, SpecName ASC";

            foreach (DataRowView drv in ds.Tables[0].DefaultView)
            {
                if (CheckVersion(drv.Row) == false)
                {
                    continue;
                }

                string localpath = null;

                specName = drv["SpecName"].ToString();
                serverabstract = drv["Abstract"].ToString();
                standardpath = CheckStandardPath(drv["StandardPath"].ToString());
                XRefName = drv["XRefName"].ToString();
                DistributionMode = System.Convert.ToInt32(drv["DistributionMode"]);
                // When the table has no AuditName column the value is treated as empty, which
                // selects the distribution-mode branch.
                AuditName = drv.Row.Table.Columns.Contains("AuditName") ? drv["AuditName"].ToString() : null;

                string AuditFile = drv["AuditFile"].ToString();

                if (string.IsNullOrEmpty(AuditName))
                {
                    // Mode 1 uses standardpath6, 2 uses standardpath5 and 3 uses standardpath4; a
                    // row whose root is empty, or with any other mode, is skipped. Example: mode
                    // 2, standardpath5 "D:\Std", StandardPath "Walls", XRefName "W1.dwg" gives
                    // "D:\Std\Walls\W1.dwg".
                    switch (DistributionMode)
                    {
                        case 1:
                            if (string.IsNullOrEmpty(standardpath6))
                            {
                                continue;
                            }
                            localpath = Path.Combine(Path.Combine(standardpath6, standardpath), XRefName);
                            break;
                        case 2:
                            if (string.IsNullOrEmpty(standardpath5))
                            {
                                continue;
                            }

                            localpath = Path.Combine(Path.Combine(standardpath5, standardpath), XRefName);
                            break;
                        case 3:
                            if (string.IsNullOrEmpty(standardpath4))
                            {
                                continue;
                            }

                            localpath = Path.Combine(Path.Combine(standardpath4, standardpath), XRefName);
                            break;
                    }
                }
                else
                {
                    // With an audit name the folder comes from GetTangentFullPath instead of the
                    // three roots; an empty result leaves localpath null and the row is skipped.
                    string tangentdir = BIMHelper.GetTangentFullPath(AuditName, AuditFile);
                    if (!string.IsNullOrEmpty(tangentdir))
                    {
                        localpath = Path.Combine(tangentdir, XRefName);
                    }
                }

                if (string.IsNullOrEmpty(localpath))
                {
                    continue;
                }

                // A missing local file is listed for update without computing an abstract.
                if (File.Exists(localpath))
                {
                    drawingname = FileService.ComputeFileAbstract(localpath);
                }
                else
                {
                    editedfiles.Add(drv.Row);
                    continue;
                }

                // The comparison ignores case, so abstracts differing only in letter case count as
                // equal.
                if (!serverabstract.Equals(drawingname, System.StringComparison.OrdinalIgnoreCase))
                {
                    editedfiles.Add(drv.Row);
                }
            }
        }
    }
}
