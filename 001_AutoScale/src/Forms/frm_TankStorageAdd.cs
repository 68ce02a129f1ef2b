using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using System;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 料罐补料（无条码）: the tanks with their materials; a weight put into the chosen tank is stored as its stock,
    /// and the opener is told (doDelegCommon) so the station refreshes its stock.
    /// </summary>
    public class frm_TankStorageAdd : FrmTemp
    {
        private B_MaterialBarcode bll = new B_MaterialBarcode();
        private NumericUpDown numWeight;
        private Button btnAdd;
        private DataGridView dgvTank;

        public frm_TankStorageAdd()
        {
            InitializeComponent();
        }

        private void frm_TankStorageAdd_Load(object sender, EventArgs e)
        {
            try
            {
                dgvTank.DataSource = bll.GetTankAndMaterials();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens without a selected row or with a weight of zero. The control's
                // minimum is zero, so stock is never added as zero or negative.
                if (dgvTank.CurrentRow == null || numWeight.Value <= 0)
                    return;
                bll.AddTankStorageWithoutBarcode(dgvTank.CurrentRow.Cells["PartNo"].Value.ToString(), dgvTank.CurrentRow.Cells["BucketNo"].Value.ToString(), numWeight.Value);
                // Resetting to zero makes a second click without a new weight fail the check
                // above.
                numWeight.Value = 0;
                // The opener is told only after the stock is stored. A failure above skips this
                // and shows the message.
                if (doDelegCommon != null)
                    doDelegCommon(null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.numWeight = new NumericUpDown { Width = 100, Maximum = 999999, DecimalPlaces = 3 };
            this.btnAdd = new Button { Name = "btnAdd", Text = "补料" };
            this.dgvTank = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = System.Drawing.Color.White };
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblWeight", Text = "重量", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.numWeight, this.btnAdd });
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.ClientSize = new System.Drawing.Size(500, 420);
            this.Controls.AddRange(new Control[] { this.dgvTank, top });
            this.Name = "frm_TankStorageAdd";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "料罐补料";
            this.Load += new EventHandler(this.frm_TankStorageAdd_Load);
        }
    }
}
