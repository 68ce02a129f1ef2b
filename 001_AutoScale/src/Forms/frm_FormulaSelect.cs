/*
 * Lists recipes in a grid, filters them by code as the user types, and on double-click records the
 * chosen recipe for the line number passed to the constructor, then raises FormulaSelectEvent with
 * the recipe code. Load checks the shared database-error flag before anything else and closes the
 * form if it is set. Otherwise BindFormulas fills dtFormulas, which stays the unfiltered source
 * that the text-box filter wraps in a new DataView. A double-click first asks the business layer
 * whether the line already has that recipe and refuses duplicates. Only a successful add raises
 * the event.
 */
using AutoScale.BLL.Forms;
using AutoScale.Business.Common;
using SystemClass = AutoScale.Business.Common.SystemClass;
using AutoScale.Model;
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    public partial class frm_FormulaSelect : Form
    {
        #region "字段"
        /// <summary>
        /// 线号
        /// </summary>
        private string _LineNo;
        /// <summary>
        /// 配方
        /// </summary>
        private DataTable dtFormulas;
        /// <summary>
        /// 飞方配方复核
        /// </summary>
        private B_FormulaRecheck bFormulaRecheck = new B_FormulaRecheck();
        #endregion

        #region "实现"
        /// <summary>
        /// 选择配方代理
        /// </summary>
        /// <param name="FormulaCode"></param>
        public delegate void FormulaSelectArgs(string FormulaCode);
        /// <summary>
        ///选择配方事件
        /// </summary>
        public event FormulaSelectArgs FormulaSelectEvent;
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public frm_FormulaSelect()
        {
            // With this constructor _LineNo stays null, and that null is what the double-click
            // handler passes to the duplicate check and the add call.
            InitializeComponent();
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="LineNo"></param>
        public frm_FormulaSelect(string LineNo)
        {
            InitializeComponent();
            // The line number is used for both the duplicate lookup and the insert, so both calls
            // always refer to the same line.
            _LineNo = LineNo;
        }

        private void frm_FormulaSelect_Load(object sender, EventArgs e)
        {
            try
            {
                // ManualScalePC02 refreshes this flag from its periodic connection test, so a
                // recent outage closes the form before any query is attempted.
                if (SystemClass.RealTimeValue.MachineAlarm.DataBaseError)
                {
                    MessageBox.Show("数据库连接异常");
                    this.Close();
                    return;
                }
                // BindFormulas rethrows, so a failed query lands in the catch below as a message
                // box and the form stays open with an empty grid.
                BindFormulas();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 绑定配方
        /// </summary>
        public void BindFormulas()
        {
            try
            {
                // The table is kept in a field so that clearing the filter can rebind it without
                // querying again.
                dtFormulas = bFormulaRecheck.GetFormulas();
                // With auto-generation off, only the designer's columns appear, each matched by
                // DataPropertyName; the FGUID column reads the "GUID" field.
                dgvFormula.AutoGenerateColumns = false;
                dgvFormula.DataSource = dtFormulas;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void dgvFormula_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // The grid allows one full-row selection, so the handler reads the selected row
                // rather than e.RowIndex and does nothing when no row is selected.
                if (dgvFormula.SelectedRows.Count > 0)
                {
                    FormulaRecheckModel model = new FormulaRecheckModel();
                    model.FormulaGuid = dgvFormula.SelectedRows[0].Cells["FGUID"].Value.ToString();
                    // A null cell gives a tolerance of 0; otherwise the cell value is converted,
                    // so a cell holding 0.5 gives 0.5m.
                    model.Tolerance = dgvFormula.SelectedRows[0].Cells["Tolerance"].Value != null ? Convert.ToDecimal(dgvFormula.SelectedRows[0].Cells["Tolerance"].Value) : 0;
                    string FormulaCode = dgvFormula.SelectedRows[0].Cells["FormulaCode"].Value.ToString();
                    // Any returned row for this line and recipe GUID counts as already added; the
                    // user is told and the method returns before the insert.
                    DataTable dtFormulaRecheckParams= bFormulaRecheck.GetFormulaRecheckParams(_LineNo,model.FormulaGuid);
                    if ((dtFormulaRecheckParams != null) && (dtFormulaRecheckParams.Rows.Count>0))
                    {
                        MessageBox.Show(string.Format("{0}产线已添加配方{1}", _LineNo,FormulaCode));
                        return;
                    }
                    // The event fires only when the add reports true; a false result ends
                    // silently.
                    bool result = bFormulaRecheck.AddFormulaRecheckParams(_LineNo, model);
                    if (result)
                    {
                        if (FormulaSelectEvent != null)
                            FormulaSelectEvent(FormulaCode);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void txtFormula_TextChanged(object sender, EventArgs e)
        {
            string FormulaCode = txtFormula.Text.Trim().ToString();
            // Empty or whitespace-only input rebinds the full table.
            if (string.IsNullOrEmpty(FormulaCode))
            {
                dgvFormula.DataSource = dtFormulas;
            }
            else
            {
                DataView dtV = new DataView(dtFormulas);
                // Typing A%1 produces the filter FormulaCode like '%A[%]1%', which matches codes
                // containing the literal text A%1.
                dtV.RowFilter = "FormulaCode like '%" + EscapeLikeValue(FormulaCode) + "%'";
                dgvFormula.DataSource = dtV;
            }
        }
        /// <summary>
        /// 转义筛选条件中的特殊字符
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeLikeValue(string value)
        {
            // Each of [ ] * % is wrapped in brackets so the DataView filter reads it literally,
            // and a single quote is doubled so it stays inside the quoted literal, turning O'K
            // into O''K.
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '[' || c == ']' || c == '*' || c == '%')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
