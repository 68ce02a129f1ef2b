namespace AutoScale.Forms
{
    partial class frm_FormulaSelect
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgvFormula = new System.Windows.Forms.DataGridView();
            this.txtFormula = new System.Windows.Forms.TextBox();
            this.id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FGUID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FormulaCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FormulaName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MaterialTotalWeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Tolerance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFormula)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvFormula
            // 
            this.dgvFormula.AllowUserToAddRows = false;
            this.dgvFormula.AllowUserToDeleteRows = false;
            this.dgvFormula.AllowUserToResizeRows = false;
            this.dgvFormula.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvFormula.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvFormula.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvFormula.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.id,
            this.FGUID,
            this.FormulaCode,
            this.FormulaName,
            this.MaterialTotalWeight,
            this.Tolerance});
            this.dgvFormula.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvFormula.GridColor = System.Drawing.Color.White;
            this.dgvFormula.Location = new System.Drawing.Point(0, 21);
            this.dgvFormula.MultiSelect = false;
            this.dgvFormula.Name = "dgvFormula";
            this.dgvFormula.RowHeadersVisible = false;
            this.dgvFormula.RowTemplate.Height = 23;
            this.dgvFormula.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvFormula.Size = new System.Drawing.Size(484, 398);
            this.dgvFormula.TabIndex = 5;
            this.dgvFormula.TabStop = false;
            this.dgvFormula.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvFormula_CellMouseDoubleClick);
            // 
            // txtFormula
            // 
            this.txtFormula.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtFormula.Location = new System.Drawing.Point(0, 0);
            this.txtFormula.Name = "txtFormula";
            this.txtFormula.Size = new System.Drawing.Size(484, 21);
            this.txtFormula.TabIndex = 4;
            this.txtFormula.TextChanged += new System.EventHandler(this.txtFormula_TextChanged);
            // 
            // id
            // 
            this.id.DataPropertyName = "id";
            this.id.HeaderText = "id";
            this.id.Name = "id";
            this.id.ReadOnly = true;
            this.id.Visible = false;
            // 
            // FGUID
            // 
            this.FGUID.DataPropertyName = "GUID";
            this.FGUID.HeaderText = "GUID";
            this.FGUID.Name = "FGUID";
            this.FGUID.ReadOnly = true;
            this.FGUID.Visible = false;
            // 
            // FormulaCode
            // 
            this.FormulaCode.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.FormulaCode.DataPropertyName = "FormulaCode";
            this.FormulaCode.HeaderText = "配方编号";
            this.FormulaCode.Name = "FormulaCode";
            this.FormulaCode.ReadOnly = true;
            this.FormulaCode.Width = 120;
            // 
            // FormulaName
            // 
            this.FormulaName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.FormulaName.DataPropertyName = "FormulaName";
            this.FormulaName.HeaderText = "配方名称";
            this.FormulaName.Name = "FormulaName";
            this.FormulaName.ReadOnly = true;
            this.FormulaName.Width = 120;
            // 
            // MaterialTotalWeight
            // 
            this.MaterialTotalWeight.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.MaterialTotalWeight.DataPropertyName = "MaterialTotalWeight";
            dataGridViewCellStyle2.Format = "N1";
            this.MaterialTotalWeight.DefaultCellStyle = dataGridViewCellStyle2;
            this.MaterialTotalWeight.HeaderText = "原料总重(g)";
            this.MaterialTotalWeight.Name = "MaterialTotalWeight";
            this.MaterialTotalWeight.ReadOnly = true;
            this.MaterialTotalWeight.Width = 120;
            // 
            // Tolerance
            // 
            this.Tolerance.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Tolerance.DataPropertyName = "Tolerance";
            this.Tolerance.HeaderText = "超差(g)";
            this.Tolerance.Name = "Tolerance";
            this.Tolerance.ReadOnly = true;
            // 
            // frm_FormulaSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 419);
            this.Controls.Add(this.dgvFormula);
            this.Controls.Add(this.txtFormula);
            this.Name = "frm_FormulaSelect";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "配方选择";
            this.Load += new System.EventHandler(this.frm_FormulaSelect_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvFormula)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvFormula;
        private System.Windows.Forms.TextBox txtFormula;
        private System.Windows.Forms.DataGridViewTextBoxColumn id;
        private System.Windows.Forms.DataGridViewTextBoxColumn FGUID;
        private System.Windows.Forms.DataGridViewTextBoxColumn FormulaCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn FormulaName;
        private System.Windows.Forms.DataGridViewTextBoxColumn MaterialTotalWeight;
        private System.Windows.Forms.DataGridViewTextBoxColumn Tolerance;
    }
}
