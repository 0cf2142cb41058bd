/*
 * Counts component labels in the drawings a user ticks under the selected catalog node, adds the
 * matching component blocks beside each drawing in a timestamped copy, and stores the counts as
 * data rows. Run only opens a file picker; the work runs in its FormClosing handler after an OK
 * close. Each file's texts that start with a configured prefix are counted, their component
 * drawings are stacked right of the drawing's extents with leader lines, and the copy is saved and
 * uploaded. One header row and one child row per label follow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Commands
{
    public class DWAmount : BaseCommand
    {
        /// <summary>
        /// Returns quietly when no catalog node is selected or its tag has no catalog data row. The
        /// sender must be a ToolStripItem, whose text names the BIMFile transfers, the picker
        /// window and the opened data form.
        /// </summary>
        public override void Run(object sender)
        {
            if (true)
            {
                ToolStripItem btn = sender as ToolStripItem;
                TreeNode catalogNode = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;

                if (catalogNode == null) { return; }

                AutoCADKit ck = new AutoCADKit();


                BIMFile bimFile = new BIMFile(btn.Text);

                SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag dnt = catalogNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
                if (dnt.CatalogDataRow == null) { return; }

                SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.ReflashNode(catalogNode);

                SYNEVAN.FenraDex.Forms.FrmUserSelectFiles frm = new Forms.FrmUserSelectFiles(catalogNode, false, false);
                frm.NoCheckedMessage = "请勾选文件或文件件。";
                frm.Text = btn.Text;
                // All work happens here, after the picker closes; any result other than OK, or no
                // ticked nodes, does nothing.
                frm.FormClosing += (ss, ee) =>
                {
                    if (true)
                    {
                        if (frm.DialogResult == DialogResult.OK)
                        {

                            List<TreeNode> checkedNodes = frm.GetCheckedNodes();
                            if (checkedNodes != null && checkedNodes.Count > 0)
                            {
                                // The progress is sized by the count of ticked nodes, and the
                                // using block disposes it on every exit, including the early
                                // return when the header row cannot be created.
                                using (Progress pg = new Progress(checkedNodes.Count, "统计分析"))
                                {
                                    string retMsg = null;
                                    // dicFiles caches each label's local component path for the
                                    // whole run, so a component used in several drawings is
                                    // resolved once; lstReturn gathers the counts of every file
                                    // for the rows created after the loop.
                                    Dictionary<string, string> dicFiles = new Dictionary<string, string>();
                                    List<Dictionary<string, object>> lstReturn = new List<Dictionary<string, object>>();
                                    // The header table and its child table come from
                                    // configuration, and the header table's primary key field also
                                    // links each child row to the header.
                                    string orgTableName = BIMConfig.GetBIMValue("org_table");
                                    string orgTableMenu = BIMConfig.GetBIMValue("org_tablemenu");
                                    string moduleValueField = DataService.GetPrimaryKey(orgTableName); //组织表主键

                                    // Both lookups are loaded once per run for the current
                                    // organisation: the prefix rows decide which texts count, and
                                    // the element map, keyed by label text, gives each label's
                                    // component drawing.
                                    System.Data.DataSet ds_EpsBimElementPrefixs = DataUtility.GetEpsBimElementPrefixs(WebService.s_Orguid);
                                    Dictionary<string, System.Data.DataRow> dic_EpsBimElements = DataUtility.GetEpsBimElements(WebService.s_Orguid);
                                    foreach (TreeNode tn in checkedNodes)
                                    {
                                        int iCount = -1;
                                        Dictionary<string, int> dicElements = new Dictionary<string, int>();
                                        Dictionary<string, double[]> dicElementPlaceInfo = new Dictionary<string, double[]>();
                                        Dictionary<string, Extents3d> dicElementExtents3d = new Dictionary<string, Extents3d>();

                                        string filepath = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.GetFilePath(tn);

                                        // A file already on disk is passed to CadUtility.Save; a
                                        // missing one is downloaded, and a node whose file still
                                        // does not exist is skipped.
                                        if (System.IO.File.Exists(filepath))
                                        {
                                            CadUtility.Save(filepath);
                                        }
                                        else
                                        {
                                            bimFile.DownloadDwgFile(filepath, ref iCount);
                                        }

                                        if (!System.IO.File.Exists(filepath)) { continue; }

                                         // Counting reads the words column of each text row, and
                                         // each distinct full text is its own key, so a label seen
                                         // three times gives dicElements[label] = 3 and labels
                                         // sharing a prefix are counted apart.
                                         System.Data.DataTable dt = DwgHelper.GetDWGAllText(filepath);
                                        foreach (System.Data.DataRow dr in dt.Rows)
                                        {
                                            string text = dr["words"].ToString();
                                            if (IsExistsElementPrefix(text, ds_EpsBimElementPrefixs))
                                            {
                                                dicElements[text] = dicElements.ContainsKey(text) ? dicElements[text] + 1 : 1;
                                            }
                                        }

                                        // Such a file is neither copied nor uploaded and adds no
                                        // rows.
                                        if (dicElements.Count == 0)
                                        {
                                            continue;//没有符合条件的元器件
                                        }

                                        // One result per distinct label, holding the node text as
                                        // file, the label as name and its count as amount.
                                        foreach (string key in dicElements.Keys)
                                        {
                                            Dictionary<string, object> dic = new Dictionary<string, object>();
                                            dic["file"] = tn.Text;
                                            dic["amount"] = dicElements[key];
                                            dic["name"] = key;
                                            lstReturn.Add(dic);
                                        }

                                        // The blocks and leaders below go into this copy in the
                                        // source's folder; CopyFile is told to overwrite an
                                        // existing file.
                                        string newFile = GetFileName(catalogNode, tn.Text);
                                        string newPath = Path.Combine(Path.GetDirectoryName(filepath), newFile);

                                        SYNEVAN.FenraDex.FileService.CopyFile(filepath, newPath, true);
                                        double[] dwgScale = new double[] { 1, 1, 1 };
                                        dwgScale = SYNEVAN.FenraDex.CADExt.BlockHelper.GetBlockScaleFactors(newPath);
                                        Extents3d dwgExtents3d = SYNEVAN.FenraDex.CADExt.DwgHelper.GetDwgExtents3d(newPath);
                                        // Placement starts at the copy's upper-right extents
                                        // corner, moved right by a tenth of the drawing width:
                                        // extents from (0,0) to (1000,500) give a start of (1100,
                                        // 500, z).
                                        double[] placeInfo = dwgExtents3d.MaxPoint.ToArray();
                                        placeInfo[0] += Math.Abs(dwgExtents3d.MaxPoint.X - dwgExtents3d.MinPoint.X) / 10;
                                        //每一个元器件
                                        int items = 0;
                                        List<string> lstFile = new List<string>();
                                        List<double[]> lstPlace = new List<double[]>();
                                        List<double[]> lstScale = new List<double[]>();
                                        foreach (string key in dicElements.Keys)
                                        {
                                            //根据key查找对应的元器件dwg

                                            string elementPath = null;
                                            // Labels with no entry in the element map still get
                                            // data rows but no block or leader.
                                            if (dic_EpsBimElements.ContainsKey(key))
                                            {
                                                // A cached label reuses its path without
                                                // downloading. Otherwise the path is the temp folder
                                                // joined with matrixptr plus .dwg, and a file
                                                // already there is reused. An empty matrixptr leaves
                                                // elementPath null, which File.Exists reports as
                                                // missing, so the failure message is shown.
                                                if (!dicFiles.ContainsKey(key))
                                                {
                                                    System.Data.DataRow dr_Elements = dic_EpsBimElements[key];
                                                    string url = dr_Elements["matrixptr"].ToString();
                                                    if (!string.IsNullOrEmpty(url))
                                                    {
                                                        elementPath = Path.Combine(Path.GetTempPath(), url) + ".dwg";
                                                        dicFiles[key] = elementPath;
                                                        if (!File.Exists(elementPath))
                                                        {
                                                            bimFile.Download(null, url, elementPath, ref retMsg);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    elementPath = dicFiles[key];
                                                }

                                                if (File.Exists(elementPath))
                                                {
                                                    double[] doubles = SYNEVAN.FenraDex.CADExt.BlockHelper.GetBlockScaleFactors(elementPath);

                                                    Extents3d extents3d = SYNEVAN.FenraDex.CADExt.DwgHelper.GetDwgExtents3d(elementPath);
                                                    dicElementExtents3d[key] = extents3d;

                                                    double dScale = 1;

                                                    // Scale compares only the X factors. Component 4 and
                                                    // drawing 2 give 2/4 = 0.5; component 2 and
                                                    // drawing 4 give 4/2 = 2; equal factors keep 1.
                                                    if (doubles[0] > dwgScale[0])
                                                    {
                                                        dScale = dwgScale[0] / doubles[0];
                                                    }
                                                    else if (doubles[0] < dwgScale[0])
                                                    {
                                                        dScale = dwgScale[0] / doubles[0];
                                                    }


                                                    // Blocks stack downward: the first stays at the
                                                    // start Y and each later one lowers the running Y by
                                                    // its own height. A start Y of 500 with heights 40
                                                    // then 30 places them at Y 500 and 470.
                                                    if (items > 0)
                                                    {
                                                        placeInfo[1] -= Math.Abs(extents3d.MaxPoint.Y - extents3d.MinPoint.Y);
                                                    }

                                                    // The Y is lowered by the component's minimum Y
                                                    // times (1 - scale): MinPoint.Y 10 at scale 0.5
                                                    // lowers it by 5, and at scale 1 nothing moves.
                                                    dicElementPlaceInfo[key] = new double[] { placeInfo[0], placeInfo[1] - extents3d.MinPoint.Y * (1 - dScale), placeInfo[2] };
                                                    lstFile.Add(elementPath);
                                                    lstPlace.Add(dicElementPlaceInfo[key]);
                                                    lstScale.Add(new double[] { dScale, dScale, dScale });
                                                    items += 1;
                                                }
                                                else
                                                {
                                                    BIMHelper.ShowMessage("文件下载失败。" + retMsg);
                                                }
                                            }
                                        }

                                        // All blocks go in with one call; the file, place and
                                        // scale lists stay equal in length because they are
                                        // appended together.
                                        if (lstFile.Count > 0)
                                        {
                                            SYNEVAN.FenraDex.CADExt.BlockHelper.InsertBlocks(newPath, lstFile, lstPlace, lstScale);//插入块

                                            List<double[]> p1 = new List<double[]>();
                                            List<double[]> p2 = new List<double[]>();
                                            // Leaders match the text column, not words. Each
                                            // matching text gets a line from its ptl point to its
                                            // block's place X, at the place Y plus half the
                                            // unscaled component height, so repeated labels all
                                            // point at one block.
                                            foreach (System.Data.DataRow dr_DwgText in dt.Rows)
                                            {
                                                string stext = dr_DwgText["text"].ToString();
                                                if (dicElementPlaceInfo.ContainsKey(stext))
                                                {
                                                    Point3d ptl = (Point3d)dr_DwgText["ptl"];
                                                    p1.Add(ptl.ToArray());

                                                    double[] pos = dicElementPlaceInfo[stext];
                                                    double y = pos[1] + Math.Abs(dicElementExtents3d[stext].MaxPoint.Y - dicElementExtents3d[stext].MinPoint.Y) / 2;
                                                    p2.Add(new double[] { pos[0], y, pos[2] });
                                                }
                                            }
                                            SYNEVAN.FenraDex.CADExt.DwgHelper.CreateLines(newPath, p1, p2, true);//引线
                                        }

                                        // CadUtility.Cancel runs before the copy is saved and then
                                        // uploaded.
                                        CadUtility.Cancel();
                                        CadUtility.Save(newPath);
                                        bimFile.UploadDwgFile(newPath, ref retMsg);

                                    }

                                    // One header row is created after all files, even when nothing
                                    // was counted; a null result shows retMsg and stops before any
                                    // child rows or the form.
                                    System.Data.DataSet newDS = DataService.CreateDataViewRow(orgTableName, true, out retMsg);
                                    if (newDS == null)
                                    {
                                        BIMHelper.ShowMessage("创建数据失败。" + retMsg);
                                        return;
                                    }


                                    System.Data.DataRow drTargetRow = newDS.Tables[0].Rows[0];
                                    // The header row's primary key value is written into each
                                    // child row's moduleValueField as the link.
                                    string key2 = drTargetRow[moduleValueField].ToString();

                                    foreach (Dictionary<string, object> dic in lstReturn)
                                    {
                                        //新增子数据
                                        GlobalParams gParams = new GlobalParams();
                                        gParams.Add(dic, true);
                                        // Each result dictionary supplies the field values of one
                                        // child row in the configured child table.
                                        System.Data.DataSet ds = DataService.CreateDataViewRow(orgTableMenu, moduleValueField, key2, 1, true, gParams.Table, out retMsg);
                                    }
                                    //打开窗口 
                                    DataService.OpenDataForm(btn.Text, orgTableName, key2, false);

                                }
                            }
                        }
                    }
                };
                // Show returns at once, so Run ends before the user picks files.
                frm.Show();
            }

            return;
        }

        /// <summary>
        /// True when name is non-empty and starts, ignoring case, with the full_name of any prefix
        /// row; the first match ends the scan, so K12 matches a prefix k1.
        /// </summary>
        private bool IsExistsElementPrefix(string name, System.Data.DataSet ds)
        {
            bool result = false;
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                string pfName = dr["full_name"].ToString();
                if (!string.IsNullOrEmpty(name) && name.StartsWith(pfName, StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Joins the base name, the current time as hhmmss on the 12-hour clock, and the extension:
        /// a.dwg at 14:05:09 becomes a_020509.dwg.
        /// </summary>
        private string GetFileName(TreeNode node, string fileName)
        {
            string result = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(fileName), DateTime.Now.ToString("hhmmss"), Path.GetExtension(fileName));
            return result;
        }

    }
}
