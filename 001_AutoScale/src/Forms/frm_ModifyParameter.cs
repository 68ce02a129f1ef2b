using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;
using System;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 管路参数修正: the weighing parameters (g) of one channel of a running work order; saving them raises
    /// FinishUpdate so the station reloads the order's parameters.
    /// </summary>
    public class frm_ModifyParameter : FrmTemp
    {
        public delegate void ParamEventArgs();
        public event ParamEventArgs FinishUpdate;

        private B_ModifyParameter bll = new B_ModifyParameter();
        private string sWorkOrderNo;
        private int iChannelNo;
        private Button btnSave;
        private DataGridView dgvParameter;

        public frm_ModifyParameter(string WorkOrderNo, int ChannelNo)
        {
            sWorkOrderNo = WorkOrderNo;
            iChannelNo = ChannelNo;
            InitializeComponent();
        }

        private void frm_ModifyParameter_Load(object sender, EventArgs e)
        {
            try
            {
                dgvParameter.DataSource = bll.GetWorkOrderParameters(sWorkOrderNo, iChannelNo);
                // Only the tuning parameters can be edited; the keys and the material weight are
                // read-only.
                foreach (DataGridViewColumn c in dgvParameter.Columns)
                    c.ReadOnly = c.Name == "WorkOrderNo" || c.Name == "ChannelNo" || c.Name == "MaterialNo" || c.Name == "MaterialWeight";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>The grid shows grams (the query's *1000); the tables hold kilograms.</summary>
        private static decimal? Value(DataRowView row, string name)
        {
            // Cells are in grams and are saved in kilograms, so 250 becomes 0.25. An empty cell
            // stays null rather than 0.
            return row[name] == DBNull.Value ? (decimal?)null : Convert.ToDecimal(row[name]) / 1000;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Commits the cell being edited; without it, the last typed value would be lost.
                dgvParameter.EndEdit();
                if (dgvParameter.Rows.Count == 0)
                    return;
                // Only the first row is read and saved for this work order and channel.
                DataRowView row = (DataRowView)dgvParameter.Rows[0].DataBoundItem;
                FormulaEntryParamModel fepm = new FormulaEntryParamModel();
                fepm.Speed2 = Value(row, "Speed2");
                fepm.Speed3 = Value(row, "Speed3");
                fepm.Inching = Value(row, "Inching");
                fepm.DropDiff = Value(row, "DropDiff");
                fepm.Tolerance = Value(row, "Tolerance");
                bll.UpdateParameters(sWorkOrderNo, iChannelNo, fepm);
                // The event and the close happen only after the update succeeds; if it throws, the
                // form stays open with the edits.
                if (FinishUpdate != null)
                    FinishUpdate();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.btnSave = new Button { Name = "btnSave", Text = "保存", Dock = DockStyle.Bottom };
            this.dgvParameter = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = System.Drawing.Color.White };
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.ClientSize = new System.Drawing.Size(700, 160);
            this.Controls.AddRange(new Control[] { this.dgvParameter, this.btnSave });
            this.Name = "frm_ModifyParameter";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "管路参数修正";
            this.Load += new EventHandler(this.frm_ModifyParameter_Load);
        }
    }
}
