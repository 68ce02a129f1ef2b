using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;
using System;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 接口日志查询: the MES interface calls of one interface type (and code) in a period, newest first.
    /// </summary>
    public class frm_MFG_InterfaceLog : FrmTemp
    {
        private B_InterfaceLog bll = new B_InterfaceLog();
        private TextBox txtIFType;
        private TextBox txtIFCode;
        private DateTimePicker dtpFrom;
        private DateTimePicker dtpTo;
        private Button btnSearch;
        private DataGridView dgvLog;

        public frm_MFG_InterfaceLog()
        {
            InitializeComponent();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                InterfaceLogModel model = new InterfaceLogModel();
                model.IFType = txtIFType.Text.Trim();
                model.IFCode = txtIFCode.Text.Trim();
                // The period covers whole days, from 00:00:00 of the first date to 23:59:59 of the
                // last. Picking the same date in both gives that full day. Both bounds are passed
                // as text.
                model.CreateTimeFrom = dtpFrom.Value.ToString("yyyy-MM-dd 00:00:00");
                model.CreateTimeTo = dtpTo.Value.ToString("yyyy-MM-dd 23:59:59");
                dgvLog.DataSource = bll.GetInterfaceLog(model);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.txtIFType = new TextBox { Width = 100 };
            this.txtIFCode = new TextBox { Width = 120 };
            this.dtpFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
            this.dtpTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
            this.btnSearch = new Button { Name = "btnSearch", Text = "查询" };
            this.dgvLog = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblIFType", Text = "接口类型", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtIFType,
                new Label { Name = "lblIFCode", Text = "接口代码", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.txtIFCode,
                new Label { Name = "lblDate", Text = "日期", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.dtpFrom, this.dtpTo, this.btnSearch });
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.AddRange(new Control[] { this.dgvLog, top });
            this.Name = "frm_MFG_InterfaceLog";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "接口日志查询";
        }
    }
}
