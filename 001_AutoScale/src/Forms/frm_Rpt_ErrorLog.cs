using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using System;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 报警记录查询: the alarm log of a period, of one alarm group or of all.
    /// </summary>
    public class frm_Rpt_ErrorLog : FrmTemp
    {
        private B_Rpt_ErrorLog bll = new B_Rpt_ErrorLog();
        private ComboBox cboAlarmGroup;
        private DateTimePicker dtpFrom;
        private DateTimePicker dtpTo;
        private Button btnSearch;
        private DataGridView dgvAlarm;

        public frm_Rpt_ErrorLog()
        {
            InitializeComponent();
        }

        private void frm_Rpt_ErrorLog_Load(object sender, EventArgs e)
        {
            try
            {
                cboAlarmGroup.DataSource = bll.GetAlarmGroup();
                // No group is selected at first, so the search sends an empty group.
                cboAlarmGroup.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // The search still runs when the groups could not be loaded.
            btnSearch_Click(sender, e);
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // The range runs from midnight of the from-date to 23:59:59 of the to-date.
                dgvAlarm.DataSource = bll.GetAlarmLog(dtpFrom.Value.Date, dtpTo.Value.Date.AddDays(1).AddSeconds(-1),
                    cboAlarmGroup.SelectedValue == null ? "" : cboAlarmGroup.SelectedValue.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.cboAlarmGroup = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150, DisplayMember = "GroupDescription", ValueMember = "AlarmGroup" };
            this.dtpFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
            this.dtpTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
            this.btnSearch = new Button { Name = "btnSearch", Text = "查询" };
            this.dgvAlarm = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, BackgroundColor = System.Drawing.Color.White };
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] { new Label { Name = "lblAlarmGroup", Text = "报警分组", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.cboAlarmGroup,
                new Label { Name = "lblDate", Text = "日期", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, this.dtpFrom, this.dtpTo, this.btnSearch });
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.AddRange(new Control[] { this.dgvAlarm, top });
            this.Name = "frm_Rpt_ErrorLog";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "报警记录查询";
            this.Load += new EventHandler(this.frm_Rpt_ErrorLog_Load);
        }
    }
}
