using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 工单完成: the open work orders (issued, running, paused); one that is paused or has weighed batches is
    /// ended (OrderState 3).
    /// </summary>
    public class frm_FinishWorkOrder : FrmTemp
    {
        private B_WorkOrder bll = new B_WorkOrder();
        private Button btnFinish;
        private DataGridView dgvWorkOrder;

        public frm_FinishWorkOrder()
        {
            InitializeComponent();
        }

        private void BindWorkOrder(object sender, EventArgs e)
        {
            try
            {
                // States 0, 1 and 2 are the open orders. Ended orders (3) are not listed, so an
                // order leaves the grid once it is ended.
                dgvWorkOrder.DataSource = bll.GetWorkOrder("", null, null, new List<string> { "0", "1", "2" }, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            try
            {
                // With no row selected nothing happens.
                if (dgvWorkOrder.CurrentRow == null)
                    return;
                string workOrderNo = dgvWorkOrder.CurrentRow.Cells["WorkOrderNo"].Value.ToString();
                // An order that may not end is left untouched, and its number is shown.
                if (!bll.CanBeEndWorkOrder(workOrderNo))
                {
                    MessageBox.Show("工单" + workOrderNo + "不能结束");
                    return;
                }
                bll.EndWorkOrder(workOrderNo);
                BindWorkOrder(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.btnFinish = new Button { Name = "btnFinish", Text = "结束工单", Dock = DockStyle.Top };
            this.dgvWorkOrder = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
            this.btnFinish.Click += new EventHandler(this.btnFinish_Click);
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.AddRange(new Control[] { this.dgvWorkOrder, this.btnFinish });
            this.Name = "frm_FinishWorkOrder";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "工单完成";
            this.Load += new EventHandler(this.BindWorkOrder);
        }
    }
}
