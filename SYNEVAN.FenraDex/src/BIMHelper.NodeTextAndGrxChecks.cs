/*
 * Helpers for the design tree panel and for file handling: remark title prefixes per draw type,
 * owner-drawn tree node labels built from catalog names, role and user summaries from a team data
 * set, xref list reading, placeholder path resolution for title-block files, and a few environment
 * checks. DrawNodeText is a tree-view paint handler that gets its label from GetFileDisplayName,
 * which reads catalog names through GetCatalogName2, and paints through FillFontRectangle.
 * CreateTeamUserRoleTypes groups users by the labels from GetRoleShortName. GetBlockLingjianPath
 * uses the BIMDesignPanel singleton to find ancestor phase and spec nodes and the project
 * directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using System.Drawing;
using SYNEVAN.FenraDex.CADExt;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Geometry;
using SYNEVAN.FenraDex.Forms;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace SYNEVAN.FenraDex
{
    public partial class BIMHelper
    {
        #region put words in draw

        /// <summary>
        /// Returns the label prefix shown before a drawing remark. Spec and Reuse tables share one
        /// prefix, and any draw type not listed, null included, yields null, so callers must handle
        /// a missing title.
        /// </summary>
        public static string GetDrawRemarkTitle(string drawType)
        {
            if (drawType == AppConst.DrawType_Table)
            {
                return "表名: ";
            }
            else if (drawType == AppConst.DrawType_Item_Table)
            {
                return "子项名: ";
            }
            else if (drawType == AppConst.DrawType_Spec_Table
                || drawType == AppConst.DrawType_Reuse_Table)
            {
                return "专业名: ";
            }
            else if (drawType == AppConst.DrawType_Object_Table)
            {
                return "对象名: ";
            }
            else if (drawType == AppConst.DrawType_Partial_Table)
            {
                return "部位名: ";
            }
            else
                return null;
        }

        /// <summary>
        /// The extension test is case-insensitive against BIMConst.DwgZipExt. Names without that
        /// extension are returned unchanged, directory included. Zipped names lose their directory
        /// and the zip extension, and get DwgFileExt appended only if they do not already end with
        /// it, so "x" + DwgFileExt + DwgZipExt becomes "x" + DwgFileExt rather than doubling the
        /// extension.
        /// </summary>
        public static string ZipToDwgName(string dwgFileName)
        {
            string ext = Path.GetExtension(dwgFileName);
            if (string.Equals(ext, BIMConst.DwgZipExt, StringComparison.OrdinalIgnoreCase))
            {
                dwgFileName = Path.GetFileNameWithoutExtension(dwgFileName);
                if (!dwgFileName.EndsWith(BIMConst.DwgFileExt, StringComparison.OrdinalIgnoreCase))
                {
                    dwgFileName = dwgFileName + BIMConst.DwgFileExt;
                }
            }
            return dwgFileName;
        }

        #region 属性栏颜色设置
        /// <summary>
        /// 绘制Node文字
        /// </summary>
        /// <param name="bgcolor"></param>
        /// <param name="e"></param>
        /// <param name="words"></param>
        /// <param name="font"></param>
        /// <param name="foreColor"></param>
        private static void FillFontRectangle(DrawTreeNodeEventArgs e, string words,
              Font font, Color bgcolor, Color foreColor)
        {
            // The fill width is measured with the tree view's own font, not the font argument, so
            // the highlight matches the text only when both fonts are the same. Callers in this
            // class pass treeView.Font.
            using (Brush brush = new SolidBrush(bgcolor))
            {
                Rectangle rec = e.Bounds;
                rec.Width = TextRenderer.MeasureText(words, e.Node.TreeView.Font).Width;
                e.Graphics.FillRectangle(brush, rec);
            }

            using (Brush brush = new SolidBrush(foreColor))
            {
                // The text is drawn 2 pixels below the top of the node bounds, left-aligned with
                // the fill rectangle.
                e.Graphics.DrawString(words, font, brush, e.Bounds.X, e.Bounds.Y + 2);
            }
        }
        #endregion

        /// <summary>
        /// The lowercase-named field is checked before the uppercase one. A null row, or a table
        /// with neither column, gives null. A DBNull value gives an empty string, because
        /// DBNull.ToString returns empty.
        /// </summary>
        public static string GetCatalogName2(DataRow row)
        {
            string catName = null;

            if (row != null)
            {
                if (row.Table.Columns.Contains(AppConst.FIELD_catalog_name))
                {
                    catName = row[AppConst.FIELD_catalog_name].ToString().Trim();
                }
                else if (row.Table.Columns.Contains(AppConst.FIELD_CATALOG_NAME))
                {
                    catName = row[AppConst.FIELD_CATALOG_NAME].ToString().Trim();
                }
            }
            return catName;
        }

        /// <summary>
        /// The node Tag may be a DataRow or a DesignNodeTag, and both routes end in
        /// GetCatalogName2. Any other Tag leaves the plain node text.
        /// </summary>
        private static string GetFileDisplayName(TreeNode aNode)
        {
            string display = aNode.Text;

            string catName = null;

            if (aNode.Tag is DataRow)
            {
                var row = aNode.Tag as DataRow;

                catName = GetCatalogName2(row);
            }
            else if (aNode.Tag is SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag)
            {
                var design = aNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
                // A null CatalogDataRow is passed through, and GetCatalogName2 returns null for
                // it, so the label stays the node text.
                catName = GetCatalogName2(design.CatalogDataRow);
            }

            if (!string.IsNullOrEmpty(catName) && !catName.Equals(display, StringComparison.OrdinalIgnoreCase))
            {
                // Once wrapped as "catalog(text)", the label ends with ")". The dwg-extension
                // strip below therefore only applies when no catalog name was added, or when it
                // equals the node text ignoring case.
                display = catName + "(" + display + ")";
            }

            if (display.EndsWith(BIMConst.DwgFileExt, StringComparison.OrdinalIgnoreCase))
            {
                display = Path.GetFileNameWithoutExtension(display);
            }

            return display;
        }

        /// <summary>
        /// Matching is by substring of the BIMRole enum names, checked in the order written. Text
        /// that contains a 总负责 role name yields "总负责" even if it also names another role. Anything
        /// outside the first two groups, including the 流程 and 协助 roles, is returned unchanged.
        /// </summary>
        public static string GetRoleShortName(string roletype_text)
        {
            if (string.IsNullOrEmpty(roletype_text))
            {
                return string.Empty;
            }

            if (roletype_text.Contains(BIMRole.专业设计总负责.ToString())
                || roletype_text.Contains(BIMRole.子项设计总负责.ToString()))
            {
                return "总负责";
            }
            else if (roletype_text.Contains(BIMRole.专业设计负责.ToString())
                || roletype_text.Contains(BIMRole.设计人员.ToString())
                || roletype_text.Contains(BIMRole.校核人员.ToString())
                || roletype_text.Contains(BIMRole.审核人员.ToString())
                || roletype_text.Contains(BIMRole.子项设计负责.ToString())
                || roletype_text.Contains(BIMRole.专业设计负责.ToString())
                || roletype_text.Contains(BIMRole.工种设计负责.ToString()))
            {
                return "负责人";
            }
            else if (roletype_text.Contains(BIMRole.流程成员.ToString())
                || roletype_text.Contains(BIMRole.流程负责.ToString())
                || roletype_text.Contains(BIMRole.专业设计协助.ToString()))
            {
                return roletype_text;
            }
            else
            {
                return roletype_text;
            }
        }

        /// <summary>
        /// Groups active team members by short role label. It returns every role as "role@users"
        /// joined with BIMConst.GENERAL_SPLIT_REG_EXP, and puts only the 总负责 entry into
        /// designRoleNames. Example: rows (设计人员, A), (校核人员, B), (专业设计总负责, C) give {负责人: [A, B],
        /// 总负责: [C]}. designRoleNames then becomes "总负责@" plus the join of [C].
        /// </summary>
        public static string CreateTeamUserRoleTypes(DataSet teamUsers, out string designRoleNames)
        {
            designRoleNames = null;
            if (teamUsers == null || teamUsers.Tables.Count == 0
                || teamUsers.Tables[0].Rows.Count == 0)
            {
                designRoleNames = string.Empty;
                return string.Empty;
            }

            //角色 - 对应用户列表 
            Dictionary<string, List<string>> roleUsers = new Dictionary<string, List<string>>();

            foreach (DataRow dr in teamUsers.Tables[0].Rows)
            {
                // The table must have an is_exit column, because the DataRow indexer throws
                // ArgumentException for an unknown column. Rows marked "1" are left out.
                if (dr["is_exit"].ToString() == "1")
                    continue;

                // A missing roletype_text column gives null, GetRoleShortName turns that into an
                // empty string, and the row is then skipped by the check below.
                string roleName = GetRoleShortName(
                    dr.Table.Columns.Contains("roletype_text") ? dr["roletype_text"].ToString() : null);

                string blueName = dr.Table.Columns.Contains("blue_name") ? dr["blue_name"].ToString() : null;

                if (!string.IsNullOrEmpty(roleName) && !string.IsNullOrEmpty(blueName))
                {
                    if (!roleUsers.ContainsKey(roleName))
                    {
                        roleUsers[roleName] = new List<string>();
                    }

                    // A user listed twice under the same role label, for example through two roles
                    // that both map to "负责人", is added only once.
                    if (!roleUsers[roleName].Contains(blueName))
                    {
                        roleUsers[roleName].Add(blueName);
                    }
                }
            }

            if (roleUsers.Count == 0)
            {
                designRoleNames = string.Empty;
                return string.Empty;
            }

            var key1 = "总负责";
            if (roleUsers.ContainsKey(key1) && roleUsers[key1].Count > 0)
            {
                // DataUtility.Join is called with its default separator here. Role entries in the
                // return value are joined with GENERAL_SPLIT_REG_EXP instead.
                designRoleNames = key1 + "@" + DataUtility.Join(roleUsers[key1]);
            }
            else
            {
                designRoleNames = "";
            }

            List<string> roleWithUsers = new List<string>();
            // Entries come out in the order the dictionary enumerates its keys.
            foreach (var roleName in roleUsers.Keys)
            {
                roleWithUsers.Add(roleName + "@" + DataUtility.Join(roleUsers[roleName]));
            }

            return DataUtility.Join(roleWithUsers, BIMConst.GENERAL_SPLIT_REG_EXP);
        }
        #endregion

        /// <summary>
        /// DrawNode handler for owner-drawn tree views. Default drawing is switched off first and
        /// switched back on only if painting throws. A sender that is not a TreeView makes treeView
        /// null, and the resulting exception falls back to default drawing.
        /// </summary>
        public static void DrawNodeText(object sender, DrawTreeNodeEventArgs e)
        {
            e.DrawDefault = false;

            try
            {
                TreeView treeView = sender as TreeView;
                string displayText = GetFileDisplayName(e.Node);

                // Hidden nodes, and nodes whose computed label is empty, are left unpainted.
                if (e.Node.IsVisible && !string.IsNullOrEmpty(displayText))
                {
                    if ((e.State & TreeNodeStates.Selected) != 0 || (e.Node == treeView.SelectedNode))
                    {
                        // 选中节点后文字颜色显示
                        Color foreColor = (e.Node.ForeColor == Color.Empty || e.Node.ForeColor == Color.Gray || e.Node.ForeColor == Color.Black) ? Color.White : e.Node.ForeColor;
                        FillFontRectangle(e, displayText, treeView.Font, Color.FromArgb(30, 144, 255), foreColor);
                    }
                    else
                    {
                        // Unselected nodes use the tree background, with black when the node has
                        // no colour of its own.
                        Color foreColor = (e.Node.ForeColor == Color.Empty) ? Color.Black : e.Node.ForeColor;
                        FillFontRectangle(e, displayText, treeView.Font, treeView.BackColor, foreColor);
                    }
                }
            }
            catch (System.Exception)
            {
                e.DrawDefault = true;
            }
        }

        /// <summary>
        /// 获取类文件XREF文件
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static List<string> GetZipXrefPaths(string dwgFilePath)
        {
            List<string> xrefFilePaths = new List<string>();

            string xrefContainerFile = Path.Combine(Path.GetDirectoryName(dwgFilePath), BIMConst.DwgXrefFileName);

            if (File.Exists(xrefContainerFile))
            {
                string xrefContent = File.ReadAllText(xrefContainerFile);
                if (!string.IsNullOrEmpty(xrefContent))
                {
                    string[] paths =
                    xrefContent.Split(new char[] { '\r', '\n' });

                    for (int i = 0; i < paths.Length; i++)
                    {
                        string xrefPath = paths[i];

                        if (!string.IsNullOrEmpty(xrefPath))
                        {
                            xrefFilePaths.Add(xrefPath);
                        }
                    }
                }
            }

            return xrefFilePaths;
        }

        /// <summary>
        /// 查询待校核工作流的创建者IDs
        /// </summary>
        /// <returns></returns>
        public static List<string> GetCheckWfDataIds()
        {
            var workCheckIds = new List<string>();
            var wfIdsForCheck = DataUtility.GetCheckFileFlowDataIds();
            var wfIdsForCoop = DataUtility.GetCoopFileFlowDataIds();
            var wfIdsForSetFlow = DataUtility.GetComponentSetFlowDataIds();
            workCheckIds.AddRange(wfIdsForCheck);
            workCheckIds.AddRange(wfIdsForCoop);
            workCheckIds.AddRange(wfIdsForSetFlow);
            return workCheckIds;
        }
        /// <summary>
        /// 查询待校核的ActivityIds
        /// </summary>
        /// <returns></returns>
        public static List<string> GetCheckWfActivityIds()
        {
            var activityIds = new List<string>();
            var subFlowWorkIds = DataUtility.Split(BIMConfig.GetBIMValue("DrawFlow_RelateClassActivity"));
            var spcialWorkIds = DataUtility.Split(BIMConfig.GetBIMValue("DrawFlow_Document_RelateClassActivity"));
            var componentSetFlow = DataUtility.Split(BIMConfig.GetBIMValue("DrawFlow_componentset_RelateClassActivity"));
            activityIds.AddRange(subFlowWorkIds);
            activityIds.AddRange(spcialWorkIds);
            activityIds.AddRange(componentSetFlow);
            return activityIds;
        }

        /// <summary>
        /// 设置图框服务集成
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal static string GetBlockLingjianPath(BIMFile bimFile, string filepath, TreeNode fileNode, out string errorMessage)
        {
            errorMessage = null;

            if (string.IsNullOrEmpty(filepath))
                return null;

            // The path is lowercased before the placeholder searches, so the placeholders match in
            // lowercase form. Node texts inserted afterwards keep their own case.
            filepath = filepath.ToLower();

            var panel = BIMDesignPanel.Instance;

            BIMDesignPanel.DesignNodeTag nodetag = fileNode.Tag as BIMDesignPanel.DesignNodeTag;

            if (!BIMHelper.IsDWGFile(filepath))
            {
                errorMessage = "非DWG文件无法替换XREF！";
                return null;
            }

            if (filepath.Contains(BlockLingjianConst.PhaseDirectoryKey))
            {
                var phaseNode = panel.GetPhaseNode(fileNode);
                if (phaseNode == null)
                {
                    errorMessage = "未找到文件" + fileNode.Text + "所属子阶段！请检查文件是否已被删除！";
                    return null;
                }
                filepath = filepath.Replace(BlockLingjianConst.PhaseDirectoryKey, GetText(phaseNode));
            }
            if (filepath.Contains(BlockLingjianConst.SpecDirectoryKey))
            {

                var specNode = panel.GetSpecNode(fileNode);
                if (specNode == null)
                {
                    errorMessage = "未找到文件" + fileNode.Text + "所属专业！请检查文件是否已被删除！";
                    return null;
                }
                filepath = filepath.Replace(BlockLingjianConst.SpecDirectoryKey, GetText(specNode));
            }

            // A path containing ":\" is treated as already on this machine and returned without
            // download.
            if (filepath.Contains(@":\"))
            {
                //本地电脑路径
            }
            else
            {
                filepath = Path.Combine(panel.PrjNameDirectory, filepath);
                bool downloaded = bimFile.DownloadDwgFile(filepath, false);
                if (!downloaded)
                {
                    errorMessage = null;
                    filepath = null;
                }
            }
            return filepath;
        }

        /// <summary>
        /// 判断是否是office类型的文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsOfficeFile(string fileName)
        {
            string ext = Path.GetExtension(fileName).ToString();
            return ext == ".doc" || ext == ".docx" || ext == ".xls" || ext == ".xlsx" || ext == ".wps" || ext == ".et";
        }

        public static bool IsPdfFile(string fileName)
        {
            string ext = Path.GetExtension(fileName).ToString();
            return ext == ".pdf";
        }

        /// <summary>
        /// Starts shutdown.exe with no window and redirected streams, and does not wait for it to
        /// exit.
        /// </summary>
        static void DoShutdown(string arguments)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo("shutdown.exe", arguments);
            processStartInfo.UseShellExecute = false;
            processStartInfo.RedirectStandardInput = true;
            processStartInfo.RedirectStandardOutput = true;
            processStartInfo.RedirectStandardError = true;
            processStartInfo.CreateNoWindow = true;   //是否在新窗口中启动该进程的值 (不显示程序窗口)
            Process process = new Process();
            process.StartInfo = processStartInfo;
            process.Start();
            process.StandardInput.WriteLine(arguments);
        }

        /// <summary>
        /// 电脑关机
        /// </summary>
        public static void WindowsShutdown()
        {
            // With shutdown.exe, -s requests a shutdown and -t 60 delays it by 60 seconds.
            DoShutdown("-s -t 60");
        }

        #region 文件替换

        /// <summary>
        /// 检查 Default Data ID
        /// </summary>
        /// <param name="sopdataid"></param>
        /// <returns></returns>
        public static string CheckDefaultSOPDataID(string sopdataid)
        {
            // Null and empty ids are both replaced by the fixed default id. Any other value is
            // returned unchanged.
            if (string.IsNullOrEmpty(sopdataid))
            {
                sopdataid = "DefaultSOPDataID-000-000-00000";
            }
            return sopdataid;
        }

        /// <summary>
        /// 更新Xf全路径
        /// </summary>
        /// <param name="prjNameDirectory"></param>
        /// <param name="fileid"></param>
        /// <param name="dwgFilePath"></param>
        public static void UpdateXrefFullPath(string prjNameDirectory, int fileid, string dwgFilePath)
        {
            if (CadUtility.IsDocumentOpen(dwgFilePath))
            {
                CadUtility.UpdateXrefFullPath(prjNameDirectory, dwgFilePath);
            }
            else
            {
                var xreflist = DataUtility.GetFileXRefs(fileid);

                if (xreflist != null && xreflist.Tables.Count > 0 && xreflist.Tables[0].Rows.Count > 0)
                {
                    CadUtility.UpdateXrefFullPath(prjNameDirectory, dwgFilePath);
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns true only when CadUtility.CheckIsInTangent passes and the current organisation
        /// id equals one of the two fixed ids.
        /// </summary>
        public static bool AllowConvertT3()
        {
            bool flag = false;

            if (CadUtility.CheckIsInTangent())
            {
                if (string.Equals(WebService.s_Orguid, "f31ae3fa-4cce-11e5-ab05-bc764e1078e4")
                    || string.Equals(WebService.s_Orguid, "7e1ff23e-5a7a-11e7-ab1c-005056a2909e"))
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// 判断选中的文件是否是WCS更新
        /// </summary>
        /// <param name="fileNodes"></param>
        /// <param name="actionText"></param>
        /// <param name="isCheckOpenFile"></param>
        /// <returns></returns>
        public static bool CheckIsWCSFiles(List<TreeNode> fileNodes, string actionText, bool isCheckOpenFile)
        {
            var panel = BIMDesignPanel.Instance;
            foreach (var fileNode in fileNodes)
            {
                var filePath = panel.GetFilePath(fileNode);
                if (IsDWGFile(filePath))
                {
                    if (isCheckOpenFile)
                    {
                        if (!CadUtility.IsDocumentOpen(filePath))
                        {
                            continue;
                        }
                    }
                    if (!DwgHelper.CheckIsWCS(filePath))
                    {
                        ShowMessage("当前选中的" + fileNode.Text + "由旧坐标体系转换制作，请重新制作新坐标体系再进行此操作！");
                        return false;
                    }
                }
            }
            return true;
        }

        static string GetGrxVertical(string vertical)
        {
            string grxVertical = null;

            if (string.IsNullOrEmpty(vertical))
                return null;
            if (vertical.Contains("20") || vertical.Contains("19"))
            {
                grxVertical = "BIMMechAE2016";
            }
            else if (vertical.Contains("21") || vertical.Contains("22"))
            {
                grxVertical = "BIMMechAE2017";
            }
            else if (vertical.Contains("23") || vertical.Contains("24") || vertical.Contains("25"))
            {
                grxVertical = "BIMMechAE2018";
            }
            return grxVertical;
        }

        /// <summary>
        /// 返回注册表GRX名
        /// </summary>
        /// <returns></returns>
        public static string GetGrxRegistryName()
        {
            return null;
        }

        /// <summary>
        /// string.Equals accepts a null registry name and then returns false, and the comparison
        /// ignores case. The IsGrx checks below follow the same pattern with different fixed names.
        /// </summary>
        public static bool IsGrxArch()
        {
            string grxname = GetGrxRegistryName();
            return string.Equals(grxname, "BIMMechAE2017_ARCH", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsGrxNT()
        {
            string grxname = GetGrxRegistryName();
            return string.Equals(grxname, "BIMMechAE2017_NT", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsGrxGP()
        {
            string grxname = GetGrxRegistryName();
            return string.Equals(grxname, "BIMMechAE2017_GP", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsGrxDL()
        {
            string grxname = GetGrxRegistryName();
            return string.Equals(grxname, "BIMMechAE2017_DL", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsGrxDQ()
        {
            string grxname = GetGrxRegistryName();
            return string.Equals(grxname, "BIMMechAE2017_DQ", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsGrxMech()
        {
            string grxname = GetGrxRegistryName();
            return string.Equals(grxname, "BIMMechAE2017_MECH", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Result codes: 0 means no usable corp list or no ezcorpid column, 1 means a corp id was
        /// set (automatically when there is one row, or from the dialog), and 2 means the dialog
        /// was closed without OK. The using block disposes the form on every path.
        /// </summary>
        public static int SelectEZCorpID()
        {
            string fieldName = "ezcorpid";

            DataTable corpTable = WebService.getEZCorpList();

            if (corpTable == null || corpTable.Rows.Count == 0 || !corpTable.Columns.Contains(fieldName))
            {
                return 0;
            }

            if (corpTable.Rows.Count == 1)
            {
                WebService.setEZCorpid(corpTable.Rows[0][fieldName].ToString());
                return 1;
            }

            using (var frm = new FrmSelectEZCorp(corpTable))
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    WebService.setEZCorpid(frm.GetEZCrpID());
                    return 1;
                }
                return 2;
            }
        }
    }
}
