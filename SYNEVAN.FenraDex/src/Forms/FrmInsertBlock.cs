using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using SYNEVAN.FenraDex;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.Model;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// Instance fields hold the state of the currently chosen template and the serial-number
    /// bookkeeping. Most grid helpers are static and take their context only from control Tags and
    /// their arguments.
    /// </summary>
    public class FrmInsertBlock : BaseForm
    {
        #region Constructers

        /// <summary>
        /// Full path of the target drawing, set once by the constructor. It is used to activate the
        /// document, select entities in it, check that it is still open, fill the history entry and
        /// supply the file name for showFileName.
        /// </summary>
        string mCurrDwgName = null;
        /// <summary>
        /// Holds the ID of the currently chosen template, taken from the leaf's Tag. It is passed
        /// to LoadTemplate, written as the history row's drawingname, and tested with Contains in
        /// LoadProperties.
        /// </summary>
        string mtNodePath = null;
        /// <summary>
        /// CAD session wrapper from the constructor. Its CatalogID, FileID, MenuID, CurrentNode and
        /// IsDigitalPlot values decide which defaults, custom values and part paths are loaded.
        /// </summary>
        AutoCADKit mAutoCADKit = null;
        /// <summary>
        /// 历史图块信息目录
        /// </summary>
        string mBlockinfoPath = null;
        /// <summary>
        /// Per-template property definitions holding display names, defaults, edit types,
        /// dictionary settings, tips and value ranges. It is set to null on every template change
        /// so LoadTemplate fetches it again.
        /// </summary>
        DataSet m_dsDefaultValue = null;

        /// <summary>
        /// Property names whose edits SyncCellValue never copies to other batch rows. The lookup
        /// lower-cases the column's DataPropertyName before checking this list.
        /// </summary>
        private static List<string> mInsertBlockIgnorePropertyNames = new List<string>()
        {
            SYNEVAN.FenraDex.Consts.PropertyName.Filename,
            SYNEVAN.FenraDex.Consts.PropertyName.Filename2
        };

        /// <summary>
        /// Configuration key read by the static constructor to seed LatestTemplateID.
        /// </summary>
        const string c_sLatestInsertTemplateKey = "s_latest_insert_templateid";

        /// <summary>
        /// Shared by every instance in the process. btnInsert_Click overwrites it with the scale
        /// combo text before each insert, and OnLoad selects it in that combo the next time the
        /// dialog opens.
        /// </summary>
        static string LatestTemplateID = null;
        static FrmInsertBlock()
        {
            // The last template ID is read once per process from configuration. If none is saved,
            // a fixed default ID is used.
            LatestTemplateID = BIMConfig.GetBIMValue(c_sLatestInsertTemplateKey);
            if (string.IsNullOrEmpty(LatestTemplateID))
            {
                LatestTemplateID = "T001GC";
            }
        }
        /// <summary>
        /// 历史图块数据集
        /// </summary>
        DataSet m_dsInsertBlockInfos = null;
        /// <summary>
        /// Copy of the property set taken by LoadLastInsertBlockInfos. It stays null until a
        /// template's properties have loaded, and the blank history entry restores it.
        /// </summary>
        DataSet m_dsInitInsertBlockInfos = null;
        /// <summary>
        /// 当前模板行
        /// </summary>
        DataRow m_currTemplateRow = null;

        /// <summary>
        /// Largest serial number found among frames already in the drawing by
        /// CheckAndNewBlockSerialNumber. GetSerialNumber also returns it when a drawing ID ends in
        /// a non-numeric tail.
        /// </summary>
        int mCurrSerialNumber = 0;
        /// <summary>
        /// Serial number sent to the server when custom property values are computed. A template
        /// change sets it to mCurrSerialNumber, and choosing a history entry sets it to that
        /// entry's serial plus one or to the drawing maximum plus one.
        /// </summary>
        int m_iStartingSerialNumber = 0;
        /// <summary>
        /// Drawing ID of the last frame read from the drawing. When the server returns no custom
        /// values, LoadCustomPropertyValues derives the next Serial value from it.
        /// </summary>
        string mCurrDrawingID = null;
        #endregion

        private System.ComponentModel.IContainer components = null;
        private Panel panelMain;
        private Panel panelBottom;
        private Splitter splitter1;
        /// <summary>
        /// Three-level tree of categories, design phases and templates. Only leaves carry a Tag,
        /// and that Tag is the template ID loaded on selection.
        /// </summary>
        private TreeView tvCadTemplate;
        private Button btnPickPoint;
        private Button btnOK;
        private Label lblInsertMode;
        private Button btnInsertByText;
        private Button btnInsertCenter;
        /// <summary>
        /// When ticked, the showFileName property takes the drawing's file name, and unticking
        /// restores the earlier value. Its CheckedChanged handler is attached by
        /// LoadCadTemplateByNode, not in the designer code.
        /// </summary>
        private CheckBox chkSaveTmp;
        private GroupBox grpProperty;
        private DataGridView dgvProperty;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewTextBoxColumn colValue;
        private Panel tpConfig;
        private TextBox txtSRej;
        private TextBox txtTmplateNumber;
        private TextBox txtTmplateName;
        private TextBox txtDesigner;
        private Label lblTmplateNumber;
        private Label lblDesigner;
        private Label lblSRej;
        private Label lblTmplateName;
        /// <summary>
        /// Drop-down list offering only 0 and 90. btnInsert_Click turns 90 into 270 for templates
        /// whose direction is "V".
        /// </summary>
        private ComboBox cboRotation;
        private Label lblRotation;
        /// <summary>
        /// Editable scale combo. Its text sets the Scale property as "1:&lt;scale&gt;", multiplies
        /// the frame's width and height, is passed to InsertBlocks, and is remembered in
        /// LatestTemplateID.
        /// </summary>
        private ComboBox cboScaleDenominator;
        private Label lblScale;
        private Button btnCancel;
        private Button btnPickText;
        private Panel tpDrawingHistorys;
        /// <summary>
        /// Lists saved insert histories by save time. When history exists, its first item is a
        /// blank entry that restores the values captured right after the template loaded.
        /// </summary>
        private ComboBox cboDrawingConfigList;
        private Label lblDrawingHistorys;
        private Button btnInsertMulti;
        private Button btnReplace;

        /// <summary>
        /// Callback shape for reloading a template, optionally for a given project. LoadTemplate
        /// stores it in the grid parent's Tag so the static project picker can trigger a reload.
        /// </summary>
        public delegate void LoadTemplateHandler(string templateID, string proj_id);
        /// <summary>
        /// Builds the template tree, then sets up the scale combo, the block info folder and the
        /// origin button's visibility. None of this runs in the designer.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!DesignMode)
            {
                base.OnLoad(e);
                // Building the tree can already select the remembered template and load it into
                // the grid, before the scale combo below is set up.
                LoadCadTemplate();

                // The scale combo is set up to three times: from the session value, then from a
                // configured value, then from LatestTemplateID. Each later non-empty source
                // replaces the earlier choice.
                cboScaleDenominator.SelectedItem = WebService.s_Latest_TemplateID;
                var latestTemplateID = BIMConfig.GetBIMValue(SYNEVAN.FenraDex.Consts.ConfigKey.s_Latest_TemplateID);
                if (!string.IsNullOrEmpty(latestTemplateID))
                {
                    cboScaleDenominator.SelectedItem = latestTemplateID;
                }
                // Only the LatestTemplateID selection happens after this hook is attached, so it
                // is the one that also pushes a Scale value into an already loaded template.
                cboScaleDenominator.TextChanged += cboScaleDenominator_TextChanged;
                // The folder lives under the temp directory, as set by the constructor. It must
                // exist before SaveProjBlockInfo writes project files and projfile.txt there.
                if (!Directory.Exists(mBlockinfoPath))
                {
                    Directory.CreateDirectory(mBlockinfoPath);
                }

                if (!string.IsNullOrEmpty(LatestTemplateID))
                {
                    cboScaleDenominator.SelectedItem = LatestTemplateID;
                }

                var realTimeOutput = BIMConfig.GetBIMValue(SYNEVAN.FenraDex.Consts.ConfigKey.RealTimeOutput);
                // With RealTimeOutput configured as "N", only the origin insert button is hidden.
                // The other insert modes stay available.
                if (realTimeOutput == "N")
                {
                    btnOK.Hide();
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree from one server query. Roots are categories, children are design
        /// phases, and leaves are templates whose Tag holds the row's "status" value, later used as
        /// the template ID. Each level is filtered from the same table with DataTable.Select.
        /// </summary>
        void LoadCadTemplate()
        {
            if (!DesignMode)
            {
                try
                {
                    tvCadTemplate.BeginUpdate();
                    // AfterSelect is detached while nodes are rebuilt. Setting SelectedNode for
                    // the remembered template would otherwise load it twice, once through the
                    // event and once through the explicit call below. The finally block always
                    // reattaches it.
                    tvCadTemplate.AfterSelect -= new TreeViewEventHandler(tvCadTemplate_AfterSelect);

                    tvCadTemplate.Nodes.Clear();
                    // Only the two designer-defined columns are shown, although the bound table
                    // carries many more columns used by the handlers.
                    dgvProperty.AutoGenerateColumns = false;
                    Dictionary<string, TreeNode> dicParentNode = new Dictionary<string, TreeNode>();
                    Dictionary<string, object> paramList = new Dictionary<string, object>();
                    // The query takes no parameters. The DataSet is disposed once the tree is
                    // built, so nodes keep only strings copied from it.
                    using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl,
                        DataService.FUNCODE_CADMENU_CADJTWORKFLOWDIC_SEL, paramList))
                    {
                        string text = null;
                        TreeNode parentNode = null;
                        // The first pass creates one root per distinct category, upper-cased, so
                        // categories differing only in case share a node.
                        foreach (DataRow row in ds.Tables[0].Rows)
                        {
                            text = row["cateogry"].ToString().ToUpper();
                            if (dicParentNode.ContainsKey(text))
                            {
                                parentNode = dicParentNode[text];
                            }
                            else
                            {
                                parentNode = new TreeNode(text);
                                dicParentNode[text] = parentNode;
                                tvCadTemplate.Nodes.Add(parentNode);
                            }
                        }

                        string mSRej = null;
                        string mTmpName = null;
                        string mTmplatenum = null;
                        string mImgName = null;
                        string mSpecialty = null;
                        TreeNode addNode = null;
                        // ID of the template last inserted, compared below with each leaf's Tag so
                        // that template can be preselected.
                        string latestInsertProjOrSub = BIMSetting.GetSetting(SYNEVAN.FenraDex.Consts.ConfigKey.Latest_Insert_ProjOrSub);

                        // The second pass adds phase children and template leaves under each root.
                        // Roots appear in first-seen order, while children and leaves follow the
                        // Select sort.
                        foreach (TreeNode rootNode in tvCadTemplate.Nodes)
                        {
                            Dictionary<string, TreeNode> dic2 = new Dictionary<string, TreeNode>();
                            // The category text is placed directly inside the Select filter
                            // string. A category containing a single quote would break the
                            // expression.
                            DataRow[] rows = ds.Tables[0].Select(
                                string.Format("cateogry='{0}'", rootNode.Text), "desingn_phase, sysmlinecount, spno, title");

                            foreach (DataRow row in rows)
                            {
                                mSpecialty = row["desingn_phase"].ToString().ToUpper();
                                // Within a root, one child node per design phase. The inner query
                                // fills that child only once, the first time it is created.
                                if (dic2.ContainsKey(mSpecialty))
                                {
                                    addNode = dic2[mSpecialty];
                                }
                                else
                                {
                                    addNode = new TreeNode(mSpecialty);
                                    rootNode.Nodes.Add(addNode);
                                    dic2.Add(mSpecialty, addNode);

                                    DataRow[] rows2 = ds.Tables[0].Select(
                                    string.Format("cateogry='{0}' and desingn_phase='{1}'", rootNode.Text, mSpecialty), "sysmlinecount, spno, title");
                                    foreach (DataRow row2 in rows2)
                                    {
                                        mSRej = row2["desingn_phase"].ToString();
                                        if (string.IsNullOrEmpty(mSRej))
                                        {
                                            mSRej = "其它模板";
                                        }

                                        // Phase 6 and 7 templates are left out of the tree. A
                                        // phase that is not a number, such as "其它模板", counts as
                                        // phase 0.
                                        int phaseno;
                                        int.TryParse(mSRej, out phaseno);
                                        if (phaseno == 6 || phaseno == 7)
                                        {
                                            continue;
                                        }

                                        mTmpName = row2["title"].ToString();
                                        mTmplatenum = row2["spno"].ToString();
                                        // A missing number becomes "&". A one-character number
                                        // gets " &" in front, so "5" becomes " &5".
                                        mTmplatenum = string.IsNullOrEmpty(mTmplatenum) ? "&" : mTmplatenum;
                                        mTmplatenum = mTmplatenum.Length == 1 ? string.Format(" &{0}", mTmplatenum) : mTmplatenum;
                                        // This value becomes the leaf's Tag and the template ID
                                        // used on selection. Since it comes from ToString, it is
                                        // never null, so AfterSelect never skips a leaf.
                                        mImgName = row2["status"].ToString();
                                        string mNodeText;
                                        // Phases equal to WorkPhase_1 through WorkPhase_3 show the
                                        // title alone. Every other phase, including 0 for
                                        // non-numeric phases, appends the formatted number, so
                                        // title "A" with number "5" shows as "A &5".
                                        if (phaseno == (int)SYNEVAN.FenraDex.Consts.WorkPhaseType.WorkPhase_1)
                                        {
                                            mNodeText = string.Format("{0}", mTmpName);
                                        }
                                        else if (phaseno == (int)SYNEVAN.FenraDex.Consts.WorkPhaseType.WorkPhase_2)
                                        {
                                            mNodeText = string.Format("{0}", mTmpName);
                                        }
                                        else if (phaseno == (int)SYNEVAN.FenraDex.Consts.WorkPhaseType.WorkPhase_3)
                                        {
                                            mNodeText = string.Format("{0}", mTmpName);
                                        }
                                        else
                                        {
                                            mNodeText = string.Format("{0}{1}", mTmpName, mTmplatenum);
                                        }

                                        TreeNode node = new TreeNode();
                                        node.Text = mNodeText;
                                        node.Tag = mImgName;
                                        addNode.Nodes.Add(node);

                                        // Compared against the saved setting so the remembered
                                        // template is expanded, selected and loaded when the tree
                                        // is built.
                                        if (latestInsertProjOrSub == mImgName.ToString())
                                        {
                                            // Expanding the phase node makes the remembered leaf
                                            // visible. Roots are expanded later for all
                                            // categories.
                                            node.Parent.Expand();
                                            tvCadTemplate.SelectedNode = node;
                                            // Called directly because AfterSelect is detached. If
                                            // several leaves share the remembered ID, each match
                                            // is selected and loaded in turn, and the last one
                                            // stays current.
                                            LoadCadTemplateByNode(mImgName, null);
                                        }
                                    }
                                }

                            }

                        }

                        // Only the root level is expanded, so phase nodes stay collapsed except
                        // the one holding the remembered template.
                        foreach (TreeNode node in tvCadTemplate.Nodes)
                        {
                            node.Expand();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A load failure is reported and logged, but the dialog stays open with
                    // whatever nodes were already added.
                    BIMHelper.ShowMessage("加载CAD模板时出错：" + ex.Message);
                    Log.Write(ex);
                }
                finally
                {
                    tvCadTemplate.AfterSelect += new TreeViewEventHandler(tvCadTemplate_AfterSelect);
                    tvCadTemplate.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Loads the template of a clicked leaf. Category and phase nodes have no Tag and are
        /// ignored.
        /// </summary>
        void tvCadTemplate_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag == null)
            {
                return;
            }
            string nodeId = e.Node.Tag.ToString();
            LoadCadTemplateByNode(nodeId, null);
        }

        /// <summary>
        /// Central template switch. It clears the caches, reloads through LoadTemplate, fills the
        /// info boxes, then reapplies the scale, last-insert values, history list and signature in
        /// that order. proj_id is null for tree clicks, while the project picker passes the chosen
        /// project so defaults are fetched for it.
        /// </summary>
        void LoadCadTemplateByNode(string templateID, string proj_id)
        {
            if (!DesignMode)
            {
                // All three caches are cleared so LoadTemplate refetches the template row,
                // property list and defaults for the new ID. LoadTemplate only queries what is
                // still null.
                m_currTemplateRow = null;
                m_dsInsertBlockInfos = null;
                m_dsDefaultValue = null;
                mtNodePath = templateID;

                // Unhooked while the checkbox is reset, so unchecking it does not write the stored
                // Tag back into the new template's rows.
                chkSaveTmp.CheckedChanged -= new EventHandler(chkSaveTmp_CheckedChanged);
                chkSaveTmp.Checked = false;
                // The name column takes a third of the grid's width, and the value column fills
                // the rest through its Fill mode.
                colName.Width = dgvProperty.Width / 3;
                // This method passes itself as the reload callback. Choosing another project in
                // the grid therefore re-enters here with that project's ID and rebuilds
                // everything.
                LoadTemplate(mAutoCADKit, dgvProperty, mtNodePath, proj_id, this.mBlockinfoPath,
                    ref m_currTemplateRow, ref m_dsInsertBlockInfos, ref m_dsDefaultValue, LoadCadTemplateByNode);
                if (m_currTemplateRow != null)
                {
                    // The starting serial is reset to the drawing's current maximum before custom
                    // values are computed for the newly chosen template.
                    m_iStartingSerialNumber = mCurrSerialNumber;
                    LoadCustomPropertyValues(m_dsInsertBlockInfos, mtNodePath);
                    // These boxes are read-only and display template fields. Only txtDesigner is
                    // read back, because its text is passed to InsertBlocks.
                    txtTmplateNumber.Text = m_currTemplateRow["templateNumber"].ToString(); ;
                    txtTmplateName.Text = m_currTemplateRow["templateName"].ToString();
                    txtDesigner.Text = m_currTemplateRow["designMan"].ToString();
                    txtSRej.Text = m_currTemplateRow["ManagePercent"].ToString();
                }
                // Called directly to push the current scale into the new template's Scale
                // property, since TextChanged does not fire when the template changes.
                cboScaleDenominator_TextChanged(null, null);

                chkSaveTmp.CheckedChanged += new EventHandler(chkSaveTmp_CheckedChanged);
                // The snapshot taken inside LoadLastInsertBlockInfos includes the Scale value
                // pushed above and the last-insert values. It does not include the signature path
                // that SetLatestSignPicture writes afterwards.
                LoadLastInsertBlockInfos();
                LoadDrawingHistorysSets();
                SetLatestSignPicture();
            }
        }

        /// <summary>
        /// 基础版本使用签名目录中最新的签名图片
        /// </summary>
        private void SetLatestSignPicture()
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            if (!BIMConfig.IsFenraDexBaseVersion)
            {
                return;
            }

            // Writes the newest PNG from the sign folder into every property whose EditType is
            // "sign". The grid's table must have an EditType column for this Select. A file's age
            // is the later of its creation and last-write times, so a file created after another
            // counts as newer even if its write time is older.
            DataView view = dgvProperty.DataSource as DataView;
            DataRow[] signRows = view.Table.Select("EditType='sign'");
            string signDir = Path.Combine(CadApp.CadPath, SYNEVAN.FenraDex.Consts.ConfigKey.SignPicturePath);
            string[] files = Directory.Exists(signDir) ? Directory.GetFiles(signDir, "*.png") : new string[0];
            if (files.Length == 0)
            {
                return;
            }

            // With one file, that file is used. With several, the loop starts from the first file
            // and switches only on a strictly later time, so ties keep the earlier-listed file.
            string signPath = files[0];
            if (files.Length > 1)
            {
                FileInfo latestFile = new FileInfo(signPath);
                foreach (string file in files)
                {
                    FileInfo fileInfo = new FileInfo(file);
                    DateTime latestTime = latestFile.LastWriteTime > latestFile.CreationTime ? latestFile.LastWriteTime : latestFile.CreationTime;
                    DateTime fileTime = fileInfo.LastWriteTime > fileInfo.CreationTime ? fileInfo.LastWriteTime : fileInfo.CreationTime;
                    if (fileTime > latestTime)
                    {
                        latestFile = fileInfo;
                    }
                }
                signPath = latestFile.FullName;
            }

            foreach (DataRow row in signRows)
            {
                row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue] = signPath;
            }
        }

        /// <summary>
        /// 读取上次插入图块时的属性值
        /// </summary>
        private void LoadLastInsertBlockInfos()
        {
            // The file is read only once template properties exist to receive it. A corrupt file
            // is ignored so the dialog still opens with template defaults.
            if (m_dsInsertBlockInfos != null && File.Exists(LatestInsertBlockInfoFile))
            {
                try
                {
                    DataSet ds = new DataSet();
                    ds.ReadXml(LatestInsertBlockInfoFile);
                    // false means only the kept property names are copied, and only into rows that
                    // are empty or whose value contains the template ID. LoadProperties then
                    // recomputes the serial-based values.
                    LoadProperties(ds, false);
                    // The last-insert values are loaded first and then the continuous drawing
                    // number is advanced, so consecutive insertions do not reuse the same number.
                    CadUtility.IncreaseContinuousDrawingNo(m_dsInsertBlockInfos);
                }
                catch
                {
                }
            }
            // A snapshot is taken after the last-insert values are applied. Choosing the blank
            // history entry later restores exactly this state. It stays null if no template
            // properties loaded.
            m_dsInitInsertBlockInfos = m_dsInsertBlockInfos?.Copy();
        }

        /// <summary>
        /// Fills whichever of the three ref caches are still null, merges definitions into the
        /// property rows, composes a blank scale value, applies saved project values, then sorts,
        /// binds and wires the grid. Assignments to the ref arguments take effect at once, so after
        /// an exception the caller keeps whatever was already fetched, and the error is shown and
        /// logged.
        /// </summary>
        public static void LoadTemplate(AutoCADKit cad, DataGridView dgvProperty, string templateID, string proj_id,
            string blockinfopath, ref DataRow templateRow, ref DataSet dsPropertys, ref DataSet dsDefaultValue,
            LoadTemplateHandler loadTemplate)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            try
            {
                // With no template ID, the default template ID is used. The ID actually used is
                // stored as the latest template ID.
                if (string.IsNullOrEmpty(templateID))
                {
                    templateID = "T001GC";
                }
                Dictionary<string, object> paramList = new Dictionary<string, object>();
                // The same parameter dictionary serves both the template query and the detail
                // query.
                paramList["templateID"] = templateID;

                // The ID is stored before any query, so it is saved even if loading fails
                // afterwards.
                BIMSetting.SetSetting(SYNEVAN.FenraDex.Consts.ConfigKey.s_Latest_TemplateID, templateID.ToString());
                // Each part is fetched only if the caller passed null. This lets a caller keep,
                // for example, the template row while forcing the defaults to reload for another
                // project.
                if (templateRow == null)
                {
                    using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl,
                    DataService.FUNCODE_CADMENU_CADJTTEMPLATE_SEL, paramList))
                    {
                        // An empty result leaves templateRow null. LoadCadTemplateByNode and
                        // btnInsert_Click treat that as no template being loaded.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            DataRow row = ds.Tables[0].Rows[0];
                            templateRow = row;
                        }
                    }
                }

                if (dsPropertys == null)
                {
                    // The detail query returns the property rows themselves. This DataSet becomes
                    // the grid's source and the set written to the last-insert, project and
                    // history files.
                    dsPropertys = WebService.CallDataSet(DataService.DataServiceUrl,
                        DataService.FUNCODE_CADMENU_CADJTTEMPLATEDETAIL_SEL, paramList);
                    // Columns for the user code, user name and read-only flag are added locally
                    // because the detail query does not return them.
                    dsPropertys.Tables[0].Columns.Add(CadUtility.c_UserCodeAttriTag, typeof(string));
                    dsPropertys.Tables[0].Columns.Add("username", typeof(string));
                    dsPropertys.Tables[0].Columns.Add("Property40", typeof(string));
                    dsPropertys.Tables[0].Columns.Add("Property31", typeof(string));
                    dsPropertys.Tables[0].Columns.Add("ReadOnly", typeof(bool));
                }

                if (dsDefaultValue == null)
                {
                    // The default-value query is keyed by catalog, file, menu, project, user and
                    // template. An explicit proj_id takes precedence over the session project.
                    ParameterBuilder pb = new ParameterBuilder();
                    pb.AddParameter("CatalogID", cad.CatalogID);
                    pb.AddParameter("FileID", cad.FileID);
                    pb.AddParameter("MenuID", cad.MenuID);
                    pb.AddParameter("Proj_id", string.IsNullOrEmpty(proj_id) ? WebService.s_Proj_id : proj_id);
                    pb.AddParameter("UserID", WebService.s_UserID);
                    pb.AddParameter("TemplateID", templateID);

                    // sub_proj_id is added only when the kit's CatalogID is below 1 and a session
                    // sub-project is set.
                    if (cad.CatalogID < 1 && cad.CatalogID < 1 && !string.IsNullOrEmpty(WebService.s_sub_proj_id))
                    {
                        pb.AddParameter("sub_proj_id", WebService.s_sub_proj_id);
                    }
                    if (cad.IsDigitalPlot)
                    {
                        // Digital plot drawings take defaults from the plot drawing info with task
                        // ID -1, instead of the template default-value service.
                        dsDefaultValue = DataUtility.GetDigitalPlotDrawingInfo(-1, cad.MenuID, templateID);
                    }
                    else
                    {
                        dsDefaultValue = WebService.CallDataSet(DataService.DataServiceUrl,
                            DataService.FUNCODE_CADMENU_CADJTTEMPLATEDETAILDEFAULTVALUE_SEL, pb);
                    }
                }


                if (dsDefaultValue != null)
                {
                    // The block format from configuration controls how a blank ScaleDenominator
                    // value is composed below.
                    string defaultViewText = BIMConfig.GetBIMValue(SYNEVAN.FenraDex.Consts.ConfigKey.s_Autocad_BlockFormat);
                    // Wires the generic editor handlers and stores the grid's own Tag before rows
                    // are bound. dsDrawings is null here, so the handlers use the fixed value and
                    // sign columns passed in.
                    InitNewEditBlockGrid(dgvProperty, dsDefaultValue, cad.CatalogID,
                        SYNEVAN.FenraDex.Consts.PropertyName.PropertyName,
                        SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN,
                        SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue,
                        CadUtility.c_UserCodeAttriTag,
                        "username",
                        null);

                    string propertyEN = null;
                    // Each template property takes its display name, default value, required flag,
                    // map type, filter and sort order from the matching default-value row. Sort is
                    // the default row's index, so the grid follows the default-value order.
                    foreach (DataRow dr in dsPropertys.Tables[0].Rows)
                    {
                        propertyEN = dr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN].ToString();

                        //根据模板给图纸目录属性设置值
                        #region 图纸目录属性设置模板值

                        DataRow[] templateItem = dsDefaultValue.Tables[0].Select(
                            string.Format(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + "='{0}'", propertyEN));
                        //如果模板中存在，则取模板中的值
                        if (templateItem.Length > 0)
                        {
                            dr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyName] = templateItem[0][SYNEVAN.FenraDex.Consts.PropertyName.PropertyName];
                            dr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue] = templateItem[0][SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue];
                            if (templateItem[0].Table.Columns.Contains("Required"))
                            {
                                dr["Required"] = templateItem[0]["Required"];
                            }
                            if (templateItem[0].Table.Columns.Contains(SYNEVAN.FenraDex.Consts.PropertyName.MapType))
                            {
                                dr[SYNEVAN.FenraDex.Consts.PropertyName.MapType] = templateItem[0][SYNEVAN.FenraDex.Consts.PropertyName.MapType];
                            }
                            dr[SYNEVAN.FenraDex.Consts.PropertyName.Sort] = dsDefaultValue.Tables[0].Rows.IndexOf(templateItem[0]);
                            if (templateItem[0].Table.Columns.Contains("DicDataFilter") && !string.IsNullOrEmpty(templateItem[0]["DicDataFilter"].ToString()))
                            {
                                dr["DicDataFilter"] = templateItem[0]["DicDataFilter"];
                            }
                        }

                        #endregion


                        //从模板定义取图幅比例尺默认选项
                        #region
                        if (propertyEN.Equals(SYNEVAN.FenraDex.Consts.PropertyName.ScaleDenominator, StringComparison.OrdinalIgnoreCase)
                            && dr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue].ToString().Length == 0)
                        {
                            // Only an empty ScaleDenominator value is composed, and one filled
                            // from the defaults is kept. Without a configured format, the result
                            // is the name alone or "name_number", so "A3" with number "01" gives
                            // "A3_01".
                            string templateNo = templateRow["templateNumber"].ToString();
                            string templateName = templateRow["templateName"].ToString();
                            if (string.IsNullOrEmpty(defaultViewText))
                            {
                                dr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue] = string.IsNullOrEmpty(templateNo) ? templateName : string.Format("{0}_{1}", templateName, templateNo);
                            }
                            else
                            {
                                string lowerDefaultViewText = null;
                                string templateColumnName = defaultViewText.ToUpper();
                                //图幅字段如果含文件名和附件，图幅直接赋值图号名称
                                int PropertyValue = templateColumnName.IndexOf("[ATTACHTEXT]", StringComparison.OrdinalIgnoreCase);
                                // If the format mentions [ATTACHTEXT] and the template has no
                                // number, the name alone is used.
                                if (PropertyValue > -1 && string.IsNullOrEmpty(templateNo))
                                {
                                    dr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue] = templateName;
                                }
                                else
                                    //显示其他字段内容
                                {
                                    // Otherwise every "[COLUMN]" token in the upper-cased format
                                    // is replaced by that template column's value. Because the
                                    // format is upper-cased first, a token such as
                                    // "[templateName]" becomes "[TEMPLATENAME]" before
                                    // replacement.
                                    foreach (DataColumn col in templateRow.Table.Columns)
                                    {
                                        // With the format "[TEMPLATENAME]-[TEMPLATENUMBER]" and
                                        // row values "A3" and "01", the result is "A3-01". Literal
                                        // text in the format ends up upper-cased, and tokens
                                        // without a matching column stay in place.
                                        lowerDefaultViewText = ("[" + col.ColumnName + "]").ToUpper();
                                        templateColumnName = templateColumnName.Replace(lowerDefaultViewText, templateRow[col.ColumnName].ToString());
                                    }
                                    dr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue] = templateColumnName;
                                }
                            }

                        }
                        #endregion
                    }
                }


                #region 根据项目默认属性赋值
                // Inside a project file, no saved project values are applied here.
                if (BIMHelper.IsCurrProjectFile)
                {

                }
                else
                {
                    // Outside a project file, the last project name saved in projfile.txt is
                    // restored and its saved property values are reapplied. This happens only when
                    // no project was passed in.
                    if (string.IsNullOrEmpty(proj_id) && !string.IsNullOrEmpty(blockinfopath))
                    {
                        // projfile.txt holds only the last project name written by
                        // SaveProjBlockInfo.
                        string projFilePath = Path.Combine(blockinfopath, "projfile.txt");
                        if (File.Exists(projFilePath))
                        {
                            string projName = File.ReadAllText(projFilePath);
                            DataRow[] rows = dsPropertys.Tables[0].Select(
                                string.Format(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + "='{0}'", SYNEVAN.FenraDex.Consts.PropertyName.Prj_Name));
                            if (rows.Length > 0)
                            {
                                rows[0][SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue] = projName;
                                // Loads "<projName>.xml" from the same folder into the property
                                // rows. The loader skips the name row that was just set.
                                loadProjBlockInfo(projName, blockinfopath, dsPropertys);
                            }
                        }
                    }
                }
                #endregion


                // Properties with no default-value row get int.MaxValue, so they sort after all
                // template-defined ones.
                foreach (DataRow dr in dsPropertys.Tables[0].Rows)
                {
                    if (dr[SYNEVAN.FenraDex.Consts.PropertyName.Sort] == DBNull.Value)
                    {
                        dr[SYNEVAN.FenraDex.Consts.PropertyName.Sort] = int.MaxValue;
                    }
                }

                if (dsPropertys.Tables[0].Columns.Contains("displayVersion"))
                {
                    foreach (DataRow dr in dsPropertys.Tables[0].Rows)
                    {
                        // For committed rows the value is mirrored into "status".
                        if (dr["displayVersion"].ToString() == SYNEVAN.FenraDex.Consts.TaskStatus.Committed)
                        {
                            dr["status"] = dr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue];
                        }
                    }
                }
                // The grid binds to this sorted view, so grid row indexes, such as those used by
                // GetDigitalPlotTaskInfo, follow the Sort order rather than table order.
                dsPropertys.Tables[0].DefaultView.Sort = SYNEVAN.FenraDex.Consts.PropertyName.Sort;
                // AcceptChanges marks the loaded values as unchanged, so later edits can be told
                // apart from the load.
                dsPropertys.AcceptChanges();
                // This tag is a positional contract. 0 is the block info path, 1 the properties, 2
                // the defaults, 3 the template row, 4 the reload callback and 5 the CAD kit. The
                // static grid handlers index into it, so the order must not change.
                dgvProperty.Parent.Tag = new object[] { blockinfopath, dsPropertys, dsDefaultValue, templateRow, loadTemplate,cad };
                dgvProperty.DataSource = dsPropertys.Tables[0].DefaultView;
                // The handlers are removed before being added, so repeated template loads attach
                // each one exactly once. dgv_CellEndEdit, attached by InitNewEditBlockGrid, is put
                // back after dgvProperty_CellEndEdit, so the project combobox is still on the grid
                // when dgvProperty_CellEndEdit reads it.
                dgvProperty.CellBeginEdit -= new DataGridViewCellCancelEventHandler(dgvProperty_CellBeginEdit);
                dgvProperty.CellEndEdit -= new DataGridViewCellEventHandler(dgvProperty_CellEndEdit);
                dgvProperty.CellEndEdit -= new DataGridViewCellEventHandler(dgv_CellEndEdit);
                dgvProperty.CellBeginEdit += new DataGridViewCellCancelEventHandler(dgvProperty_CellBeginEdit);
                dgvProperty.CellEndEdit += new DataGridViewCellEventHandler(dgvProperty_CellEndEdit);
                dgvProperty.CellEndEdit += new DataGridViewCellEventHandler(dgv_CellEndEdit);
            }
            catch (Exception ex)
            {
                BIMHelper.ShowMessage("加载图块属性定义出错：" + ex.Message);
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Switches the showFileName property between the drawing's file name and its earlier value
        /// by writing the enValue column directly. It does nothing before a property set is loaded
        /// or when the template has no showFileName row.
        /// </summary>
        private void chkSaveTmp_CheckedChanged(object sender, EventArgs e)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            try
            {
                if (m_dsInsertBlockInfos == null)
                {
                    return;
                }

                DataRow[] templateItem = m_dsInsertBlockInfos.Tables[0].Select("enPropertyName='showFileName'");
                if (templateItem.Length == 0)
                {
                    return;
                }

                if (chkSaveTmp.Checked)
                {
                    // The original showFileName value is stashed in Tag before it is overwritten,
                    // so unchecking can restore it.
                    chkSaveTmp.Tag = templateItem[0]["enValue"];
                    // Uses the drawing's file name without its extension.
                    templateItem[0]["enValue"] = Path.GetFileNameWithoutExtension(mCurrDwgName);
                }
                else if (chkSaveTmp.Tag != null)
                {
                    // Restores only when a value was stashed. Tag is not cleared, and every new
                    // tick stashes the current value again, so unticking always restores the value
                    // seen at the latest tick.
                    templateItem[0]["enValue"] = chkSaveTmp.Tag;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Blank scale and rotation pass this check as 1 and 0. The substitutes are local, and the
        /// combo text itself stays blank.
        /// </summary>
        private bool CheckInput()
        {
            if (BIMHelper.IsDesignMode)
            {
                return false;
            }

            string scaleText = cboScaleDenominator.Text.Trim();
            string rotationText = cboRotation.Text.Trim();
            if (string.IsNullOrEmpty(scaleText))
            {
                scaleText = "1";
            }
            if (string.IsNullOrEmpty(rotationText))
            {
                rotationText = "0";
            }

            double scale = 0;
            double rotation = 0;
            if (!double.TryParse(scaleText, out scale))
            {
                BIMHelper.ShowMessage("比例必须为数字！");
                cboScaleDenominator.Focus();
                return false;
            }
            if (!double.TryParse(rotationText, out rotation))
            {
                BIMHelper.ShowMessage("旋转角度必须为数字！");
                cboRotation.Focus();
                return false;
            }
            // The final step reports the first required property that is still empty.
            return CheckPropertysNullable(dgvProperty);
        }

        /// <summary>
        /// Closes the dialog as cancelled. The designer creates this button hidden.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// 解析模板范围，计算图框的宽高
        /// </summary>
        private void GetTemplateExtents(string extents, double scale, ref double[] minPoint, ref double[] maxPoint, ref double width, ref double height)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            // An empty extents string leaves every ref argument unchanged, so the caller's width
            // and height stay 0 and both points stay null.
            if (string.IsNullOrEmpty(extents))
            {
                return;
            }

            // The extents string is expected as two 3-D points, "(minX,minY,z),(maxX,maxY,z)".
            // After the parentheses are removed, indices 0, 1, 3 and 4 are the X and Y values, and
            // the Z values at 2 and 5 are skipped.
            extents = extents.Replace("(", string.Empty).Replace(")", string.Empty);
            string[] values = extents.Split(',');
            double minX = Convert.ToDouble(values[0]);
            double minY = Convert.ToDouble(values[1]);
            double maxX = Convert.ToDouble(values[3]);
            double maxY = Convert.ToDouble(values[4]);
            // Width and height are template units times the scale. For example, extents 0..420 by
            // 0..297 at scale 100 give 42000 by 29700.
            width = Math.Abs(minX - maxX) * scale;
            height = Math.Abs(minY - maxY) * scale;
            minPoint = new double[] { minX, minY, 0 };
            maxPoint = new double[] { maxX, maxY, 0 };
        }

        /// <summary>
        /// 根据插入方式获取图框插入点
        /// </summary>
        private List<double[]> GetInsertPoints(object sender, string extents, double scale, ref List<string> texts,
            ref double width, ref double height, ref List<long> replaceEntityIds)
        {
            // Returns one insertion point per frame and fills texts, width, height and
            // replaceEntityIds on the way. btnPickPoint and btnInsertMulti match no branch here
            // and get an empty list.
            double[] minPoint = null;
            double[] maxPoint = null;
            // Without extents, minPoint stays null, which only the center and text modes
            // dereference. Center mode is blocked beforehand when extents are empty.
            GetTemplateExtents(extents, scale, ref minPoint, ref maxPoint, ref width, ref height);
            // The CAD application and the target drawing are activated before any zoom or
            // selection, so those calls act on that document.
            CadApp.Active(false);
            CadUtility.ActivateDocument(mCurrDwgName);
            texts = new List<string>();
            List<double[]> points = new List<double[]>();
            if (sender == btnOK)
            {
                // Origin insert uses a single point at (0,0,0).
                points.Add(new double[3]);
            }
            else if (sender == btnInsertCenter)
            {
                double[] point = new double[3];
                // For example, a screen center of (1000, 500), width 420, height 297 and extents
                // starting at x 0 give the point (790, 351.5).
                double[] center = CadUtility.GetZoomCenterPoint(mCurrDwgName);
                // Templates whose extents start left of the origin have their base point on the
                // right edge, so the insert point is shifted right by half the width instead of
                // left.
                if (minPoint[0] < 0)
                {
                    point[0] = center[0] + width / 2;
                    point[1] = center[1] - height / 2;
                }
                else
                {
                    point[0] = center[0] - width / 2;
                    point[1] = center[1] - height / 2;
                }
                points.Add(point);
                // The view is zoomed to the frame's footprint around the screen center so the
                // inserted frame is visible.
                CadUtility.ZoomWindow(new double[] { center[0] - width / 2, center[1] - height / 2, 0 },
                    new double[] { center[0] + width / 2, center[1] + height / 2, 0 });
            }
            else if (sender == btnInsertByText)
            {
                DataTable dtTexts = CadUtility.SelectTextEntitys(mCurrDwgName, "文字");
                if (dtTexts != null && dtTexts.Rows.Count > 0)
                {
                    foreach (DataRow row in dtTexts.Rows)
                    {
                        string text = row["text"].ToString();
                        double[] textMinPoint = row["minPoint"] as double[];
                        double[] textMaxPoint = row["maxPoint"] as double[];
                        double[] textCenter = DwgHelper.GetCenterPoint(textMinPoint, textMaxPoint);
                        double[] point = new double[3];
                        // For a text spanning y 10 to 15, the height is 5 and the frame's Y
                        // becomes the center 12.5 plus 2.5 plus 2, which is 17.
                        double textHeight = Math.Abs(textMinPoint[1] - textMaxPoint[1]);
                        if (minPoint[0] < 0)
                        {
                            point[0] = textCenter[0] + width / 2;
                            // The frame's base is placed 2 units above the top of the text,
                            // horizontally centered on it. One frame is created per selected text,
                            // and that text is passed on with its point.
                            point[1] = textCenter[1] + textHeight / 2 + 2;
                        }
                        else
                        {
                            point[0] = textCenter[0] - width / 2;
                            point[1] = textCenter[1] + textHeight / 2 + 2;
                        }
                        points.Add(point);
                        texts.Add(text);
                    }
                }
            }
            else if (sender == btnPickText)
            {
                DataView view = dgvProperty.DataSource as DataView;
                DataTable dtTexts = CadUtility.SelectTextEntitys(mCurrDwgName, "文字");
                if (view != null && dtTexts != null && dtTexts.Rows.Count > 0)
                {
                    // Pick-text inserts nothing. It joins the non-empty selected texts with commas
                    // into DrawingName and returns an empty point list.
                    StringBuilder sb = new StringBuilder();
                    foreach (DataRow row in dtTexts.Rows)
                    {
                        string text = row["text"].ToString();
                        if (!string.IsNullOrEmpty(text))
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append(",");
                            }
                            sb.Append(text);
                        }
                    }
                    if (sb.Length > 0)
                    {
                        // The joined text is kept only if the table has a DrawingName property.
                        // Otherwise it is discarded.
                        DataRow[] rows = view.Table.Select("enPropertyName='DrawingName'");
                        if (rows.Length > 0)
                        {
                            rows[0][SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue] = sb.ToString();
                        }
                    }
                }
            }
            else if (sender == btnReplace)
            {
                // BlockHelper receives the ID list by ref. btnInsert_Click removes those entities
                // once the user confirms.
                points = BlockHelper.GetReplaceInsertPoints(mCurrDwgName, ref replaceEntityIds);
            }
            return points;
        }

        /// <summary>
        /// 检查零件属性对应的文件是否存在
        /// </summary>
        private bool CheckLingjianFiles()
        {
            if (BIMHelper.IsDesignMode)
            {
                return false;
            }

            // Checks properties whose EditType is "lingjian" and replaces each value with the
            // resolved local file path before insertion. The grid's table needs an EditType column
            // for this Select.
            DataView view = dgvProperty.DataSource as DataView;
            DataRow[] rows = view.Table.Select("EditType='lingjian'");
            if (rows.Length == 0)
            {
                return true;
            }

            // The base version does no file lookup: the first such row only needs a non-empty
            // value.
            if (BIMConfig.IsFenraDexBaseVersion)
            {
                if (rows[0][SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue].ToString().Length == 0)
                {
                    BIMHelper.ShowMessage("未找到签名图片，请先设置签名！");
                    return false;
                }
                return true;
            }

            if (!view.Table.Columns.Contains("lingjian"))
            {
                BIMHelper.ShowMessage("模板缺少零件定义列！");
                return false;
            }

            // Each row's "lingjian" column names the part, which is resolved against the current
            // task node and must exist on disk. The first failing row stops the check with a
            // message naming that property.
            BIMFile bimFile = new BIMFile("cad");
            foreach (DataRow row in rows)
            {
                string lingjian = row["lingjian"].ToString();
                string propertyName = row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyName].ToString();
                if (string.IsNullOrEmpty(lingjian))
                {
                    BIMHelper.ShowMessage("属性[" + propertyName + "]未设置零件！");
                    return false;
                }

                string error = null;
                string lingjianPath = BIMHelper.GetBlockLingjianPath(bimFile, lingjian, mAutoCADKit.CurrentNode, out error);
                if (!string.IsNullOrEmpty(error))
                {
                    BIMHelper.ShowMessage("属性[" + propertyName + "]：" + error + "！");
                    return false;
                }
                if (string.IsNullOrEmpty(lingjianPath))
                {
                    BIMHelper.ShowMessage("属性[" + propertyName + "]未找到零件文件！");
                    return false;
                }
                if (!File.Exists(lingjianPath))
                {
                    BIMHelper.ShowMessage("属性[" + propertyName + "]的零件文件[" + lingjianPath + "]不存在！");
                    return false;
                }
                row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue] = lingjianPath;
            }
            return true;
        }

        private string BlocksParentDir
        {
            get
            {
                // The folder is per organisation, user and project, and is created on every
                // access.
                string dir = Path.Combine(BIMHelper.DesignDirectory, string.Format(@"{0}\{1}\{2}\InsertBlock",
                    WebService.s_Orguid, WebService.s_UserName, WebService.s_Proj_id));
                FileService.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Stores the property values of the last successful insert. btnInsert_Click writes it and
        /// LoadLastInsertBlockInfos reads it when a template loads.
        /// </summary>
        private string LatestInsertBlockInfoFile
        {
            get
            {
                return Path.Combine(BlocksParentDir, "LatestInsertBlockInfo.xml");
            }
        }

        /// <summary>
        /// Brings the hidden dialog back after a cancelled or failed insert.
        /// </summary>
        private void ShowForm()
        {
            Show();
            Activate();
        }

        /// <summary>
        /// Shared click handler of all insert buttons. The sender selects the placement mode in
        /// GetInsertPoints and sets the continuous and replace flags. Validation comes first, then
        /// the project save, template download, document and position checks, history save, hiding,
        /// point gathering and InsertBlocks.
        /// </summary>
        private void btnInsert_Click(object sender, EventArgs e)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            if (m_currTemplateRow == null)
            {
                return;
            }

            // EndEdit commits the cell currently being edited into the bound row before anything
            // is validated or saved.
            dgvProperty.EndEdit();
            bool result = CheckInput();
            if (!result)
            {
                return;
            }

            // Project values are saved before the insert, so they are kept even if the download or
            // insertion fails later.
            SaveProjBlockInfo();
            // The file URL is checked before the scale is parsed, so a template without a file is
            // reported first.
            string templateFile = m_currTemplateRow["fileUrl"].ToString();
            if (string.IsNullOrEmpty(templateFile))
            {
                BIMHelper.ShowMessage("模板文件不存在！");
                return;
            }

            // The scale is parsed again here because the value CheckInput parsed is local to that
            // method.
            double scale = 0;
            string scaleText = cboScaleDenominator.Text.Trim();
            if (!double.TryParse(scaleText, out scale))
            {
                BIMHelper.ShowMessage("比例必须为数字！");
                return;
            }

            int rotation = 0;
            string rotationText = cboRotation.Text.Trim();
            // Rotation must be an integer here even though CheckInput accepted any number.
            if (!int.TryParse(rotationText, out rotation))
            {
                BIMHelper.ShowMessage("旋转角度必须为整数！");
                return;
            }

            string extents = m_currTemplateRow["extents"].ToString();
            if (string.IsNullOrEmpty(extents) && sender == btnInsertCenter)
            {
                BIMHelper.ShowMessage("模板未定义图框范围！");
                return;
            }

            // The checks run in order: tips for empty fields, part files, then at least one ticked
            // box in the prefixed group. The first failure stops the insert.
            if (!CheckPropertyValues(dgvProperty, m_dsDefaultValue, SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN, SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue))
            {
                return;
            }
            if (!CheckLingjianFiles())
            {
                return;
            }
            if (!CheckTemplatePropertyCheckRequired(dgvProperty, m_dsDefaultValue))
            {
                return;
            }

            // A vertical template rotated by 90 is inserted at 270 instead.
            if (rotation == 90 && m_currTemplateRow["direction"].ToString() == "V")
            {
                rotation = 270;
            }
            double rotatePI = BIMHelper.GetRotatePI(rotation);
            try
            {
                string error = null;
                string tempFile = null;
                // blockName comes from the template row and is passed with the downloaded file to
                // InsertBlocks.
                string blockName = m_currTemplateRow["blockName"].ToString();
                string guid = Guid.NewGuid().ToString();
                BIMFile bimFile = new BIMFile("cad");
                // The progress display is disposed when the download ends, whether it succeeded or
                // not.
                using (Progress progress = new Progress(bimFile.DownloadStep, "正在下载图框模板..."))
                {
                    string extension = ".dwg";
                    // Each download gets a new GUID file name in the temp directory, so repeated
                    // inserts never collide with a file still in use.
                    tempFile = Path.Combine(BIMHelper.TempDirectory, string.Format("{0}{1}", guid, extension));
                    result = bimFile.DownloadCadTemplate(progress, templateFile, tempFile, ref error);
                }
                if (!result)
                {
                    BIMHelper.ShowMessage("下载图框模板失败：" + error);
                    return;
                }
                // A download reported as successful without the file on disk returns without a
                // message.
                if (!File.Exists(tempFile))
                {
                    return;
                }

                // The target drawing is checked only after the download, and every insert and
                // selection call below addresses it by name.
                if (!mAutoCADKit.IsDocumentOpen(mCurrDwgName))
                {
                    BIMHelper.ShowMessage(string.Format("图纸[{0}]未打开！", Path.GetFileName(mCurrDwgName)));
                    return;
                }
                if (!CadUtility.CheckBlockInsertPosition())
                {
                    return;
                }

                try
                {
                    // The history is saved before the insert, and a failure here is only logged so
                    // it cannot block the insert.
                    SaveDrawingHistorys();
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
                // The dialog is hidden so the user can pick points or entities in the drawing.
                // Every early return after this point must call ShowForm, or the dialog stays
                // invisible.
                this.Hide();

                double width = 0;
                double height = 0;
                List<string> texts = null;
                // The scale text is kept in the static field, and OnLoad selects it in the scale
                // combo the next time the dialog opens.
                LatestTemplateID = cboScaleDenominator.Text.Trim();
                // Only btnInsertMulti sets the continuous flag, and only btnReplace sets the
                // replace flag.
                bool isContinuous = sender == btnInsertMulti;
                bool isReplace = sender == btnReplace;
                List<long> replaceEntityIds = new List<long>();
                // Pick-text returns no points and only fills DrawingName, yet it still reaches
                // InsertBlocks below with an empty list.
                List<double[]> points = GetInsertPoints(sender, extents, scale, ref texts, ref width, ref height, ref replaceEntityIds);
                // In replace mode the old frames are removed only after the user confirms, and
                // before the new ones are inserted at their points.
                if (isReplace)
                {
                    if (points.Count == 0)
                    {
                        ShowForm();
                        return;
                    }
                    DialogResult answer = BIMHelper.ShowQuestion(this, "确定替换选中的图框吗？", MessageBoxButtons.OKCancel);
                    if (answer == DialogResult.Cancel)
                    {
                        ShowForm();
                        return;
                    }
                    DwgHelper.RemoveEntities(mCurrDwgName, replaceEntityIds);
                }

                // InsertBlocks receives the full property set, the per-point texts and the frame
                // size. In replace mode the points are those BlockHelper found for the removed
                // frames.
                result = mAutoCADKit.InsertBlocks(mCurrDwgName, tempFile, blockName, txtDesigner.Text, scale, rotatePI,
                    m_dsInsertBlockInfos, points, texts, isContinuous, width, height, isReplace);
                if (result)
                {
                    try
                    {
                        // The values are written as the next dialog's last-insert defaults and the
                        // history is saved again. Failures are ignored because the insert has
                        // already succeeded.
                        m_dsInsertBlockInfos.WriteXml(LatestInsertBlockInfoFile, XmlWriteMode.IgnoreSchema);
                        SaveDrawingHistorys();
                    }
                    catch
                    {
                    }
                    // The completion message is shown only for replace mode.
                    if (isReplace && points.Count > 0)
                    {
                        BIMHelper.ShowMessage(this, "图框替换完成！");
                    }
                    // On success the dialog closes with OK. On failure it reappears with the
                    // current values kept.
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    ShowForm();
                }
            }
            catch (Exception ex)
            {
                // After an exception the dialog may still be hidden. It is only marked as
                // cancelled here.
                DialogResult = DialogResult.Cancel;
                Log.Write(ex);
                BIMHelper.ShowMessage("插入图框出错：" + ex.Message);
            }
        }

        /// <summary>
        /// This handler is static and reads everything it needs from the grid's parent Tag, which
        /// LoadTemplate sets.
        /// </summary>
        private static void dgvProperty_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // dgv_CellBeginEdit was attached by InitNewEditBlockGrid before this handler and
            // therefore runs first. Both can cancel the edit of an uneditable row.
            DataGridView grid = sender as DataGridView;
            if (grid.Parent.Tag == null)
            {
                return;
            }

            // Rows that cannot be edited cancel editing. Editable rows may get the project picker
            // overlay.
            DataRowView row = grid.Rows[e.RowIndex].DataBoundItem as DataRowView;
            if (!IsPropertyEditable(row.Row))
            {
                e.Cancel = true;
            }
            else
            {
                ShowProjectEditor(grid, e);
            }
        }

        private void cboScaleDenominator_TextChanged(object sender, EventArgs e)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }

            double scale = 0;
            if (m_dsInsertBlockInfos == null)
            {
                return;
            }
            // Non-numeric text, such as a partly typed value, leaves the Scale property unchanged.
            if (double.TryParse(cboScaleDenominator.Text.Trim(), out scale))
            {
                DataRow[] rows = m_dsInsertBlockInfos.Tables[0].Select("enPropertyName='Scale'");
                foreach (DataRow row in rows)
                {
                    // Every Scale property is stored as "1:<scale>", so 100 becomes "1:100".
                    row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue] = string.Format("1:{0}", scale);
                }
            }
        }

        /// <summary>
        /// Handles the project-name combobox when a cell edit ends. It reads the info path and
        /// property set from the parent Tag slots 0 and 1.
        /// </summary>
        private static void dgvProperty_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }

            DataGridView grid = sender as DataGridView;
            try
            {
                if (grid.Parent.Tag == null)
                {
                    return;
                }

                object[] tag = grid.Parent.Tag as object[];
                string blockinfopath = tag[0].ToString();
                DataSet dsPropertys = tag[1] as DataSet;
                // When the combobox exists, this is the project-name row, because
                // ShowProjectEditor creates the combobox only for that property.
                DataRowView row = grid.Rows[e.RowIndex].DataBoundItem as DataRowView;
                // The project combobox only exists while a project-name cell is being edited. When
                // the user changes it, the new name is written back and that project's saved
                // values are loaded.
                Control[] projControls = grid.Controls.Find("cboProjNames", false);
                if (projControls.Length > 0 && row.Row.Table.Columns.Contains(SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue)
                    && row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue].ToString() != projControls[0].Text)
                {
                    row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue] = projControls[0].Text;
                    // If no "<name>.xml" exists for the chosen project, only the name changes.
                    loadProjBlockInfo(projControls[0].Text, blockinfopath, dsPropertys);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                // All overlay editors are removed from the grid when editing ends, even after an
                // error.
                grid.Controls.Clear();
            }
        }

        /// <summary>
        /// 项目名称属性显示项目选择控件
        /// </summary>
        private static void ShowProjectEditor(DataGridView dgvProperty, DataGridViewCellCancelEventArgs e)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            try
            {
                // Projects cannot be picked while working in a project file. The Tag check covers
                // grids on which LoadTemplate has not run.
                if (BIMHelper.IsCurrProjectFile)
                {
                    return;
                }
                if (dgvProperty.Parent.Tag == null)
                {
                    return;
                }

                // Reads the Tag slots set by LoadTemplate: info path, defaults, template row and
                // reload callback.
                object[] tag = dgvProperty.Parent.Tag as object[];
                string blockinfopath = tag[0].ToString();
                DataSet dsDefaultValue = tag[2] as DataSet;
                DataRow templateRow = tag[3] as DataRow;
                LoadTemplateHandler loadTemplate = tag[4] as LoadTemplateHandler;
                string templateID = templateRow["templateID"].ToString();
                DataRowView row = dgvProperty.Rows[e.RowIndex].DataBoundItem as DataRowView;
                if (!row.Row.Table.Columns.Contains(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN))
                {
                    return;
                }
                // Properties with their own edit type are handled by dgv_CellBeginEdit. A project
                // name without a dictionary ID falls through to this picker.
                if (ExistEditType(row, dsDefaultValue, SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN))
                {
                    return;
                }

                string propertyEN = row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN].ToString();
                if (!propertyEN.Equals(SYNEVAN.FenraDex.Consts.PropertyName.Prj_Name, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // The overlay covers the cell's display rectangle. dgv_Scroll moves only controls
                // whose Tag holds cell args, and neither this button nor the combobox sets one.
                Rectangle rect = dgvProperty.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                string projectDicDataID = BIMHelper.ProjectDicDataID;
                // With a project dictionary configured, a "..." button opens a project list. The
                // chosen project's IDs overwrite the global session values and the template
                // reloads for that project.
                if (!string.IsNullOrEmpty(projectDicDataID))
                {
                    Button btnSelect = new Button();
                    btnSelect.Text = "...";
                    btnSelect.Name = "btnSelectProj";
                    btnSelect.Width = 40;
                    btnSelect.Height = rect.Size.Height;
                    // The 40-pixel button is right-aligned in the cell, so a cell at x 200 with
                    // width 300 puts it at x 460.
                    btnSelect.Location = new Point(rect.Location.X + rect.Width - btnSelect.Width, rect.Location.Y);
                    btnSelect.Click += (ss, ee) =>
                    {
                        using (FrmDicGridView frm = new FrmDicGridView())
                        {
                            frm.SetPrjValues = true;
                            frm.DataID = projectDicDataID;
                            frm.Text = "选择项目";
                            frm.Size = dgvProperty.FindForm().Size;
                            if (frm.ShowDialog() != DialogResult.OK)
                            {
                                return;
                            }

                            DataRow selectedRow = frm.GetSelectedRow();
                            if (selectedRow == null)
                            {
                                return;
                            }
                            // Both "proj_id" and "prj_id" are accepted, with proj_id checked
                            // first. "pluginid" overrides "plugin_id" when both are present.
                            if (selectedRow.Table.Columns.Contains("proj_id"))
                            {
                                WebService.s_Proj_id = selectedRow["proj_id"].ToString();
                            }
                            else if (selectedRow.Table.Columns.Contains("prj_id"))
                            {
                                WebService.s_Proj_id = selectedRow["prj_id"].ToString();
                            }
                            if (selectedRow.Table.Columns.Contains("sub_proj_id"))
                            {
                                WebService.s_sub_proj_id = selectedRow["sub_proj_id"].ToString();
                            }
                            if (selectedRow.Table.Columns.Contains("plugin_id"))
                            {
                                WebService.s_Plugin_id = selectedRow["plugin_id"].ToString();
                            }
                            if (selectedRow.Table.Columns.Contains("pluginid"))
                            {
                                WebService.s_Plugin_id = selectedRow["pluginid"].ToString();
                            }
                            if (selectedRow.Table.Columns.Contains("proj_author"))
                            {
                                WebService.s_Proj_author = selectedRow["proj_author"].ToString();
                            }
                            // When this dialog supplied the callback, LoadCadTemplateByNode runs
                            // again and clears and refetches all caches for the new project.
                            if (loadTemplate != null)
                            {
                                loadTemplate(templateID, WebService.s_Proj_id);
                            }
                        }
                    };
                    dgvProperty.Controls.Add(btnSelect);
                }
                else if (Directory.Exists(blockinfopath))
                {
                    // Without a project dictionary, the combobox lists the saved project files in
                    // the folder by name. projfile.txt is not an XML file, so it is never listed.
                    string[] files = Directory.GetFiles(blockinfopath, "*.xml");
                    if (files.Length > 0)
                    {
                        ComboBox cboProjNames = new ComboBox();
                        cboProjNames.Name = "cboProjNames";
                        // The combobox starts with the cell's current text, so ending the edit
                        // without a change does not reload anything.
                        cboProjNames.Text = row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue].ToString();
                        foreach (string file in files)
                        {
                            cboProjNames.Items.Add(Path.GetFileNameWithoutExtension(file));
                        }
                        cboProjNames.Location = new Point(rect.Location.X, rect.Location.Y + 1);
                        cboProjNames.Size = rect.Size;
                        dgvProperty.Controls.Add(cboProjNames);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Copies a saved project's value, user code and user name into matching property rows by
        /// English name. It returns quietly when the file is missing or has no tables, while a
        /// malformed file throws to the caller.
        /// </summary>
        public static void loadProjBlockInfo(string projname, string blockinfopath, DataSet dsPropertys)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            if (BIMHelper.IsCurrProjectFile)
            {
                return;
            }

            // The project's saved values come from "<projname>.xml". The project name row itself
            // is skipped so it is not overwritten with the saved copy.
            string projFile = Path.Combine(blockinfopath, projname + ".xml");
            if (!File.Exists(projFile))
            {
                return;
            }

            DataSet ds = new DataSet();
            ds.ReadXml(projFile);
            if (ds.Tables.Count == 0)
            {
                return;
            }

            // Only these three columns are copied. Required flags, sort order and other definition
            // fields stay as the template set them.
            List<string> columns = new List<string>()
            {
                SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue,
                CadUtility.c_UserCodeAttriTag,
                "username"
            };
            foreach (DataRow projRow in ds.Tables[0].Rows)
            {
                string propertyEN = projRow[SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN].ToString();
                if (propertyEN.Equals(SYNEVAN.FenraDex.Consts.PropertyName.Prj_Name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                DataRow[] rows = dsPropertys.Tables[0].Select(
                    string.Format(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + "='{0}'", propertyEN));
                // If an English name repeats in the current set, one saved row updates every
                // matching row.
                foreach (DataRow row in rows)
                {
                    foreach (string column in columns)
                    {
                        // Only columns present on both sides are copied, so files saved from other
                        // template versions still load.
                        if (projRow.Table.Columns.Contains(column) && row.Table.Columns.Contains(column))
                        {
                            row[column] = projRow[column];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 按项目名称保存图块属性
        /// </summary>
        private void SaveProjBlockInfo()
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            if (BIMHelper.IsCurrProjectFile)
            {
                return;
            }

            // Nothing is saved when the template has no project-name property.
            DataRow[] rows = m_dsInsertBlockInfos.Tables[0].Select(
                string.Format(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + "='{0}'", SYNEVAN.FenraDex.Consts.PropertyName.Prj_Name));
            if (rows.Length == 0)
            {
                return;
            }

            string projName = rows[0][SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue].ToString();
            if (!string.IsNullOrEmpty(projName))
            {
                if (!Directory.Exists(mBlockinfoPath))
                {
                    Directory.CreateDirectory(mBlockinfoPath);
                }
                // The current property set is saved under the project name and that name is
                // recorded as the last project, so LoadTemplate can restore it next time.
                string projFile = Path.Combine(mBlockinfoPath, projName + ".xml");
                m_dsInsertBlockInfos.WriteXml(projFile);
            }
            // projfile.txt is rewritten whenever a project-name property exists, even with an
            // empty name. LoadTemplate then reads that name back.
            string projFilePath = Path.Combine(mBlockinfoPath, "projfile.txt");
            File.WriteAllText(projFilePath, projName);
        }

        /// <summary>
        /// Prepares a property grid for overlay editing: single selection, the five generic
        /// handlers, the Tag array and the shared cell formatting. A non-null dsDrawings switches
        /// the handlers to a layout where each column is a property with "_code" and "_name" sign
        /// columns.
        /// </summary>
        public static void InitNewEditBlockGrid(DataGridView dgv, DataSet dsDefaultValue, int catalogid, string cnField,
            string enField, string valueField, string signField1, string signField2, DataSet dsDrawings)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            if (dgv == null || dsDefaultValue == null)
            {
                return;
            }

            dgv.MultiSelect = false;
            // Detach-then-attach keeps exactly one subscription per handler across repeated
            // template loads.
            dgv.CellEndEdit -= new DataGridViewCellEventHandler(dgv_CellEndEdit);
            dgv.CellBeginEdit -= new DataGridViewCellCancelEventHandler(dgv_CellBeginEdit);
            dgv.CellFormatting -= new DataGridViewCellFormattingEventHandler(dgv_CellFormatting);
            dgv.CellValidating -= new DataGridViewCellValidatingEventHandler(dgv_CellValidating);
            dgv.Scroll -= new ScrollEventHandler(dgv_Scroll);
            dgv.CellEndEdit += new DataGridViewCellEventHandler(dgv_CellEndEdit);
            dgv.CellBeginEdit += new DataGridViewCellCancelEventHandler(dgv_CellBeginEdit);
            dgv.CellFormatting += new DataGridViewCellFormattingEventHandler(dgv_CellFormatting);
            dgv.CellValidating += new DataGridViewCellValidatingEventHandler(dgv_CellValidating);
            dgv.Scroll += new ScrollEventHandler(dgv_Scroll);
            // This grid tag is a positional contract. 0 is the defaults, 1 the catalog ID, 2 to 4
            // the name, English-name and value fields, 5 and 6 the sign fields, and 7 the drawings
            // set. The static handlers index into it.
            dgv.Tag = new object[] { dsDefaultValue, catalogid, cnField, enField, valueField, signField1, signField2, dsDrawings };
            BIMHelper.InitDataGridCellFormatting(dgv);
        }

        private static void dgv_Scroll(object sender, ScrollEventArgs e)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }

            DataGridView grid = sender as DataGridView;
            foreach (Control control in grid.Controls)
            {
                // Overlay editors carry their cell's event args in Tag, so on scroll they can be
                // moved back over their cell.
                if (control.Tag is DataGridViewCellCancelEventArgs)
                {
                    DataGridViewCellCancelEventArgs cellArgs = control.Tag as DataGridViewCellCancelEventArgs;
                    Rectangle rect = grid.GetCellDisplayRectangle(cellArgs.ColumnIndex, cellArgs.RowIndex, true);
                    // Only DateTimePicker and Button overlays are moved, pickers to the cell's
                    // left edge and buttons to its right. Other tagged overlays keep their
                    // position.
                    if (control is DateTimePicker)
                    {
                        control.Location = new Point(rect.Location.X, rect.Location.Y);
                    }
                    else if (control is Button)
                    {
                        control.Location = new Point(rect.Location.X + rect.Width - control.Width, rect.Location.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the typed text to SyncCellValue without forcing, so batch rows change only when
        /// the text differs from the stored value. The handler never cancels validation.
        /// </summary>
        private static void dgv_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            SyncCellValue(grid, e.FormattedValue, e.RowIndex, e.ColumnIndex, false);
        }

        /// <summary>
        /// 将单元格的值同步到其它批量设置的行
        /// </summary>
        private static void SyncCellValue(DataGridView grid, object value, int rowIndex, int columnIndex, bool force)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            try
            {
                DataGridViewColumn column = grid.Columns[columnIndex];
                // File-name columns are never propagated to the other batch rows.
                if (string.IsNullOrEmpty(column.DataPropertyName) || mInsertBlockIgnorePropertyNames.Contains(column.DataPropertyName.ToLower()))
                {
                    return;
                }

                DataGridViewRow gridRow = grid.Rows[rowIndex];
                DataRowView row = gridRow.DataBoundItem as DataRowView;
                if (row == null)
                {
                    return;
                }
                // Grids without an IsBatch column never copy values to other rows.
                if (!row.Row.Table.Columns.Contains("IsBatch"))
                {
                    return;
                }
                // Unless forced, the value is propagated only when it really changed. Picker
                // callbacks force it because they have already written the row.
                if (!force && row[column.DataPropertyName].ToString() == (value == null ? "" : value.ToString()))
                {
                    return;
                }

                object[] tag = grid.Tag as object[];
                string signField1 = tag[5] as string;
                string signField2 = tag[6] as string;
                DataSet dsDrawings = tag[7] as DataSet;
                // In drawing-list mode, sign columns are derived per property as "<property>_code"
                // and "<property>_name".
                if (dsDrawings != null)
                {
                    signField1 = column.DataPropertyName + "_code";
                    signField2 = column.DataPropertyName + "_name";
                }

                // The edited row is written first, so the copies below read the new value back
                // from it.
                row[column.DataPropertyName] = value;
                // Every other row flagged IsBatch receives the same value and sign fields. Each
                // row is then accepted so the bulk copy is not marked as an edit.
                foreach (DataGridViewRow otherGridRow in grid.Rows)
                {
                    if (otherGridRow == gridRow)
                    {
                        continue;
                    }
                    DataRowView otherRow = otherGridRow.DataBoundItem as DataRowView;
                    if (Convert.ToBoolean(otherRow["IsBatch"]))
                    {
                        otherRow[column.DataPropertyName] = row[column.DataPropertyName];
                        // Sign columns are copied only where the target table has them.
                        if (otherRow.Row.Table.Columns.Contains(signField1))
                        {
                            otherRow[signField1] = row[signField1];
                        }
                        if (otherRow.Row.Table.Columns.Contains(signField2))
                        {
                            otherRow[signField2] = row[signField2];
                        }
                        otherRow.Row.AcceptChanges();
                    }
                }
                row.Row.AcceptChanges();
                // RefreshEdit redraws the cell being edited from the updated row.
                grid.RefreshEdit();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Removes every overlay editor once a cell edit ends. The overlays have already written
        /// their values through their own events.
        /// </summary>
        private static void dgv_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            grid.Controls.Clear();
        }

        /// <summary>
        /// Greys out rows whose own flags make them uneditable, and whole columns whose definition,
        /// found by the column's data property name, is uneditable. Columns without a matching
        /// definition stay unchanged.
        /// </summary>
        private static void dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }

            DataGridView grid = sender as DataGridView;
            DataGridViewRow gridRow = grid.Rows[e.RowIndex];
            DataGridViewColumn column = grid.Columns[e.ColumnIndex];
            if (gridRow != null && gridRow.DataBoundItem is DataRowView)
            {
                DataRowView row = gridRow.DataBoundItem as DataRowView;
                if (!IsPropertyEditable(row.Row))
                {
                    gridRow.DefaultCellStyle.ForeColor = Color.DarkGray;
                }
            }
            if (column != null)
            {
                object[] tag = grid.Tag as object[];
                DataSet dsDefaultValue = tag[0] as DataSet;
                DataRow[] rows = dsDefaultValue.Tables[0].Select(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + "='" + column.DataPropertyName + "'");
                if (rows.Length == 0)
                {
                    return;
                }
                if (!IsPropertyEditable(rows[0]))
                {
                    column.DefaultCellStyle.ForeColor = Color.DarkGray;
                    column.HeaderCell.Style.ForeColor = Color.DarkGray;
                }
            }
        }

        /// <summary>
        /// Returns the first row with the given English name, or null for an empty name or no
        /// match.
        /// </summary>
        private static DataRow FindPropertyRow(DataTable table, string propertyEN)
        {
            if (string.IsNullOrEmpty(propertyEN))
            {
                return null;
            }
            DataRow[] rows = table.Select(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + "='" + propertyEN + "'");
            return rows.Length == 0 ? null : rows[0];
        }

        /// <summary>
        /// Writes a property value and, for user-type properties, the sign value plus the linked
        /// user and date rows.
        /// </summary>
        private static void SetPropertyValue(string propertyEN, string isuser, string valueField, string signField1, string signField2,
            DataRow row, string value, string signValue)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }

            row[valueField] = value;
            // User-type values also carry a sign value. Linked user rows get the same sign value,
            // and the linked date is set to today, or cleared when the value is empty.
            if (isuser != "1")
            {
                return;
            }

            // signField1 must exist on the row's table, while signField2 is written only where
            // present.
            row[signField1] = signValue;
            if (row.Table.Columns.Contains(signField2))
            {
                row[signField2] = signValue;
            }

            string linkUserProperty = null;
            string linkDateProperty = null;
            CadUtility.GetUserLinkProperty(propertyEN, out linkUserProperty, out linkDateProperty);
            DataRow userRow = FindPropertyRow(row.Table, linkUserProperty);
            if (userRow != null)
            {
                userRow[signField1] = signValue;
                if (row.Table.Columns.Contains(signField2))
                {
                    userRow[signField2] = signValue;
                }
            }
            DataRow dateRow = FindPropertyRow(row.Table, linkDateProperty);
            if (dateRow != null)
            {
                dateRow[valueField] = string.IsNullOrEmpty(value) ? string.Empty : DateTime.Now.ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// Returns false in design mode, for rows whose ReadOnly value is the text of true, for
        /// DisableEdit "1", and for user fields under PDF signing with user text in the CAD
        /// drawing. Rows lacking all these columns are editable.
        /// </summary>
        private static bool IsPropertyEditable(DataRow row)
        {
            if (BIMHelper.IsDesignMode)
            {
                return false;
            }

            // User fields are locked when PDF signing places the user text in the CAD drawing.
            if (row.Table.Columns.Contains("IsUser") && row["IsUser"].ToString() == "1")
            {
                if (BIMHelper.IsPdfSignType && BIMHelper.IsPdfSignUserTextInCad)
                {
                    return false;
                }
            }
            if (row.Table.Columns.Contains("ReadOnly") && row["ReadOnly"].ToString() == bool.TrueString)
            {
                return false;
            }
            if (row.Table.Columns.Contains("DisableEdit") && row["DisableEdit"].ToString() == "1")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 数字出图时按任务信息补充属性值
        /// </summary>
        private static void FillDigitalPlotValues(AutoCADKit cadKit, DataGridView dgv, int rowIndex, string enField, string valueField,
            string signField1, string signField2, DataRow row, string propertyEN, string templateID)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            // Only a TaskName edit triggers the fill.
            if (!string.Equals(propertyEN, "TaskName", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // rowIndex + 1 includes the TaskName row itself in the lookup parameters.
            DataSet dsTaskInfo = GetDigitalPlotTaskInfo(dgv, rowIndex + 1, enField, valueField);
            if (dsTaskInfo == null || dsTaskInfo.Tables[0].Rows.Count == 0)
            {
                return;
            }
            string taskID = dsTaskInfo.Tables[0].Rows[0]["TaskID"].ToString();
            if (string.IsNullOrEmpty(taskID))
            {
                return;
            }

            DataSet dsDrawingInfo = DataUtility.GetDigitalPlotDrawingInfo(Convert.ToInt32(taskID), cadKit.MenuID, templateID);
            if (dsDrawingInfo == null || dsDrawingInfo.Tables[0].Rows.Count == 0)
            {
                return;
            }

            foreach (DataRow infoRow in dsDrawingInfo.Tables[0].Rows)
            {
                // Each info row's "field" names the English property it fills.
                DataRow[] rows = row.Table.Select(enField + "='" + infoRow["field"]?.ToString() + "'");
                // Plot info fills only empty values, so entries the user has typed are kept.
                if (rows.Length > 0 && rows[0][valueField].ToString().Length == 0)
                {
                    rows[0][valueField] = infoRow["fieldValue"];
                    // The target table must have an IsUser column. User rows also take the code
                    // and name from the info row.
                    if (rows[0]["IsUser"].ToString() == "1")
                    {
                        rows[0][signField1] = infoRow["userCode"];
                        rows[0][signField2] = infoRow["userName"];
                    }
                }
            }
        }

        /// <summary>
        /// Only the first row's columns are used. Empty strings are passed as null.
        /// </summary>
        private static void AddDataSetParameters(ParameterBuilder pb, DataSet ds)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                return;
            }

            // Column names become parameter names, so a TaskID column holding 12 adds TaskID = 12.
            foreach (DataColumn column in ds.Tables[0].Columns)
            {
                string value = ds.Tables[0].Rows[0][column.ColumnName].ToString();
                pb.AddParameter(column.ColumnName, string.IsNullOrEmpty(value) ? null : value);
            }
        }

        /// <summary>
        /// Builds one parameter per grid row for the first rowCount rows in display order. With
        /// rowCount 0 no query runs and null is returned.
        /// </summary>
        private static DataSet GetDigitalPlotTaskInfo(DataGridView dgv, int rowCount, string enField, string valueField)
        {
            if (BIMHelper.IsDesignMode)
            {
                return null;
            }

            DataSet result = null;
            ParameterBuilder pb = new ParameterBuilder();
            // Each preceding row contributes one parameter named by its English name, with its
            // value. The row being edited is excluded by the caller's count.
            for (int i = 0; i < rowCount; i++)
            {
                DataRowView row = dgv.Rows[i].DataBoundItem as DataRowView;
                pb.AddParameter(row[enField].ToString(), row[valueField]);
            }
            if (pb.Parameters.Count > 0)
            {
                result = DataUtility.GetDigitalPlotTaskInfo(pb);
            }
            return result;
        }

        /// <summary>
        /// Picks an overlay editor from the definition's EditType: checkbox, int or float number
        /// box, date or datetime picker, or, when dictionary columns exist, a combobox or a pick
        /// button. Other types, and properties without a definition, keep the grid's own text
        /// editor.
        /// </summary>
        private static void dgv_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            try
            {
                DataGridView dgv = sender as DataGridView;
                object[] gridTag = dgv.Tag as object[];
                DataSet dsDefaultValue = gridTag[0] as DataSet;
                // The unboxing cast needs the int catalog ID stored by InitNewEditBlockGrid.
                int catalogID = (int)gridTag[1];
                string cnField = gridTag[2] as string;
                string enField = gridTag[3] as string;
                string valueField = gridTag[4] as string;
                string signField1 = gridTag[5] as string;
                string signField2 = gridTag[6] as string;
                DataSet dsDrawings = gridTag[7] as DataSet;
                // When the parent Tag is null, the template row and CAD kit are null and digital
                // plot filling is skipped.
                object[] parentTag = dgv.Parent.Tag as object[];
                DataRow templateRow = parentTag == null ? null : parentTag[3] as DataRow;
                AutoCADKit cadKit = parentTag == null ? null : parentTag[5] as AutoCADKit;
                string templateID = templateRow == null ? null : templateRow["templateID"].ToString();
                DataRowView dr = dgv.Rows[e.RowIndex].DataBoundItem as DataRowView;
                // Both the grid row and its definition must be editable. Properties with no
                // definition fall back to plain text editing.
                if (!IsPropertyEditable(dr.Row))
                {
                    e.Cancel = true;
                    return;
                }

                DataGridViewColumn column = dgv.Columns[e.ColumnIndex];
                // Without cnField and enField, the column header and the column's data property
                // name are used as the property's names.
                string propertyCN = string.IsNullOrEmpty(cnField) ? column.HeaderText : dr[cnField].ToString();
                string propertyEN = string.IsNullOrEmpty(enField) ? column.DataPropertyName : dr[enField].ToString();
                DataRow[] defineRows = dsDefaultValue.Tables[0].Select(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + "='" + propertyEN + "'");
                if (defineRows.Length == 0)
                {
                    return;
                }

                DataRow defineRow = defineRows[0];
                if (!IsPropertyEditable(defineRow))
                {
                    e.Cancel = true;
                    return;
                }
                if (dsDrawings != null)
                {
                    valueField = propertyEN;
                    signField1 = propertyEN + "_code";
                    signField2 = propertyEN + "_name";
                }

                Rectangle rect = dgv.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                string isuser = dr.Row.Table.Columns.Contains("IsUser") ? dr["IsUser"].ToString() : null;
                string editype = defineRow.Table.Columns.Contains("EditType") ? defineRow["EditType"].ToString().ToLower() : null;
                if (dsDrawings != null)
                {
                    valueField = propertyEN;
                    signField1 = propertyEN + "_code";
                    signField2 = propertyEN + "_name";
                    // In drawing-list mode, a property is user-type exactly when the drawings
                    // table has its "_code" column.
                    isuser = dsDrawings.Tables[0].Columns.Contains(signField1) ? "1" : null;
                }

                if (editype == "checkbox")
                {
                    CheckBox cbx = new CheckBox();
                    cbx.AutoSize = true;
                    cbx.Location = new Point(rect.Location.X + dgv.DefaultCellStyle.Padding.Left, rect.Location.Y + dgv.DefaultCellStyle.Padding.Top);
                    // A checkbox value is stored as "√" when ticked and null when cleared.
                    // CheckTemplatePropertyCheckRequired looks for the same mark.
                    cbx.Checked = dr[valueField].ToString() == "√";
                    cbx.Text = cbx.Checked ? "是" : "否";
                    cbx.CheckedChanged += (s2, e2) =>
                    {
                        // Unticking stores null, so CheckPropertysNullable and the tip check treat
                        // the property as empty.
                        dr[valueField] = cbx.Checked ? "√" : null;
                    };
                    dgv.Controls.Add(cbx);
                }
                else if (editype == "int" || editype == "float")
                {
                    NumericUpDown nud = new NumericUpDown();
                    nud.Location = new Point(rect.Location.X, rect.Location.Y);
                    nud.Width = rect.Width;
                    // The range defaults to the full int range. A "min-max" ValueRange such as
                    // "1-99" narrows it. A negative bound cannot be written in this form because
                    // of the '-' split.
                    nud.Minimum = int.MinValue;
                    nud.Maximum = int.MaxValue;
                    nud.Tag = e;
                    string valueRange = defineRow.Table.Columns.Contains("ValueRange") ? defineRow["ValueRange"].ToString().Replace(" ", "") : null;
                    if (!string.IsNullOrEmpty(valueRange))
                    {
                        string[] limits = valueRange.Split('-');
                        nud.Minimum = Convert.ToInt32(limits[0]);
                        nud.Maximum = Convert.ToInt32(limits[1]);
                    }
                    if (editype == "int")
                    {
                        nud.DecimalPlaces = 0;
                    }
                    else
                    {
                        nud.DecimalPlaces = 2;
                    }
                    // If the stored value lies outside the range, assigning Value throws. The
                    // outer catch logs it and no editor is added.
                    if (dr[valueField].ToString() != "")
                    {
                        if (editype == "int")
                        {
                            nud.Value = Convert.ToInt32(dr[valueField]);
                        }
                        else
                        {
                            nud.Value = Convert.ToDecimal(dr[valueField]);
                        }
                    }
                    nud.ValueChanged += (s2, e2) =>
                    {
                        if (editype == "int")
                        {
                            // Int editors store an Int32 and float editors a Double.
                            dr[valueField] = Convert.ToInt32(nud.Value);
                        }
                        else
                        {
                            dr[valueField] = Convert.ToDouble(nud.Value);
                        }
                        // The forced sync copies the new value to batch rows. Accepting the row
                        // afterwards keeps the change from being marked as an edit.
                        SyncCellValue(dgv, dr[valueField], e.RowIndex, e.ColumnIndex, true);
                        dr.Row.AcceptChanges();
                        dgv.RefreshEdit();
                    };
                    dgv.Controls.Add(nud);
                }
                else if (editype == "date" || editype == "datetime")
                {
                    DateTimePicker dtp = new DateTimePicker();
                    dtp.Location = new Point(rect.Location.X, rect.Location.Y);
                    dtp.Width = rect.Width;
                    dtp.Format = DateTimePickerFormat.Custom;
                    dtp.Tag = e;
                    if (editype == "date")
                    {
                        dtp.CustomFormat = "yyyy-MM-dd";
                    }
                    else
                    {
                        dtp.CustomFormat = "yyyy-MM-dd HH:mm:ss";
                    }
                    if (dr[valueField].ToString() != "")
                    {
                        // Convert.ToDateTime parses the stored text with the current culture.
                        dtp.Value = Convert.ToDateTime(dr[valueField]);
                    }
                    dtp.ValueChanged += (s2, e2) =>
                    {
                        // The date is stored as text in the picker's own format, so date and
                        // datetime fields stay consistent.
                        dr[valueField] = Convert.ToDateTime(dtp.Value).ToString(dtp.CustomFormat);
                        SyncCellValue(dgv, dr[valueField], e.RowIndex, e.ColumnIndex, true);
                        dr.Row.AcceptChanges();
                        dgv.RefreshEdit();
                    };
                    dgv.Controls.Add(dtp);
                }
                else if (defineRow.Table.Columns.Contains("DicDataID") && defineRow.Table.Columns.Contains("DicValueMember")
                    && defineRow.Table.Columns.Contains("DicDisplayMember"))
                {
                    ParameterBuilder dicParams = new ParameterBuilder();
                    if (cadKit != null && cadKit.IsDigitalPlot)
                    {
                        // In digital plot mode, the dictionary query is filtered by the task found
                        // from the rows above.
                        DataSet dsTaskInfo = GetDigitalPlotTaskInfo(dgv, e.RowIndex, enField, valueField);
                        AddDataSetParameters(dicParams, dsTaskInfo);
                    }
                    else
                    {
                        // Outside digital plot mode, dictionaries are queried by project, catalog
                        // and the property's display name.
                        dicParams.AddParameter("proj_id", WebService.s_Proj_id);
                        dicParams.AddParameter("catalogid", catalogID);
                        dicParams.AddParameter("propertyName", propertyCN);
                    }

                    string dicDataID = defineRow["DicDataID"].ToString();
                    string dicValueMember = defineRow["DicValueMember"].ToString();
                    string dicDisplayMember = defineRow["DicDisplayMember"].ToString();
                    // If any of the three dictionary settings is empty, the plain text editor
                    // stays.
                    if (string.IsNullOrEmpty(dicDataID))
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(dicValueMember))
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(dicDisplayMember))
                    {
                        return;
                    }

                    string dicDataFilter = defineRow.Table.Columns.Contains("DicDataFilter") ? defineRow["DicDataFilter"].ToString() : null;
                    // Filter placeholders of the form "@name" are bound to the current values of
                    // the other properties with that name.
                    if (!string.IsNullOrEmpty(dicDataFilter) && dicDataFilter.Contains("@"))
                    {
                        // Each row whose English name appears after an "@" in the filter adds a
                        // parameter of that name, and empty values are sent as null.
                        foreach (DataRow row in dr.Row.Table.Rows)
                        {
                            string name = row[enField].ToString();
                            string value = row[valueField].ToString();
                            if (dicDataFilter.IndexOf("@" + name, StringComparison.OrdinalIgnoreCase) > 0)
                            {
                                dicParams.AddParameter(name, string.IsNullOrEmpty(value) ? null : value);
                            }
                        }
                    }

                    if (editype == "combobox")
                    {
                        ComboBox cbx = new ComboBox();
                        cbx.DropDownStyle = ComboBoxStyle.DropDownList;
                        DataColumnModel columnModel = new DataColumnModel();
                        columnModel.DicDataID = dicDataID;
                        columnModel.DicValueMember = dicValueMember;
                        columnModel.DicDisplayMember = dicDisplayMember;
                        // The dictionary is loaded once when editing starts. The combobox is a
                        // drop-down list, so only dictionary entries can be chosen.
                        DataSet dsDic = DataService.OpenDicDataView(columnModel, dicDataFilter, dicParams, true);
                        cbx.DataSource = dsDic.Tables[0].DefaultView;
                        // Matching and display both use the display member. ApplyDicSelection
                        // decides which member is actually stored.
                        cbx.ValueMember = dicDisplayMember;
                        cbx.DisplayMember = dicDisplayMember;
                        cbx.Location = new Point(rect.Location.X, rect.Location.Y);
                        cbx.Width = rect.Width;
                        cbx.Tag = e;
                        cbx.SelectedIndexChanged += (s2, e2) =>
                        {
                            DataRowView selectedItem = cbx.SelectedItem as DataRowView;
                            if (selectedItem == null)
                            {
                                return;
                            }
                            ApplyDicSelection(dgv, selectedItem.Row, propertyEN, isuser, valueField, signField1, signField2,
                                dicDisplayMember, dicValueMember, dr, e, dicDataFilter);
                            if (cadKit != null)
                            {
                                FillDigitalPlotValues(cadKit, dgv, e.RowIndex, enField, valueField, signField1, signField2, dr.Row, propertyEN, templateID);
                            }
                        };
                        dgv.Controls.Add(cbx);
                        // The selection is set after the handler is attached, so the current value
                        // is reapplied and synced. An unmatched value gives -1, meaning no
                        // selection.
                        cbx.SelectedIndex = FindRowIndex(dsDic, dicDisplayMember, dr[valueField].ToString());
                    }
                    else
                    {
                        // Shared by both pick controls. The dictionary form receives the filter
                        // and the parameters collected above.
                        EventHandler doButtonClick = (ss, ee) =>
                        {
                            if (BIMHelper.IsDesignMode)
                            {
                                return;
                            }
                            try
                            {
                                using (FrmDicGridView frm = new FrmDicGridView())
                                {
                                    // SetPrjValues is false here, unlike in the project picker.
                                    frm.SetPrjValues = false;
                                    frm.DataID = dicDataID;
                                    frm.DataFilter = dicDataFilter;
                                    frm.Text = "选择" + propertyCN;
                                    frm.GlobalParams = dicParams.GlobalParams;
                                    if (frm.ShowDialog() == DialogResult.OK)
                                    {
                                        DataRow selectedRow = frm.GetSelectedRow();
                                        ApplyDicSelection(dgv, selectedRow, propertyEN, isuser, valueField, signField1, signField2,
                                            dicDisplayMember, dicValueMember, dr, e, dicDataFilter);
                                        if (cadKit != null)
                                        {
                                            FillDigitalPlotValues(cadKit, dgv, e.RowIndex, enField, valueField, signField1, signField2, dr.Row, propertyEN, templateID);
                                        }
                                        // The ButtonEdit is updated to show the newly written
                                        // value. The plain button shows no value.
                                        if (ss is ButtonEdit)
                                        {
                                            ButtonEdit buttonEdit = ss as ButtonEdit;
                                            buttonEdit.EditValue = dr[valueField].ToString();
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Write(ex);
                            }
                        };

                        // User-type fields use a ButtonEdit that shows the chosen name. Other
                        // fields get a small "选择" button at the cell's right edge.
                        if (isuser == "1")
                        {
                            ButtonEdit buttonEdit = new ButtonEdit();
                            buttonEdit.Properties.Buttons[0].Kind = ButtonPredefines.Glyph;
                            buttonEdit.Properties.Buttons[0].Caption = "选择";
                            buttonEdit.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
                            buttonEdit.Location = new Point(rect.Location.X, rect.Location.Y);
                            buttonEdit.Width = rect.Width;
                            buttonEdit.Height = rect.Size.Height;
                            buttonEdit.EditValue = dr[valueField].ToString();
                            buttonEdit.Tag = e;
                            buttonEdit.ButtonClick += (s2, e2) => doButtonClick(s2, e2);
                            dgv.Controls.Add(buttonEdit);
                        }
                        else
                        {
                            Button btnSelect = new Button();
                            btnSelect.Text = "选择";
                            btnSelect.Width = 40;
                            btnSelect.Height = rect.Size.Height;
                            btnSelect.Tag = e;
                            btnSelect.Location = new Point(rect.Location.X + rect.Width - btnSelect.Width, rect.Location.Y);
                            btnSelect.Click += (s3, e3) => doButtonClick(s3, e3);
                            dgv.Controls.Add(btnSelect);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Compares the column text exactly and case-sensitively.
        /// </summary>
        private static int FindRowIndex(DataSet ds, string columnName, string value)
        {
            int index = -1;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if (row[columnName].ToString() == value)
                {
                    // Returns the first matching row index, or -1 if none match.
                    index = ds.Tables[0].Rows.IndexOf(row);
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// 将字典选择结果写入属性
        /// </summary>
        private static void ApplyDicSelection(DataGridView dgv, DataRow selectedRow, string propertyEN, string isuser, string valueField,
            string signField1, string signField2, string displayMember, string valueMember, DataRowView dr,
            DataGridViewCellCancelEventArgs e, string dicDataFilter)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }

            // A null selection clears both the value and the sign.
            if (selectedRow == null)
            {
                SetPropertyValue(propertyEN, isuser, valueField, signField1, signField2, dr.Row, string.Empty, string.Empty);
            }
            else
            {
                // User fields store the display text as the value and the value member as the
                // sign. Other fields store the value member.
                if (isuser == "1")
                {
                    SetPropertyValue(propertyEN, isuser, valueField, signField1, signField2, dr.Row,
                        selectedRow[displayMember].ToString(), selectedRow[valueMember].ToString());
                }
                else
                {
                    SetPropertyValue(propertyEN, isuser, valueField, signField1, signField2, dr.Row,
                        selectedRow[valueMember].ToString(), string.Empty);
                }

                // When the edited property is the project name, each row whose English name is
                // also a column of the chosen dictionary row is filled from it, and user rows also
                // need a "<name>_code" column. For example, columns "designer" and "designer_code"
                // fill the user row "designer" with the name and the code. For other properties
                // the loop does nothing.
                if (dr.Row.Table.Columns.Contains(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN))
                {
                    string currPropertyEN = dr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN].ToString();
                    foreach (DataRow row in dr.Row.Table.Rows)
                    {
                        if (!string.Equals(currPropertyEN, SYNEVAN.FenraDex.Consts.PropertyName.Prj_Name, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        if (row.Table.Columns.Contains("IsUser") && row["IsUser"].ToString() == "1")
                        {
                            string rowPropertyEN = row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN].ToString();
                            string codeColumn = rowPropertyEN + "_code";
                            if (selectedRow.Table.Columns.Contains(rowPropertyEN) && selectedRow.Table.Columns.Contains(codeColumn))
                            {
                                // These calls use the edited cell's value and sign field names for
                                // each target row.
                                SetPropertyValue(rowPropertyEN, "1", valueField, signField1, signField2, row,
                                    selectedRow[rowPropertyEN].ToString(), selectedRow[codeColumn].ToString());
                            }
                        }
                        else
                        {
                            string rowPropertyEN = row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN].ToString();
                            if (selectedRow.Table.Columns.Contains(rowPropertyEN))
                            {
                                SetPropertyValue(rowPropertyEN, "0", valueField, signField1, signField2, row,
                                    selectedRow[rowPropertyEN].ToString(), string.Empty);
                            }
                        }
                    }
                }
            }

            // Runs for every branch, including a cleared selection.
            SyncCellValue(dgv, dr[valueField], e.RowIndex, e.ColumnIndex, true);
            dr.Row.AcceptChanges();
            dgv.RefreshEdit();
        }

        /// <summary>
        /// The bound rows need the name, value and Required columns, and Required must be the text
        /// "1". A null grid passes, while design mode fails.
        /// </summary>
        public static bool CheckPropertysNullable(DataGridView dgv)
        {
            if (BIMHelper.IsDesignMode)
            {
                return false;
            }
            if (dgv == null)
            {
                return true;
            }

            for (int i = 0; i < dgv.RowCount; i++)
            {
                DataRowView row = dgv.Rows[i].DataBoundItem as DataRowView;
                string propertyName = row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyName].ToString();
                string propertyValue = row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue].ToString();
                // A required property with an empty value blocks the insert. Only the first such
                // property is reported.
                if (string.IsNullOrEmpty(propertyValue) && row["Required"].ToString() == "1")
                {
                    BIMHelper.ShowMessage(string.Format("[{0}]不能为空！", propertyName));
                    dgv.Focus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// With no prefix configured, or no definitions matching it, the check passes.
        /// </summary>
        public static bool CheckTemplatePropertyCheckRequired(DataGridView dgv, DataSet dsDefaultValue)
        {
            if (dgv == null || dsDefaultValue == null)
            {
                return true;
            }

            string prefix = BIMConfig.TemplatePropertyCheckRequiredPrefix;
            if (string.IsNullOrEmpty(prefix))
            {
                return true;
            }

            // All properties whose English name starts with the configured prefix form one group,
            // and at least one of them must be ticked.
            DataRow[] defineRows = dsDefaultValue.Tables[0].Select(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + " like '" + prefix + "%'");
            if (defineRows.Length == 0)
            {
                return true;
            }

            int checkedCount = 0;
            List<string> propertyNames = new List<string>();
            foreach (DataGridViewRow gridRow in dgv.Rows)
            {
                DataRowView row = gridRow.DataBoundItem as DataRowView;
                foreach (DataRow defineRow in defineRows)
                {
                    if (row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN].ToString().Equals(
                        defineRow[SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN].ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        propertyNames.Add(row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyName].ToString());
                        if (row[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue].ToString() == "√")
                        {
                            checkedCount++;
                        }
                    }
                }
            }

            // For example, three prefixed properties that are all unticked give one message
            // listing the three names.
            if (propertyNames.Count > 0 && checkedCount == 0)
            {
                BIMHelper.ShowMessage("[" + DataUtility.Join(propertyNames) + "]至少需要勾选一项！");
                dgv.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collects the tips of empty properties and blocks when there is at least one. Without a
        /// Tips column the check passes.
        /// </summary>
        public static bool CheckPropertyValues(DataGridView dgv, DataSet dsDefaultValue, string enField, string valueField)
        {
            if (dgv == null || dsDefaultValue == null)
            {
                return true;
            }
            if (!dsDefaultValue.Tables[0].Columns.Contains("Tips"))
            {
                return true;
            }

            StringBuilder sb = new StringBuilder();
            foreach (DataGridViewRow gridRow in dgv.Rows)
            {
                DataRowView row = gridRow.DataBoundItem as DataRowView;
                string propertyEN = row[enField].ToString();
                string propertyValue = row[valueField].ToString();
                // Properties that have a value are skipped before the definition lookup, and a
                // definition with an empty tip never blocks.
                if (!string.IsNullOrEmpty(propertyValue))
                {
                    continue;
                }

                DataRow[] defineRows = dsDefaultValue.Tables[0].Select(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + "='" + propertyEN + "'");
                if (defineRows.Length == 0)
                {
                    continue;
                }
                string tips = defineRows[0]["Tips"].ToString();
                if (!string.IsNullOrEmpty(tips))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("\r\n");
                    }
                    sb.Append(tips);
                }
            }

            if (sb.Length > 0)
            {
                BIMHelper.ShowMessage(sb.ToString());
            }
            // Every empty property with a tip is collected into one message, and any tip blocks
            // the insert.
            return sb.Length == 0;
        }

        /// <summary>
        /// Returns true when a definition exists and the defaults have an EditType column, whatever
        /// the EditType value is, even empty. The exception is a project name whose DicDataID is
        /// empty, which returns false so ShowProjectEditor offers its own picker.
        /// </summary>
        public static bool ExistEditType(DataRowView currRow, DataSet dsDefaultValue, string enField)
        {
            if (BIMHelper.IsDesignMode)
            {
                return false;
            }
            if (currRow == null || dsDefaultValue == null)
            {
                return false;
            }
            if (!dsDefaultValue.Tables[0].Columns.Contains("EditType"))
            {
                return false;
            }

            string propertyEN = currRow[enField].ToString();
            DataRow[] rows = dsDefaultValue.Tables[0].Select(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + "='" + propertyEN + "'");
            if (rows.Length == 0)
            {
                return false;
            }
            if (propertyEN.Equals(SYNEVAN.FenraDex.Consts.PropertyName.Prj_Name, StringComparison.OrdinalIgnoreCase)
                && dsDefaultValue.Tables[0].Columns.Contains("DicDataID")
                && rows[0]["DicDataID"].ToString().Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read from configuration on every access.
        /// </summary>
        public bool IsShowInsertBlockHistorys
        {
            get
            {
                string value = BIMConfig.GetBIMValue(SYNEVAN.FenraDex.Consts.ConfigKey.IsShowInsertBlockHistorys);
                return value == BIMConfig.STRING_YES;
            }
        }

        /// <summary>
        /// Shows or hides the history row and resizes the config panel to fit it. With the history
        /// panel at Y 125 and height 39, the height becomes 172, and the grid below fills the freed
        /// space.
        /// </summary>
        void InitDrawingHistorys()
        {
            if (DesignMode) return;
            if (IsShowInsertBlockHistorys)
            {
                tpDrawingHistorys.Visible = true;
                // The config panel height is adjusted to end 8 pixels below whichever row is last
                // visible.
                tpConfig.Height = tpDrawingHistorys.Location.Y + tpDrawingHistorys.Height + 8;
            }
            else
            {
                tpDrawingHistorys.Visible = false;
                tpConfig.Height = cboScaleDenominator.Location.Y + cboScaleDenominator.Height + 8;
            }
        }

        string GetDrawingHistorysFilePath(string templateID)
        {
            // One history file per user and project folder is shared by all templates; the
            // template ID is not used in the path.
            return Path.Combine(BlocksParentDir, "drawings.xml");
        }

        /// <summary>
        /// 加载最近操作历史
        /// </summary>
        DataSet LoadDrawingHistorys()
        {
            // An unreadable drawings.xml counts as no history, and a fresh table with the expected
            // columns is built.
            string filepath = GetDrawingHistorysFilePath(mtNodePath);
            DataSet result = null;
            if (File.Exists(filepath))
            {
                try
                {
                    result = new DataSet();
                    result.ReadXml(filepath);

                }
                catch (Exception)
                {
                    result = null;
                }
            }
            if (result == null)
            {
                result = new DataSet();
                result.Tables.Add(new DataTable());
                result.Tables[0].Columns.Add(SYNEVAN.FenraDex.Consts.Field.GUID, typeof(string));
                result.Tables[0].Columns.Add("drawingname", typeof(string));
                result.Tables[0].Columns.Add("DrawingCreateTime", typeof(string));
                result.Tables[0].Columns.Add("text", typeof(string));
                result.Tables[0].Columns.Add("number", typeof(string));
                result.Tables[0].Columns.Add("name", typeof(string));
                result.Tables[0].Columns.Add("proj_id", typeof(string));
                result.Tables[0].Columns.Add("SubProjName", typeof(string));
                result.Tables[0].Columns.Add("proj_name", typeof(string));
                result.Tables[0].Columns.Add("project_code", typeof(string));
                result.Tables[0].Columns.Add("fileID", typeof(string));
                result.Tables[0].Columns.Add("filepath", typeof(string));
                result.Tables[0].Columns.Add("DrawingBlockName", typeof(string));
            }
            else
            {
                foreach (DataRow dr in result.Tables[0].Rows)
                {
                    FillDrawingHistorys(dr);
                }
            }
            // The table name is set so the saved and reloaded XML use a consistent table name.
            result.Tables[0].TableName = CadApp.c_BlockTableName;
            // DrawingCreateTime is a string column, so "newest first" follows the text ordering of
            // DateTime.ToString in the current culture.
            result.Tables[0].DefaultView.Sort = "DrawingCreateTime desc";
            return result;
        }

        void LoadDrawingHistorysSets()
        {
            if (DesignMode) return;
            if (!IsShowInsertBlockHistorys)
            {
                return;
            }

            DataSet ds = LoadDrawingHistorys();
            if (ds.Tables[0].DefaultView.Count > 0)
            {
                // A blank first row is added only when history exists. Its DrawingCreateTime of
                // DateTime.MaxValue sorts it to the top under the descending sort, so it stays
                // first and acts as "no history selected".
                DataRow newRow = ds.Tables[0].NewRow();
                newRow["DrawingCreateTime"] = DateTime.MaxValue.ToString();
                ds.Tables[0].Rows.InsertAt(newRow, 0);
            }
            // The handler is detached while the data source is rebound, because binding changes
            // the selection. Reapplying a history entry during binding would overwrite the freshly
            // loaded values.
            cboDrawingConfigList.SelectedIndexChanged -= new EventHandler(cboDrawingConfigList_SelectedIndexChanged);
            cboDrawingConfigList.DataSource = ds.Tables[0].DefaultView;
            cboDrawingConfigList.ValueMember = SYNEVAN.FenraDex.Consts.Field.GUID;
            // The combo shows the save time, not the DrawingBlockName built by
            // FillDrawingHistorys.
            cboDrawingConfigList.DisplayMember = "DrawingCreateTime";
            cboDrawingConfigList.SelectedIndexChanged += new EventHandler(cboDrawingConfigList_SelectedIndexChanged);
        }

        void cboDrawingConfigList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (BIMHelper.IsDesignMode) return;
            DataRowView row = cboDrawingConfigList.SelectedItem as DataRowView;
            if (row != null)
            {
                // Only rows read from drawings.xml carry a GUID. The placeholder row inserted by
                // LoadDrawingHistorysSets has none, so it takes the else branch.
                if (row[SYNEVAN.FenraDex.Consts.Field.GUID].ToString().Length > 0)
                {
                    string linghjianPath = GetDrawingHistorysFilePath(mtNodePath);
                    string blockInfoPath = Path.GetDirectoryName(linghjianPath);
                    string path = Path.Combine(blockInfoPath, row[SYNEVAN.FenraDex.Consts.Field.GUID].ToString() + ".xml");
                    DataSet ds = new DataSet();
                    ds.ReadXml(path);
                    // The drawingID is read from the entry's saved property set, so "A-0007" gives
                    // serial 7 and numbering continues at 8.
                    string drawingID = GetDrawingNameCode(ds, "drawingID");
                    // A history entry continues numbering one past the serial stored in that
                    // entry's saved drawingID, not one past the drawing's maximum.
                    m_iStartingSerialNumber = GetSerialNumber(drawingID) + 1;
                    // true copies every property, including empty ones, and then recomputes the
                    // serial-based values.
                    LoadProperties(ds, true);
                }
                else
                {
                    // The blank top entry, whose GUID is empty, restores the values captured right
                    // after the template loaded and continues from the drawing's current maximum
                    // plus one.
                    m_iStartingSerialNumber = mCurrSerialNumber + 1;
                    LoadProperties(m_dsInitInsertBlockInfos, true);
                }
            }
        }

        /// <summary>
        /// Looks a value up in the current property set by English name, returning null when it is
        /// absent.
        /// </summary>
        private string GetPropertyValue(string propertyEN)
        {
            return GetDrawingNameCode(m_dsInsertBlockInfos, propertyEN);
        }

        /// <summary>
        /// Returns the value of the first row whose English name matches, or null.
        /// </summary>
        private string GetDrawingNameCode(DataSet ds, string drawingName)
        {
            DataRow[] rows = ds.Tables[0].Select(
                string.Format(SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + "='{0}'", drawingName));
            return rows.Length == 0 ? null : rows[0][SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue].ToString();
        }

        private void FillDrawingHistorys(DataRow dr)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            string text = dr["text"].ToString();
            string number = dr["number"].ToString();
            if (string.Equals(text, number, StringComparison.OrdinalIgnoreCase))
            {
                // The display text is prefixed with the row's 1-based position, giving for example
                // "3:TitleSub" when text equals number, or "3:No-TitleSub" otherwise. Positions
                // are computed at load time, so they shift as old rows are pruned.
                dr["DrawingBlockName"] = string.Format("{0}:{1}{2}", dr.Table.Rows.IndexOf(dr) + 1, dr["text"], dr["SubProjName"]);
            }
            else
            {
                dr["DrawingBlockName"] = string.Format("{0}:{1}-{2}{3}", new object[]{
                            dr.Table.Rows.IndexOf(dr) + 1,
                            dr["number"],
                            dr["text"],
                            dr["SubProjName"]});
            }
        }

        private void SaveDrawingHistorys()
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            if (!IsShowInsertBlockHistorys)
            {
                return;
            }

            string filepath = GetDrawingHistorysFilePath(mtNodePath);
            string blockInfoPath = Path.GetDirectoryName(filepath);
            DataSet ds = LoadDrawingHistorys();

            // Each save appends one row describing the insert and writes the full property set
            // next to it. btnInsert_Click calls this before and after a successful InsertBlocks,
            // so one successful insert adds two entries.
            DataRow newDrawingrow = ds.Tables[0].NewRow();
            newDrawingrow[SYNEVAN.FenraDex.Consts.Field.GUID] = Guid.NewGuid().ToString();
            newDrawingrow["drawingname"] = mtNodePath;
            newDrawingrow["DrawingCreateTime"] = DateTime.Now.ToString();
            // m_currTemplateRow must be set, which btnInsert_Click ensures by returning early when
            // it is null.
            newDrawingrow["text"] = m_currTemplateRow["templateName"].ToString();
            newDrawingrow["number"] = GetPropertyValue("DrawingCode");
            newDrawingrow["name"] = GetPropertyValue("DrawingName");
            newDrawingrow["proj_id"] = WebService.s_Proj_id;
            newDrawingrow["SubProjName"]=GetPropertyValue("SubProjName");
            newDrawingrow["proj_name"] = GetPropertyValue("prj_name");
            newDrawingrow["project_code"] = GetPropertyValue("project_code");
            newDrawingrow["fileID"] = mAutoCADKit.FileID;
            newDrawingrow["filepath"] = mCurrDwgName;
            // The display name is built before the row is added, so IndexOf returns -1 and the
            // prefix is 0. The next load renumbers it.
            FillDrawingHistorys(newDrawingrow);
            ds.Tables[0].Rows.Add(newDrawingrow);

            List<DataRow> deleteDrawingrows = new List<DataRow>();
            // Keeps only the 10 newest rows. Rows are appended in save order, so the lowest
            // indices are the oldest. With 12 rows, indices 0 and 1 are removed.
            if (ds.Tables[0].Rows.Count > 10)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count - 10; i++)
                {
                    deleteDrawingrows.Add(ds.Tables[0].Rows[i]);
                }
            }
            foreach (var deleteDrawingrow in deleteDrawingrows)
            {
                // Each history row has a companion "<GUID>.xml" holding its full property set. It
                // is deleted together with the row so no orphan files pile up.
                string deleteFilePath = Path.Combine(blockInfoPath, deleteDrawingrow[SYNEVAN.FenraDex.Consts.Field.GUID].ToString() + ".xml");
                if (File.Exists(deleteFilePath))
                {
                    FileService.DeleteFile(deleteFilePath);
                }
                deleteDrawingrow.Delete();
            }


            // AcceptChanges makes the deleted rows leave the table before it is written. Without
            // it, DataSet.WriteXml with IgnoreSchema would still write rows that are only marked
            // as deleted.
            ds.Tables[0].AcceptChanges();
            ds.Tables[0].DataSet.WriteXml(filepath, XmlWriteMode.IgnoreSchema);
            // The full property set is saved under the new row's GUID.
            // cboDrawingConfigList_SelectedIndexChanged reads that file back by the same name.
            string savePath = Path.Combine(blockInfoPath, newDrawingrow[SYNEVAN.FenraDex.Consts.Field.GUID].ToString() + ".xml");
            m_dsInsertBlockInfos.WriteXml(savePath, XmlWriteMode.IgnoreSchema);

        }


        #region 读取连续出图的图纸流水设置
        private int GetSerialNumber(string drawingName)
        {
            // An empty or null drawing ID counts as serial 0, so the first frame in an empty
            // drawing continues from 0.
            if (string.IsNullOrEmpty(drawingName))
            {
                return 0;
            }

            // Takes the text after the last '_' and then after the last '-', so "A_B-0012" yields
            // "0012". Leading zeros are trimmed before parsing, giving 12.
            string[] nameNos = drawingName.Split('_');
            nameNos = nameNos[nameNos.Length - 1].Split('-');
            int result;
            // An all-zero tail such as "000" trims to an empty string and fails to parse. In that
            // case, and for any other non-numeric tail, the current serial number is returned
            // instead of 0.
            if (int.TryParse(nameNos[nameNos.Length - 1].TrimStart('0'), out result))
            {
                return result;
            }
            else
            {
                return mCurrSerialNumber;
            }
        }

        /// <summary>
        /// 读取当前图纸中已有的图号, 取最大的图纸序号
        /// </summary>
        public void CheckAndNewBlockSerialNumber()
        {
            // Scans the drawing's frames for their drawingID values. Like
            // LoadCustomPropertyValues, it runs only when custom property values are enabled and a
            // task node is current.
            if (BIMHelper.IsDesignMode)
            {
                return;
            }

            if (!BIMConfig.IsUseCustomPropertyValues || mAutoCADKit.CurrentNode == null)
            {
                return;
            }

            int iSerialNumber = 0;
            try
            {
                using (new Progress("读取图号中..."))
                {
                    DataSet dsDrawingInfo = null;
                    DataSet dsXzsignImgInfo = null;
                    // A project directory is passed only when the project tab is shown.
                    string reProjectPath = BIMHelper.ShowProjectTab?BIMDesignPanel.Instance.PrjNameDirectory:null;
                    // Reads the frame properties of the drawing at its path. The signature data it
                    // also returns is not used here.
                    CadUtility.GetDwgProperty(true, mCurrDwgName, reProjectPath, false,BIMHelper.SignLayer,null, out dsDrawingInfo, out dsXzsignImgInfo);
                    if (dsDrawingInfo != null && dsDrawingInfo.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow row in dsDrawingInfo.Tables[0].Rows)
                        {
                            // For example, frames "X-0003" and "X-0010" leave the maximum at 10.
                            string drawingID = row["drawingID"].ToString();
                            // Keeps the largest serial found across every frame in the drawing.
                            // mCurrDrawingID ends up holding the last row read, not necessarily
                            // the one with the largest serial.
                            iSerialNumber = Math.Max(GetSerialNumber(drawingID), iSerialNumber);
                            mCurrDrawingID = drawingID;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            // Both the current and the starting serial number are reset together. If reading
            // fails, both fall back to 0.
            mCurrSerialNumber = iSerialNumber;
            m_iStartingSerialNumber = iSerialNumber;
        }


        /// <summary>
        /// 把历史图块属性值加载到当前图块属性
        /// </summary>
        private void LoadProperties(DataSet dsInsertBlockInfos, bool isLoadHistoryInfos)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }

            if (dsInsertBlockInfos == null)
            {
                return;
            }

            try
            {
                // For a plain reload, the kept names are the two file-name properties plus the
                // trimmed, lower-cased names from InsertBlockKeepPropertyNames, so " DrawingCode,
                // Serial" adds "drawingcode" and "serial".
                List<string> propertyNames = new List<string>();
                if (!isLoadHistoryInfos)
                {
                    propertyNames.Add(SYNEVAN.FenraDex.Consts.PropertyName.Filename);
                    propertyNames.Add(SYNEVAN.FenraDex.Consts.PropertyName.Filename2);
                    string configNames = BIMConfig.GetBIMValue(SYNEVAN.FenraDex.Consts.ConfigKey.InsertBlockKeepPropertyNames);
                    if (!string.IsNullOrEmpty(configNames))
                    {
                        foreach (string configName in configNames.Split(','))
                        {
                            string name = configName.Trim().ToLower();
                            if (!propertyNames.Contains(name))
                            {
                                propertyNames.Add(name);
                            }
                        }
                    }
                }

                if (dsInsertBlockInfos.Tables.Count > 0)
                {
                    // Iterates the current template's rows and looks each one up in the source
                    // set. Properties the source lacks are left untouched.
                    foreach (DataRow findr in m_dsInsertBlockInfos.Tables[0].Rows)
                    {
                        string drawingValue = findr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue].ToString();
                        string drawingName = findr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN].ToString().ToLower();
                        // && binds tighter than ||. History loads copy every property. A plain
                        // reload copies only the kept names, and only into rows that are empty or
                        // whose value contains the template path.
                        if (isLoadHistoryInfos || (string.IsNullOrEmpty(drawingValue) || drawingValue.Contains(mtNodePath)) && propertyNames.Contains(drawingName))
                        {
                            DataRow[] findeds = dsInsertBlockInfos.Tables[0].Select(
                                SYNEVAN.FenraDex.Consts.PropertyName.PropertyEN + "='" + drawingName + "'");
                            if (findeds.Length > 0)
                            {
                                UpdateInsertBlockPropertyValue(findeds[0], findr, isLoadHistoryInfos);
                            }
                        }
                    }

                    // After copying values, the serial-number properties are recomputed, so a
                    // reused history entry never repeats its old drawing number.
                    LoadCustomPropertyValues(m_dsInsertBlockInfos, mtNodePath);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// The source row must have the value and user-code columns. MapType is copied only when
        /// both sides have that column.
        /// </summary>
        private static void UpdateInsertBlockPropertyValue(DataRow seldr, DataRow findr, bool isForce)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            // With isForce the source overwrites even when empty, which clears fields. Without it,
            // only non-empty source values replace existing ones.
            if (isForce || seldr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue].ToString().Length > 0)
            {
                findr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue] = seldr[SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue];
            }
            if (isForce || seldr[CadUtility.c_UserCodeAttriTag].ToString().Length > 0)
            {
                findr[CadUtility.c_UserCodeAttriTag] = seldr[CadUtility.c_UserCodeAttriTag];
            }
            if (seldr.Table.Columns.Contains(SYNEVAN.FenraDex.Consts.PropertyName.MapType) && findr.Table.Columns.Contains(SYNEVAN.FenraDex.Consts.PropertyName.MapType)
                                            && (isForce || seldr[SYNEVAN.FenraDex.Consts.PropertyName.MapType].ToString().Length > 0))
            {
                findr[SYNEVAN.FenraDex.Consts.PropertyName.MapType] = seldr[SYNEVAN.FenraDex.Consts.PropertyName.MapType];
            }
        }

        /// <summary>
        /// 如果配置了连续出图模式, 则增加对应的图纸序号值
        /// </summary>
        private void LoadCustomPropertyValues(DataSet dsInsertBlockInfos, string templateID)
        {
            if (BIMHelper.IsDesignMode)
            {
                return;
            }
            try
            {
                // Continuous-numbering rules apply only when custom property values are enabled
                // and a task node is current. Otherwise the loaded values stay as they are.
                if (!BIMConfig.IsUseCustomPropertyValues || mAutoCADKit.CurrentNode == null)
                {
                    return;
                }

                int actNameID, actUrlID;
                // The task's name and URL IDs, the file ID, the starting serial and the template
                // ID select the custom values.
                BIMHelper.GetTaskId(mAutoCADKit.CurrentNode, out actNameID, out actUrlID);
                // Server-provided custom values take priority. The local increment of the Serial
                // property or continuous drawing number is used only when the server returns none.
                DataTable dt = DataUtility.GetDrawingCustomPropertyValues(actNameID, actUrlID, mAutoCADKit.FileID, m_iStartingSerialNumber, templateID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each returned row names its target in "propertyName" and is
                        // force-copied, so empty server values clear fields.
                        DataRow[] rows = dsInsertBlockInfos.Tables[0].Select(
                        string.Format("enPropertyName='{0}'", dr["propertyName"]?.ToString()));
                        if (rows.Length == 0)
                        {
                            continue;
                        }
                        UpdateInsertBlockPropertyValue(dr, rows[0], true);
                    }
                }
                else if (!string.IsNullOrEmpty(mCurrDrawingID))
                {
                    DataRow[] serialdrs = dsInsertBlockInfos.Tables[0].Select("enPropertyName='Serial'");
                    if (serialdrs.Length > 0)
                    {
                        // With a known drawing ID, only the Serial property is set, derived from
                        // the ID of the last frame read.
                        serialdrs[0]["enValue"] = CadUtility.IncreaseContinuousDrawingNo(mCurrDrawingID);
                    }
                }
                else
                {
                    // Without server values or a drawing ID, the helper advances the set's own
                    // continuous number.
                    CadUtility.IncreaseContinuousDrawingNo(dsInsertBlockInfos);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stores the CAD kit and drawing path and points the block info folder at "MarkTemplates"
        /// under the temp directory. Templates load later in OnLoad.
        /// </summary>
        public FrmInsertBlock(AutoCADKit kit, string dwgFilePath)
        {
            InitializeComponent();
            mAutoCADKit = kit;
            mCurrDwgName = dwgFilePath;
            mBlockinfoPath = Path.Combine(BIMHelper.TempDirectory, "MarkTemplates");
        }

        /// <summary>
        /// Lays out the template tree docked left, the property group filling the rest with the
        /// config panel above the grid, and the insert buttons in a bottom panel. The center,
        /// by-text and cancel buttons are created hidden, and every insert button is wired to
        /// btnInsert_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmInsertBlock));
            this.panelMain = new System.Windows.Forms.Panel();
            this.grpProperty = new System.Windows.Forms.GroupBox();
            this.dgvProperty = new System.Windows.Forms.DataGridView();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tpConfig = new System.Windows.Forms.Panel();
            this.tpDrawingHistorys = new System.Windows.Forms.Panel();
            this.cboDrawingConfigList = new System.Windows.Forms.ComboBox();
            this.lblDrawingHistorys = new System.Windows.Forms.Label();
            this.txtSRej = new System.Windows.Forms.TextBox();
            this.txtTmplateNumber = new System.Windows.Forms.TextBox();
            this.txtTmplateName = new System.Windows.Forms.TextBox();
            this.txtDesigner = new System.Windows.Forms.TextBox();
            this.lblTmplateNumber = new System.Windows.Forms.Label();
            this.lblDesigner = new System.Windows.Forms.Label();
            this.lblSRej = new System.Windows.Forms.Label();
            this.lblTmplateName = new System.Windows.Forms.Label();
            this.cboRotation = new System.Windows.Forms.ComboBox();
            this.lblRotation = new System.Windows.Forms.Label();
            this.cboScaleDenominator = new System.Windows.Forms.ComboBox();
            this.lblScale = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnInsertByText = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.btnInsertCenter = new System.Windows.Forms.Button();
            this.tvCadTemplate = new System.Windows.Forms.TreeView();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.btnReplace = new System.Windows.Forms.Button();
            this.btnInsertMulti = new System.Windows.Forms.Button();
            this.btnPickText = new System.Windows.Forms.Button();
            this.chkSaveTmp = new System.Windows.Forms.CheckBox();
            this.lblInsertMode = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnPickPoint = new System.Windows.Forms.Button();
            this.panelMain.SuspendLayout();
            this.grpProperty.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvProperty)).BeginInit();
            this.tpConfig.SuspendLayout();
            this.tpDrawingHistorys.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.grpProperty);
            this.panelMain.Controls.Add(this.btnCancel);
            this.panelMain.Controls.Add(this.btnInsertByText);
            this.panelMain.Controls.Add(this.splitter1);
            this.panelMain.Controls.Add(this.btnInsertCenter);
            this.panelMain.Controls.Add(this.tvCadTemplate);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panelMain.Location = new System.Drawing.Point(4, 4);
            this.panelMain.Margin = new System.Windows.Forms.Padding(4);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(1021, 685);
            this.panelMain.TabIndex = 0;
            // 
            // grpProperty
            // 
            this.grpProperty.Controls.Add(this.dgvProperty);
            this.grpProperty.Controls.Add(this.tpConfig);
            this.grpProperty.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpProperty.Location = new System.Drawing.Point(228, 0);
            this.grpProperty.Margin = new System.Windows.Forms.Padding(4);
            this.grpProperty.Name = "grpProperty";
            this.grpProperty.Padding = new System.Windows.Forms.Padding(4);
            this.grpProperty.Size = new System.Drawing.Size(793, 685);
            this.grpProperty.TabIndex = 3;
            this.grpProperty.TabStop = false;
            this.grpProperty.Text = "图框属性";
            // 
            // dgvProperty
            // 
            this.dgvProperty.AllowUserToAddRows = false;
            this.dgvProperty.AllowUserToDeleteRows = false;
            this.dgvProperty.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvProperty.ColumnHeadersHeight = 34;
            this.dgvProperty.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colName,
            this.colValue});
            this.dgvProperty.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvProperty.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvProperty.GridColor = System.Drawing.SystemColors.ActiveBorder;
            this.dgvProperty.Location = new System.Drawing.Point(4, 196);
            this.dgvProperty.Margin = new System.Windows.Forms.Padding(4);
            this.dgvProperty.Name = "dgvProperty";
            this.dgvProperty.RowHeadersWidth = 20;
            this.dgvProperty.RowTemplate.Height = 34;
            this.dgvProperty.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvProperty.Size = new System.Drawing.Size(785, 485);
            this.dgvProperty.TabIndex = 0;
            // 
            // colName
            // 
            this.colName.DataPropertyName = SYNEVAN.FenraDex.Consts.PropertyName.PropertyName;
            this.colName.HeaderText = "属性";
            this.colName.MinimumWidth = 8;
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            this.colName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colName.Width = 150;
            // 
            // colValue
            // 
            this.colValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colValue.DataPropertyName = SYNEVAN.FenraDex.Consts.PropertyName.PropertyValue;
            this.colValue.HeaderText = "内容";
            this.colValue.MinimumWidth = 8;
            this.colValue.Name = "colValue";
            this.colValue.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // tpConfig
            // 
            this.tpConfig.Controls.Add(this.tpDrawingHistorys);
            this.tpConfig.Controls.Add(this.txtSRej);
            this.tpConfig.Controls.Add(this.txtTmplateNumber);
            this.tpConfig.Controls.Add(this.txtTmplateName);
            this.tpConfig.Controls.Add(this.txtDesigner);
            this.tpConfig.Controls.Add(this.lblTmplateNumber);
            this.tpConfig.Controls.Add(this.lblDesigner);
            this.tpConfig.Controls.Add(this.lblSRej);
            this.tpConfig.Controls.Add(this.lblTmplateName);
            this.tpConfig.Controls.Add(this.cboRotation);
            this.tpConfig.Controls.Add(this.lblRotation);
            this.tpConfig.Controls.Add(this.cboScaleDenominator);
            this.tpConfig.Controls.Add(this.lblScale);
            this.tpConfig.Dock = System.Windows.Forms.DockStyle.Top;
            this.tpConfig.ImeMode = System.Windows.Forms.ImeMode.On;
            this.tpConfig.Location = new System.Drawing.Point(4, 25);
            this.tpConfig.Margin = new System.Windows.Forms.Padding(4);
            this.tpConfig.Name = "tpConfig";
            this.tpConfig.Size = new System.Drawing.Size(785, 171);
            this.tpConfig.TabIndex = 0;
            // 
            // tpDrawingHistorys
            // 
            this.tpDrawingHistorys.Controls.Add(this.cboDrawingConfigList);
            this.tpDrawingHistorys.Controls.Add(this.lblDrawingHistorys);
            this.tpDrawingHistorys.Location = new System.Drawing.Point(3, 125);
            this.tpDrawingHistorys.Name = "tpDrawingHistorys";
            this.tpDrawingHistorys.Size = new System.Drawing.Size(787, 39);
            this.tpDrawingHistorys.TabIndex = 13;
            this.tpDrawingHistorys.Visible = false;
            // 
            // cboDrawingConfigList
            // 
            this.cboDrawingConfigList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDrawingConfigList.FormattingEnabled = true;
            this.cboDrawingConfigList.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cboDrawingConfigList.Location = new System.Drawing.Point(85, 7);
            this.cboDrawingConfigList.Margin = new System.Windows.Forms.Padding(4);
            this.cboDrawingConfigList.Name = "cboDrawingConfigList";
            this.cboDrawingConfigList.Size = new System.Drawing.Size(610, 26);
            this.cboDrawingConfigList.TabIndex = 12;
            // 
            // lblDrawingHistorys
            // 
            this.lblDrawingHistorys.AutoSize = true;
            this.lblDrawingHistorys.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblDrawingHistorys.Location = new System.Drawing.Point(24, 12);
            this.lblDrawingHistorys.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDrawingHistorys.Name = "lblDrawingHistorys";
            this.lblDrawingHistorys.Size = new System.Drawing.Size(62, 18);
            this.lblDrawingHistorys.TabIndex = 13;
            this.lblDrawingHistorys.Text = "历史：";
            // 
            // txtSRej
            // 
            this.txtSRej.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtSRej.Location = new System.Drawing.Point(432, 9);
            this.txtSRej.Margin = new System.Windows.Forms.Padding(4);
            this.txtSRej.Name = "txtSRej";
            this.txtSRej.ReadOnly = true;
            this.txtSRej.Size = new System.Drawing.Size(266, 28);
            this.txtSRej.TabIndex = 1;
            // 
            // txtTmplateNumber
            // 
            this.txtTmplateNumber.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtTmplateNumber.Location = new System.Drawing.Point(432, 47);
            this.txtTmplateNumber.Margin = new System.Windows.Forms.Padding(4);
            this.txtTmplateNumber.Name = "txtTmplateNumber";
            this.txtTmplateNumber.ReadOnly = true;
            this.txtTmplateNumber.Size = new System.Drawing.Size(266, 28);
            this.txtTmplateNumber.TabIndex = 3;
            // 
            // txtTmplateName
            // 
            this.txtTmplateName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtTmplateName.Location = new System.Drawing.Point(88, 9);
            this.txtTmplateName.Margin = new System.Windows.Forms.Padding(4);
            this.txtTmplateName.Name = "txtTmplateName";
            this.txtTmplateName.ReadOnly = true;
            this.txtTmplateName.Size = new System.Drawing.Size(266, 28);
            this.txtTmplateName.TabIndex = 0;
            // 
            // txtDesigner
            // 
            this.txtDesigner.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtDesigner.Location = new System.Drawing.Point(88, 47);
            this.txtDesigner.Margin = new System.Windows.Forms.Padding(4);
            this.txtDesigner.Name = "txtDesigner";
            this.txtDesigner.ReadOnly = true;
            this.txtDesigner.Size = new System.Drawing.Size(266, 28);
            this.txtDesigner.TabIndex = 2;
            // 
            // lblTmplateNumber
            // 
            this.lblTmplateNumber.AutoSize = true;
            this.lblTmplateNumber.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblTmplateNumber.Location = new System.Drawing.Point(370, 53);
            this.lblTmplateNumber.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTmplateNumber.Name = "lblTmplateNumber";
            this.lblTmplateNumber.Size = new System.Drawing.Size(62, 18);
            this.lblTmplateNumber.TabIndex = 11;
            this.lblTmplateNumber.Text = "编号：";
            // 
            // lblDesigner
            // 
            this.lblDesigner.AutoSize = true;
            this.lblDesigner.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblDesigner.Location = new System.Drawing.Point(27, 53);
            this.lblDesigner.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDesigner.Name = "lblDesigner";
            this.lblDesigner.Size = new System.Drawing.Size(62, 18);
            this.lblDesigner.TabIndex = 6;
            this.lblDesigner.Text = "设计：";
            // 
            // lblSRej
            // 
            this.lblSRej.AutoSize = true;
            this.lblSRej.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblSRej.Location = new System.Drawing.Point(370, 15);
            this.lblSRej.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSRej.Name = "lblSRej";
            this.lblSRej.Size = new System.Drawing.Size(62, 18);
            this.lblSRej.TabIndex = 10;
            this.lblSRej.Text = "比率：";
            // 
            // lblTmplateName
            // 
            this.lblTmplateName.AutoSize = true;
            this.lblTmplateName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblTmplateName.Location = new System.Drawing.Point(27, 15);
            this.lblTmplateName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTmplateName.Name = "lblTmplateName";
            this.lblTmplateName.Size = new System.Drawing.Size(62, 18);
            this.lblTmplateName.TabIndex = 9;
            this.lblTmplateName.Text = "名称：";
            // 
            // cboRotation
            // 
            this.cboRotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRotation.FormattingEnabled = true;
            this.cboRotation.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cboRotation.Items.AddRange(new object[] {
            "0",
            "90"});
            this.cboRotation.Location = new System.Drawing.Point(432, 88);
            this.cboRotation.Margin = new System.Windows.Forms.Padding(4);
            this.cboRotation.Name = "cboRotation";
            this.cboRotation.Size = new System.Drawing.Size(266, 26);
            this.cboRotation.TabIndex = 5;
            // 
            // lblRotation
            // 
            this.lblRotation.AutoSize = true;
            this.lblRotation.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblRotation.Location = new System.Drawing.Point(370, 94);
            this.lblRotation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblRotation.Name = "lblRotation";
            this.lblRotation.Size = new System.Drawing.Size(62, 18);
            this.lblRotation.TabIndex = 0;
            this.lblRotation.Text = "角度：";
            // 
            // cboScaleDenominator
            // 
            this.cboScaleDenominator.FormattingEnabled = true;
            this.cboScaleDenominator.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cboScaleDenominator.Items.AddRange(new object[] {
            "0.1",
            "0.2",
            "0.5",
            "0.8",
            "1",
            "10",
            "20",
            "25",
            "50",
            "75",
            "100",
            "150",
            "200",
            "250",
            "500",
            "1000"});
            this.cboScaleDenominator.Location = new System.Drawing.Point(88, 88);
            this.cboScaleDenominator.Margin = new System.Windows.Forms.Padding(4);
            this.cboScaleDenominator.Name = "cboScaleDenominator";
            this.cboScaleDenominator.Size = new System.Drawing.Size(266, 26);
            this.cboScaleDenominator.TabIndex = 4;
            // 
            // lblScale
            // 
            this.lblScale.AutoSize = true;
            this.lblScale.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblScale.Location = new System.Drawing.Point(27, 94);
            this.lblScale.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblScale.Name = "lblScale";
            this.lblScale.Size = new System.Drawing.Size(62, 18);
            this.lblScale.TabIndex = 0;
            this.lblScale.Text = "比例：";
            // 
            // btnCancel
            // 
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnCancel.Location = new System.Drawing.Point(52, 531);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(135, 38);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnInsertByText
            // 
            this.btnInsertByText.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnInsertByText.Location = new System.Drawing.Point(52, 488);
            this.btnInsertByText.Margin = new System.Windows.Forms.Padding(4);
            this.btnInsertByText.Name = "btnInsertByText";
            this.btnInsertByText.Size = new System.Drawing.Size(135, 38);
            this.btnInsertByText.TabIndex = 4;
            this.btnInsertByText.Text = "按文字位置插入";
            this.btnInsertByText.UseVisualStyleBackColor = true;
            this.btnInsertByText.Visible = false;
            this.btnInsertByText.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // splitter1
            // 
            this.splitter1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.splitter1.Location = new System.Drawing.Point(224, 0);
            this.splitter1.Margin = new System.Windows.Forms.Padding(4);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(4, 685);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // btnInsertCenter
            // 
            this.btnInsertCenter.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnInsertCenter.Location = new System.Drawing.Point(52, 444);
            this.btnInsertCenter.Margin = new System.Windows.Forms.Padding(4);
            this.btnInsertCenter.Name = "btnInsertCenter";
            this.btnInsertCenter.Size = new System.Drawing.Size(120, 38);
            this.btnInsertCenter.TabIndex = 3;
            this.btnInsertCenter.Text = "视图中心插入";
            this.btnInsertCenter.UseVisualStyleBackColor = true;
            this.btnInsertCenter.Visible = false;
            this.btnInsertCenter.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // tvCadTemplate
            // 
            this.tvCadTemplate.Dock = System.Windows.Forms.DockStyle.Left;
            this.tvCadTemplate.HideSelection = false;
            this.tvCadTemplate.ImeMode = System.Windows.Forms.ImeMode.On;
            this.tvCadTemplate.Location = new System.Drawing.Point(0, 0);
            this.tvCadTemplate.Margin = new System.Windows.Forms.Padding(4);
            this.tvCadTemplate.Name = "tvCadTemplate";
            this.tvCadTemplate.Size = new System.Drawing.Size(224, 685);
            this.tvCadTemplate.TabIndex = 1;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.btnReplace);
            this.panelBottom.Controls.Add(this.btnInsertMulti);
            this.panelBottom.Controls.Add(this.btnPickText);
            this.panelBottom.Controls.Add(this.chkSaveTmp);
            this.panelBottom.Controls.Add(this.lblInsertMode);
            this.panelBottom.Controls.Add(this.btnOK);
            this.panelBottom.Controls.Add(this.btnPickPoint);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panelBottom.Location = new System.Drawing.Point(4, 689);
            this.panelBottom.Margin = new System.Windows.Forms.Padding(4);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(1021, 69);
            this.panelBottom.TabIndex = 0;
            // 
            // btnReplace
            // 
            this.btnReplace.Location = new System.Drawing.Point(872, 18);
            this.btnReplace.Margin = new System.Windows.Forms.Padding(4);
            this.btnReplace.Name = "btnReplace";
            this.btnReplace.Size = new System.Drawing.Size(120, 39);
            this.btnReplace.TabIndex = 5;
            this.btnReplace.Text = "替换图框";
            this.btnReplace.UseVisualStyleBackColor = true;
            this.btnReplace.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // btnInsertMulti
            // 
            this.btnInsertMulti.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnInsertMulti.Location = new System.Drawing.Point(617, 18);
            this.btnInsertMulti.Margin = new System.Windows.Forms.Padding(4);
            this.btnInsertMulti.Name = "btnInsertMulti";
            this.btnInsertMulti.Size = new System.Drawing.Size(120, 39);
            this.btnInsertMulti.TabIndex = 3;
            this.btnInsertMulti.Text = "连续插入";
            this.btnInsertMulti.UseVisualStyleBackColor = true;
            this.btnInsertMulti.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // btnPickText
            // 
            this.btnPickText.Location = new System.Drawing.Point(744, 18);
            this.btnPickText.Margin = new System.Windows.Forms.Padding(4);
            this.btnPickText.Name = "btnPickText";
            this.btnPickText.Size = new System.Drawing.Size(120, 39);
            this.btnPickText.TabIndex = 4;
            this.btnPickText.Text = "拾取文字";
            this.btnPickText.UseVisualStyleBackColor = true;
            this.btnPickText.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // chkSaveTmp
            // 
            this.chkSaveTmp.AutoSize = true;
            this.chkSaveTmp.Location = new System.Drawing.Point(177, 26);
            this.chkSaveTmp.Margin = new System.Windows.Forms.Padding(4);
            this.chkSaveTmp.Name = "chkSaveTmp";
            this.chkSaveTmp.Size = new System.Drawing.Size(178, 22);
            this.chkSaveTmp.TabIndex = 0;
            this.chkSaveTmp.Text = "使用当前文件名称";
            this.chkSaveTmp.UseVisualStyleBackColor = true;
            // 
            // lblInsertMode
            // 
            this.lblInsertMode.AutoSize = true;
            this.lblInsertMode.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblInsertMode.Location = new System.Drawing.Point(13, 26);
            this.lblInsertMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInsertMode.Name = "lblInsertMode";
            this.lblInsertMode.Size = new System.Drawing.Size(143, 18);
            this.lblInsertMode.TabIndex = 0;
            this.lblInsertMode.Text = "请选择插入方式：";
            // 
            // btnOK
            // 
            this.btnOK.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnOK.Location = new System.Drawing.Point(363, 18);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(120, 39);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "原点插入";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // btnPickPoint
            // 
            this.btnPickPoint.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnPickPoint.Location = new System.Drawing.Point(490, 18);
            this.btnPickPoint.Margin = new System.Windows.Forms.Padding(4);
            this.btnPickPoint.Name = "btnPickPoint";
            this.btnPickPoint.Size = new System.Drawing.Size(120, 39);
            this.btnPickPoint.TabIndex = 2;
            this.btnPickPoint.Text = "指定点插入";
            this.btnPickPoint.UseVisualStyleBackColor = true;
            this.btnPickPoint.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // FrmInsertBlock
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1029, 762);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmInsertBlock";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "插入图框";
            this.panelMain.ResumeLayout(false);
            this.grpProperty.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvProperty)).EndInit();
            this.tpConfig.ResumeLayout(false);
            this.tpConfig.PerformLayout();
            this.tpDrawingHistorys.ResumeLayout(false);
            this.tpDrawingHistorys.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
