/*
 * Presents a tabbed dialog of checkboxes, text boxes, combo boxes and numeric inputs for editing
 * system configuration held in a DataSet from DataUtility.GetBIMConfigs. On load it first fills
 * the cbbhappendtype combo box with a fixed two-entry list, then fetches the DataSet, keeps it in
 * m_configSet and hands it to LoadSearchConfig. btnOK_Click passes that same DataSet instance to
 * SaveSearchConfig, and only once that call returns does the form report DialogResult.OK and
 * close. Exceptions from loading or saving are caught, written with Log.Write and shown to the
 * user through BIMHelper.ShowMessage rather than propagated to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Newtonsoft.Json;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    public partial class FrmSysConfig : BaseForm
    {
        /// <summary>
        /// Static, so whatever is stored here is shared by every FrmSysConfig instance rather than
        /// belonging to one dialog; it starts out null.
        /// </summary>
        public static List<string> s_disktypes = null;
        /// <summary>
        /// Designer control fields; their generic numbered names carry no meaning, so a control's
        /// role has to be read from the tab page and label it sits beside in the designer layout.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private Button button1;
        private Button button2;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private TabPage tabPage5;
        private TabPage tabPage6;
        private CheckBox checkBox1;
        private CheckBox checkBox2;
        private CheckBox checkBox3;
        private CheckBox checkBox4;
        private CheckBox checkBox5;
        private CheckBox checkBox6;
        private CheckBox checkBox7;
        private CheckBox checkBox8;
        private CheckBox checkBox9;
        private Label label1;
        private Label label2;
        private Label label3;
        private TextBox textBox1;
        private TextBox textBox2;
        private TextBox textBox3;
        private CheckBox checkBox10;
        private CheckBox checkBox11;
        private CheckBox checkBox12;
        private CheckBox checkBox13;
        private CheckBox checkBox14;
        private CheckBox checkBox15;
        private CheckBox checkBox16;
        private CheckBox checkBox17;
        private TextBox textBox4;
        private TextBox textBox5;
        private Label label4;
        private Label label5;
        private TextBox textBox6;
        private Label label6;
        private TextBox textBox7;
        private TextBox textBox8;
        private Label label7;
        private Label label8;
        private CheckBox checkBox18;
        private CheckBox checkBox19;
        private CheckBox checkBox20;
        private CheckBox checkBox21;
        private TextBox textBox9;
        private Label label9;
        private CheckBox checkBox22;
        private CheckBox checkBox23;
        private CheckBox checkBox24;
        private TextBox textBox10;
        private Label label10;
        private CheckBox checkBox25;
        private CheckBox checkBox26;
        private CheckBox checkBox27;
        private CheckBox checkBox28;
        private CheckBox checkBox29;
        private CheckBox checkBox30;
        private CheckBox checkBox31;
        private CheckBox checkBox32;
        private TabPage tabPage7;
        private Label label11;
        private ComboBox comboBox1;
        private CheckBox checkBox33;
        private CheckBox checkBox34;
        private CheckBox checkBox35;
        private CheckBox checkBox36;
        private Label label12;
        /// <summary>
        /// The only control in this form whose items are supplied from code, by DisktypeInit.
        /// </summary>
        private ComboBox cbbhappendtype;
        private TextBox textBox11;
        private Label label13;
        private TextBox textBox12;
        private Label label14;
        private CheckBox checkBox37;
        private TabPage tabPage8;
        private Panel panel2;
        private DataGridView dataGridView1;
        private Button button3;
        private Button button4;
        private Button button5;
        private Button button6;
        private Button button7;
        private DataGridViewTextBoxColumn column1;
        private DataGridViewTextBoxColumn column2;
        private DataGridViewTextBoxColumn column3;
        private CheckBox checkBox38;
        private CheckBox checkBox39;
        private CheckBox checkBox40;
        private TabPage tabPage9;
        private CheckBox checkBox41;
        private TextBox textBox13;
        private TextBox textBox14;
        private Label label15;
        private Label label16;
        private CheckBox checkBox42;
        private CheckBox checkBox43;
        private CheckBox checkBox44;
        private TextBox textBox15;
        private Label label17;
        private CheckBox checkBox45;
        private ComboBox comboBox2;
        private Label label18;
        private CheckBox checkBox46;
        private Label label19;
        private TextBox textBox16;
        private CheckBox checkBox47;
        private CheckBox checkBox48;
        private CheckBox checkBox49;
        private TextBox textBox17;
        private Label label20;
        private TextBox textBox18;
        private Label label21;
        private TextBox textBox19;
        private Label label22;
        private TabPage tabPage10;
        private TextBox textBox20;
        private TextBox textBox21;
        private Label label23;
        private Label label24;
        private CheckBox checkBox50;
        private CheckBox checkBox51;
        private CheckBox checkBox52;
        private CheckBox checkBox53;
        private TabPage tabPage11;
        private CheckBox checkBox54;
        private CheckBox checkBox55;
        private CheckBox checkBox56;
        private TextBox textBox22;
        private TextBox textBox23;
        private Label label25;
        private Label label26;
        private CheckBox checkBox57;
        private TextBox textBox24;
        private Label label27;
        private TextBox textBox25;
        private Label label28;
        private CheckBox checkBox58;
        private CheckBox checkBox59;
        private TextBox textBox26;
        private Label label29;
        private CheckBox checkBox60;
        private CheckBox checkBox61;
        private CheckBox checkBox62;
        private CheckBox checkBox63;
        private CheckBox checkBox64;
        private CheckBox checkBox65;
        private CheckBox checkBox66;
        private CheckBox checkBox67;
        private CheckBox checkBox68;
        private CheckBox checkBox69;
        private CheckBox checkBox70;
        private NumericUpDown numericUpDown1;
        private Label label30;
        private TextBox textBox27;
        private Label label31;
        private TextBox textBox28;
        private Label label32;
        private Label label33;
        private CheckBox checkBox71;
        private CheckBox checkBox72;
        private CheckBox checkBox73;
        private TabPage tabPage12;
        private CheckBox checkBox74;
        private CheckBox checkBox75;
        private CheckBox checkBox76;
        private CheckBox checkBox77;
        private CheckBox checkBox78;
        private ComboBox comboBox3;
        private Label label34;
        private Label label35;
        private NumericUpDown numericUpDown2;
        private Label label36;
        private ComboBox comboBox4;
        private Label label37;
        private TabPage tabPage13;
        private CheckBox checkBox79;
        private CheckBox checkBox80;
        private CheckBox checkBox81;
        private CheckBox checkBox82;
        private TextBox textBox29;
        private Label label38;
        private TextBox textBox30;
        private Label label39;
        private ComboBox comboBox5;
        private Label label40;
        private TextBox textBox31;
        private Label label41;
        private TextBox textBox32;
        private TextBox textBox33;
        private Label label42;
        private Label label43;
        private NumericUpDown numericUpDown3;
        private Label label44;
        private CheckBox checkBox83;
        private CheckBox checkBox84;
        private CheckBox checkBox85;
        private ComboBox comboBox6;
        private Label label45;
        private CheckBox checkBox86;
        private CheckBox checkBox87;
        private CheckBox checkBox88;
        private CheckBox checkBox89;
        private CheckBox checkBox90;
        private CheckBox checkBox91;
        private CheckBox checkBox92;
        private CheckBox checkBox93;
        private CheckBox checkBox94;

        /// <summary>
        /// 系统配置数据（保存时写回）
        /// </summary>
        private DataSet m_configSet;

        /// <summary>
        /// InitializeComponent creates and lays out the controls declared above; until it runs
        /// every control field is null, so OnLoad depends on the constructor having completed.
        /// </summary>
        public FrmSysConfig()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            // Raises the Load event before any data is set up, so Load handlers see cbbhappendtype
            // still without items and m_configSet still unset.
            base.OnLoad(e);
            try
            {
                // Runs before the configuration is read so that cbbhappendtype already has its
                // list whatever LoadSearchConfig then does with the controls.
                DisktypeInit();
                // If this call throws, m_configSet stays null and LoadSearchConfig is skipped; the
                // dialog still opens, with its controls at their designer defaults.
                m_configSet = DataUtility.GetBIMConfigs();
                LoadSearchConfig(m_configSet);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // If saving throws, the next two lines are skipped: the dialog stays open with
                // DialogResult unchanged and the error is shown, so the user can correct input and
                // press OK again. After a failed load, m_configSet is null when it reaches this
                // call.
                SaveSearchConfig(m_configSet);
                // On a dialog opened with ShowDialog, setting DialogResult already ends the modal
                // loop and returns OK to the caller; Close also handles the case where the form
                // was shown modelessly.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        private void DisktypeInit()
        {
            // Columns added with only a name default to string type, so the integers 0 and 1
            // assigned below are stored as the strings "0" and "1". As a result SelectedValue
            // yields a string: picking the second entry gives "1", not the integer 1, and any code
            // comparing it must allow for that.
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("value");
            dt.Columns.Add("items");
            System.Data.DataRow dr = dt.NewRow();
            dr["value"] = 0;
            dr["items"] = "非道路使用";
            dt.Rows.Add(dr);
            // NewRow is called again for the second entry; each row must be a fresh DataRow,
            // because one row instance cannot be added to a table twice.
            dr = dt.NewRow();
            dr["value"] = 1;
            dr["items"] = "公路";
            dt.Rows.Add(dr);
            // The combo lists the table's rows in insertion order, so index 0 maps to value "0"
            // and index 1 to value "1". ValueMember and DisplayMember are assigned after the
            // binding; once DisplayMember is set, the visible text comes from the "items" column
            // and SelectedValue from "value".
            this.cbbhappendtype.DataSource = dt;
            this.cbbhappendtype.ValueMember = "value";
            this.cbbhappendtype.DisplayMember = "items";
        }        
    }
}
