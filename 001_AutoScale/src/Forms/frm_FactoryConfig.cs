using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 设备参数设定: the IO settings of an IO group (t_BAS_IOConfig2) with the machine parameters (g) of each
    /// one's channel; saving writes both and raises ModifyFactoryConfig so the station writes them on to the PLC.
    /// </summary>
    public class frm_FactoryConfig : FrmTemp
    {
        public delegate void ParamEventArgs();
        /// <summary>
        /// Raised only after SaveFactoryConfig has returned and the grid has been reloaded. A
        /// failed save never raises it.
        /// </summary>
        public event ParamEventArgs ModifyFactoryConfig;

        private B_SystemConfig bll = new B_SystemConfig();
        private TextBox txtIOGroup;
        private Button btnSearch;
        private Button btnSave;
        private DataGridView dgvConfig;

        public frm_FactoryConfig()
        {
            InitializeComponent();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                dgvConfig.DataSource = bll.GetFactoryConfig(txtIOGroup.Text.Trim());
                foreach (DataGridViewColumn c in dgvConfig.Columns)
                    c.ReadOnly = c.Name == "IOGroup" || c.Name == "IOName" || c.Name == "IOAddress" || c.Name == "UpdateTime";
                // id and pid are hidden but stay in the table, where the save reads them.
                dgvConfig.Columns["id"].Visible = dgvConfig.Columns["pid"].Visible = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Commits the pending edit so its row is already marked Modified when the rows are
                // scanned.
                dgvConfig.EndEdit();
                DataTable dt = dgvConfig.DataSource as DataTable;
                if (dt == null)
                    return;
                List<IOConfigModel> ltIO = new List<IOConfigModel>();
                List<MachineParametersModel> ltMpm = new List<MachineParametersModel>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Only rows edited since the last bind are sent.
                    if (dr.RowState != DataRowState.Modified)
                        continue;
                    ltIO.Add(new IOConfigModel { id = Convert.ToInt32(dr["id"]), IOValue = dr["IOValue"].ToString() });
                    // No pid means the IO has no channel parameters, so only its IO value is
                    // saved.
                    if (dr["pid"] != DBNull.Value)
                        ltMpm.Add(new MachineParametersModel
                        {
                            id = Convert.ToInt32(dr["pid"]),
                            Speed2 = Convert.ToDecimal(dr["Speed2"]),
                            Speed3 = Convert.ToDecimal(dr["Speed3"]),
                            Inching = Convert.ToDecimal(dr["Inching"]),
                            DropDiff = Convert.ToDecimal(dr["DropDiff"]),
                            Tolerance = Convert.ToDecimal(dr["Tolerance"])
                        });
                }
                // With no edited row both lists are empty; they are still passed on and the event
                // is still raised.
                bll.SaveFactoryConfig(ltIO, ltMpm);
                // Reloads with whatever is in the IO group box now, which need not be the group
                // that was edited.
                btnSearch_Click(sender, e);
                if (ModifyFactoryConfig != null)
                    ModifyFactoryConfig();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.txtIOGroup = new TextBox { Width = 120 };
            this.btnSearch = new Button { Name = "btnSearch", Text = "查询" };
            this.btnSave = new Button { Name = "btnSave", Text = "保存" };
            this.dgvConfig = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblIOGroup", Text = "IO分组", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtIOGroup, this.btnSearch, this.btnSave });
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.ClientSize = new System.Drawing.Size(860, 480);
            this.Controls.AddRange(new Control[] { this.dgvConfig, top });
            this.Name = "frm_FactoryConfig";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "设备参数设定";
        }
    }
}
