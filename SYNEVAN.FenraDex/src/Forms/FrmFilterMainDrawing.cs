/*
 * A fixed-size dialog builds tabbed property grids for the last matching block row and returns the
 * edited data set, plus a joined text of its first table's rows. LoadFilterPropertys should run
 * before the dialog is shown so the tabs and ds exist. GetFilterValues is read after closing, and
 * DialogResult tells which button closed the dialog.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;

namespace SYNEVAN.FenraDex.Forms
{
	public class FrmFilterMainDrawing : BaseForm
	{
		public FrmFilterMainDrawing(AutoCADKit cad)
		{
			_kit = null;
			currentRow = null;
			ds = null;
			ds1ToDelete = null;
			searchFile = System.IO.Path.Combine(SYNEVAN.FenraDex.BIMHelper.TempDirectory, eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(180162));
			components = null;
			InitializeComponent();
			this._kit = cad;
		}

		public bool LoadFilterPropertys(DataSet dsDefaultPropertys)
		{
			// Block rows are selected with a filter ending in the number 7; with no match nothing
			// is built and false is returned.
			DataRow[] array = SYNEVAN.FenraDex.CADExt.CadUtility.AllBlocks.Select(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(180184) + 7.ToString());
			if (array.Length == 0)
			{
				return false;
			}
			// The last matching row supplies the catalog name.
			string catalogName = array[array.Length - 1][eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(180220)].ToString();
			// The shared builder fills tabCnt and can reassign currentRow, ds and ds1ToDelete
			// through ref.
			SYNEVAN.FenraDex.Forms.FrmCreateMainDrawing.CreateTabPropertyGrids(tabCnt, _kit, catalogName, searchFile, ref currentRow, ref ds, ref ds1ToDelete);
			SYNEVAN.FenraDex.Forms.FrmCreateMainDrawing.SetLatestPropertys(_kit.CatalogID, ds);
			return true;
		}

		public DataSet GetFilterValues(out string propertyValues)
		{
			StringBuilder stringBuilder = new System.Text.StringBuilder();
			if (ds != null)
			{
				foreach (DataRow row in ds.Tables[0].Rows)
				{
					// A separator goes only between entries, so two rows give one separator and
					// none trailing.
					if (stringBuilder.Length > 0)
					{
						stringBuilder.Append(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(180244));
					}
					stringBuilder.Append(string.Format(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(180250), row[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(180268)], row[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(180300)]));
				}
			}
			// If ds is null, the text is empty and null is returned.
			propertyValues = stringBuilder.ToString();
			return ds;
		}

		private AutoCADKit _kit;

		private DataRow currentRow;

		private DataSet ds;

		private DataSet ds1ToDelete;

		private string searchFile;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel panel1;

		private System.Windows.Forms.Button buttonCancel;

		private System.Windows.Forms.Button btnOK;

		private System.Windows.Forms.TabControl tabCnt;

		/// <summary>
		/// This handler is wired to the cancel button and reports Cancel.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Wired to the filter button, which closes the dialog with OK.
		/// </summary>
		private void buttonFilter_Click(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		/// <summary>
		///Clean up any resources being used.
		/// </summary>
		/// <filterpriority>2</filterpriority>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(SYNEVAN.FenraDex.Forms.FrmFilterMainDrawing));
			panel1 = new System.Windows.Forms.Panel();
			buttonCancel = new System.Windows.Forms.Button();
			btnOK = new System.Windows.Forms.Button();
			tabCnt = new System.Windows.Forms.TabControl();
			panel1.SuspendLayout();
			base.SuspendLayout();
			panel1.Controls.Add(buttonCancel);
			panel1.Controls.Add(btnOK);
			panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			panel1.ImeMode = System.Windows.Forms.ImeMode.On;
			panel1.Location = new System.Drawing.Point(4, 549);
			panel1.Margin = new System.Windows.Forms.Padding(4);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(973, 63);
			panel1.TabIndex = 2;
			buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
			buttonCancel.ImeMode = System.Windows.Forms.ImeMode.On;
			buttonCancel.Location = new System.Drawing.Point(530, 10);
			buttonCancel.Margin = new System.Windows.Forms.Padding(4);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new System.Drawing.Size(112, 39);
			buttonCancel.TabIndex = 1;
			buttonCancel.Text = "取消(&C)";
			buttonCancel.UseVisualStyleBackColor = true;
			buttonCancel.Click += new System.EventHandler(buttonOK_Click);
			btnOK.Anchor = System.Windows.Forms.AnchorStyles.None;
			btnOK.ImeMode = System.Windows.Forms.ImeMode.On;
			btnOK.Location = new System.Drawing.Point(336, 10);
			btnOK.Margin = new System.Windows.Forms.Padding(4);
			btnOK.Name = "btnOK";
			btnOK.Size = new System.Drawing.Size(112, 39);
			btnOK.TabIndex = 0;
			btnOK.Text = "过滤(&F)";
			btnOK.UseVisualStyleBackColor = true;
			btnOK.Click += new System.EventHandler(buttonFilter_Click);
			tabCnt.Dock = System.Windows.Forms.DockStyle.Fill;
			tabCnt.Location = new System.Drawing.Point(4, 4);
			tabCnt.Margin = new System.Windows.Forms.Padding(4);
			tabCnt.Name = "tabCnt";
			tabCnt.SelectedIndex = 0;
			tabCnt.Size = new System.Drawing.Size(973, 545);
			tabCnt.TabIndex = 3;
			base.AutoScaleDimensions = new System.Drawing.SizeF(9f, 18f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(981, 616);
			base.Controls.Add(tabCnt);
			base.Controls.Add(panel1);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
			base.Margin = new System.Windows.Forms.Padding(6);
			base.MinimizeBox = false;
			base.Name = "FrmFilterMainDrawing";
			base.Padding = new System.Windows.Forms.Padding(4);
			base.Text = "过滤钢梁";
			panel1.ResumeLayout(false);
			base.ResumeLayout(false);
		}
	}
}
