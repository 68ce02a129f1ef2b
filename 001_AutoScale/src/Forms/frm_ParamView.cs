/*
 * Shows the parameter records of one work order and batch in a grid where only the weight column
 * is editable, and offers save and delete through a right-click menu. On load, BindingData fetches
 * a DataTable from the batch report object, binds it and keeps a separate copy as the unedited
 * baseline. Saving hands both tables to the business object, rebinds so the baseline matches what
 * was saved, and raises EndParamView. Deleting removes the work order and batch records, raises
 * EndParamView with batch 0 and sets DialogResult to OK.
 */
using System;
using System.Windows.Forms;
using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using System.Data;

namespace AutoScale.Forms
{
    public partial class frm_ParamView : FrmTemp1
    {
        /* 切换工单 */
        public event Action<string, Int32> EndParamView;

        private B_BatchReport br = new B_BatchReport();
        private string sWorkOrderNo = string.Empty;
        private Int32 iBatch = 0;

        /* 标示原始记录,用于判断,是否修改存档 */
        private DataTable dt = null;
        private DataTable dtOld = null;

        public frm_ParamView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every query, save and delete uses this work order and batch; the parameterless
        /// constructor leaves an empty work order and batch 0.
        /// </summary>
        public frm_ParamView(string _WorkOrderNo, Int32 _Batch)
        {
            InitializeComponent();

            sWorkOrderNo = _WorkOrderNo;
            iBatch = _Batch;
        }

        private void frm_ParamView_Load(object sender, EventArgs e)
        {
            try
            {
                BindingData();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// 绑定
        /// </summary>
        private void BindingData()
        {
            try
            {
                // Only the designer columns are shown, filled by matching each DataPropertyName to
                // a table column.
                this.dgvWeighing.AutoGenerateColumns = false;

                dt = br.GetParamView(sWorkOrderNo, iBatch);
                dgvWeighing.DataSource = dt;

                /* 标示原始记录,用于判断,是否修改存档 */
                dtOld = dt.Clone();
                // Clone copies only the schema, so each row is imported separately; because
                // ImportRow copies the values, later grid edits to dt leave dtOld as the baseline.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dtOld.ImportRow(dt.Rows[i]);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        private void dgvWeighing_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // dt stays null if loading failed, so the menu only opens when there are rows to act
            // on.
            if (e.Button == MouseButtons.Right && dt != null && dt.Rows.Count > 0)
            {
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    // Right-clicking an unselected row replaces the selection; right-clicking an
                    // already selected row keeps a multi-row selection.
                    if (!this.dgvWeighing.Rows[e.RowIndex].Selected)
                    {
                        this.dgvWeighing.ClearSelection();
                        this.dgvWeighing.Rows[e.RowIndex].Selected = true;
                    }

                    if (this.dgvWeighing.SelectedRows.Count == 1)
                    {
                        this.dgvWeighing.CurrentCell = this.dgvWeighing.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    }

                    //弹出操作菜单
                    cms_ParamView.Show(Control.MousePosition.X, Control.MousePosition.Y);
                }
            }
        }

        /// <summary>
        /// 在空白区域,右击,也需要弹出菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvWeighing_MouseDown(object sender, MouseEventArgs e)
        {
            // Covers right-clicks outside any cell, which CellMouseDown does not handle.
            if (e.Button == MouseButtons.Right && dt != null && dt.Rows.Count > 0)
            {
                //弹出操作菜单
                cms_ParamView.Show(Control.MousePosition.X, Control.MousePosition.Y);
            }
        }

        /// <summary>
        /// 参数查看,存档
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Validate commits the pending cell edit into dt; if it returns false, nothing is
                // saved.
                if (this.Validate())
                {
                    br.SaveParamView(dtOld, dt);

                    /* 重新绑定数据,显示未修改前的数据 */
                    BindingData();

                    /* 通知主窗体,切换工单 */
                    if (EndParamView != null) EndParamView(sWorkOrderNo, iBatch);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// 参数查看,删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiDelete_Click(object sender, EventArgs e)
        {
            // If the delete throws, the form stays hidden and only the error message is shown.
            try
            {
                //隐藏当前查看界面
                this.Hide();

                /* 根据选择的数据,删除数据库中数据 */
                br.DeleteParamView(sWorkOrderNo, iBatch);

                /* 通知主窗体,切换工单 */
                if (EndParamView != null) EndParamView(sWorkOrderNo, 0);

                /* 当前窗体的数据绑定,清空 */
                dt.Rows.Clear();

                // Batch 0 in the event above signals that the batch's records are gone.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }


    }
}
