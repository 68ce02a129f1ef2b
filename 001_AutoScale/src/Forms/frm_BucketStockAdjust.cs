using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 料罐库存调整: each bucket's material and stock; the stock typed in the AdjustQty column is set for that
    /// bucket on save, and the opener is told (doDelegCommon) so the station refreshes its stock.
    /// </summary>
    public class frm_BucketStockAdjust : FrmTemp
    {
        private B_BucketStockAdjust bll = new B_BucketStockAdjust();
        private Button btnSave;
        private DataGridView dgvStock;

        public frm_BucketStockAdjust()
        {
            InitializeComponent();
        }

        private void BindStock(object sender, EventArgs e)
        {
            try
            {
                dgvStock.DataSource = bll.GetBucketStock();
                // Only the typed target stock can be edited; the bucket and material cells that
                // the save reads stay as loaded.
                foreach (DataGridViewColumn c in dgvStock.Columns)
                    c.ReadOnly = c.Name != "AdjustQty";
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
                // Commits the cell still being edited; otherwise the last typed quantity would not
                // be in its Value yet.
                dgvStock.EndEdit();
                List<BucketStockAdjustmentModel> lt = new List<BucketStockAdjustmentModel>();
                foreach (DataGridViewRow row in dgvStock.Rows)
                {
                    object qty = row.Cells["AdjustQty"].Value;
                    // A blank cell means this bucket is left as it is. Only rows with a typed
                    // stock are saved.
                    if (qty == null || string.IsNullOrWhiteSpace(qty.ToString()))
                        continue;
                    // Text that is not a number makes Convert.ToDecimal throw before anything is
                    // saved, so the whole save is dropped and a message is shown.
                    lt.Add(new BucketStockAdjustmentModel
                    {
                        BucketNo = row.Cells["BucketNo"].Value.ToString(),
                        MaterialNo = row.Cells["MaterialNo"].Value.ToString(),
                        AdjustQty = Convert.ToDecimal(qty),
                        op1 = UserAuthority.Common.Mtd.UserName
                    });
                }
                // Nothing typed: nothing is saved, nothing is reloaded and the opener is not told.
                if (lt.Count == 0)
                    return;
                bll.SaveBucketStockAdjustment(lt);
                BindStock(sender, e);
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
            this.btnSave = new Button { Name = "btnSave", Text = "保存", Dock = DockStyle.Top };
            this.dgvStock = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = System.Drawing.Color.White };
            this.dgvStock.Columns.Add(new DataGridViewTextBoxColumn { Name = "AdjustQty", HeaderText = "调整后库存" });
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.ClientSize = new System.Drawing.Size(600, 450);
            this.Controls.AddRange(new Control[] { this.dgvStock, this.btnSave });
            this.Name = "frm_BucketStockAdjust";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "料罐库存调整";
            this.Load += new EventHandler(this.BindStock);
        }
    }
}
