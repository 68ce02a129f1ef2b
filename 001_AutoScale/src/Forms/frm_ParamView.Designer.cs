namespace AutoScale.Forms
{
    partial class frm_ParamView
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
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgvWeighing = new System.Windows.Forms.DataGridView();
            this.WorkOrderNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Batch = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FormulaNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FormulaName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MaterialNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MaterialName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WeighingValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cms_ParamView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiSave = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDelete = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvWeighing)).BeginInit();
            this.cms_ParamView.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvWeighing
            // 
            this.dgvWeighing.AllowUserToAddRows = false;
            this.dgvWeighing.AllowUserToDeleteRows = false;
            this.dgvWeighing.AllowUserToResizeRows = false;
            this.dgvWeighing.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvWeighing.BackgroundColor = System.Drawing.Color.White;
            this.dgvWeighing.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvWeighing.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.WorkOrderNo,
            this.Batch,
            this.FormulaNo,
            this.FormulaName,
            this.MaterialNo,
            this.MaterialName,
            this.WeighingValue});
            this.dgvWeighing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvWeighing.Location = new System.Drawing.Point(0, 0);
            this.dgvWeighing.Name = "dgvWeighing";
            this.dgvWeighing.RowHeadersVisible = false;
            this.dgvWeighing.RowTemplate.Height = 23;
            this.dgvWeighing.Size = new System.Drawing.Size(840, 649);
            this.dgvWeighing.TabIndex = 1;
            this.dgvWeighing.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvWeighing_CellMouseDown);
            this.dgvWeighing.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgvWeighing_MouseDown);
            // 
            // WorkOrderNo
            // 
            this.WorkOrderNo.DataPropertyName = "WorkOrderNo";
            this.WorkOrderNo.HeaderText = "工单编号";
            this.WorkOrderNo.Name = "WorkOrderNo";
            this.WorkOrderNo.ReadOnly = true;
            // 
            // Batch
            // 
            this.Batch.DataPropertyName = "Batch";
            this.Batch.HeaderText = "批次";
            this.Batch.Name = "Batch";
            this.Batch.ReadOnly = true;
            // 
            // FormulaNo
            // 
            this.FormulaNo.DataPropertyName = "FormulaNo";
            this.FormulaNo.HeaderText = "配方编号";
            this.FormulaNo.Name = "FormulaNo";
            this.FormulaNo.ReadOnly = true;
            // 
            // FormulaName
            // 
            this.FormulaName.DataPropertyName = "FormulaName";
            dataGridViewCellStyle1.Format = "N1";
            this.FormulaName.DefaultCellStyle = dataGridViewCellStyle1;
            this.FormulaName.HeaderText = "配方名称";
            this.FormulaName.Name = "FormulaName";
            this.FormulaName.ReadOnly = true;
            // 
            // MaterialNo
            // 
            this.MaterialNo.DataPropertyName = "MaterialNo";
            this.MaterialNo.HeaderText = "原料编号";
            this.MaterialNo.Name = "MaterialNo";
            this.MaterialNo.ReadOnly = true;
            // 
            // MaterialName
            // 
            this.MaterialName.DataPropertyName = "MaterialName";
            this.MaterialName.HeaderText = "原料名称";
            this.MaterialName.Name = "MaterialName";
            this.MaterialName.ReadOnly = true;
            // 
            // WeighingValue
            // 
            this.WeighingValue.DataPropertyName = "WeighingValue";
            this.WeighingValue.HeaderText = "重量(g)";
            this.WeighingValue.Name = "WeighingValue";
            // 
            // cms_ParamView
            // 
            this.cms_ParamView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSave,
            this.tsmiDelete});
            this.cms_ParamView.Name = "cms_ParamView";
            this.cms_ParamView.Size = new System.Drawing.Size(153, 70);
            // 
            // tsmiSave
            // 
            this.tsmiSave.Name = "tsmiSave";
            this.tsmiSave.Size = new System.Drawing.Size(152, 22);
            this.tsmiSave.Text = "存档(&S)";
            this.tsmiSave.Click += new System.EventHandler(this.tsmiSave_Click);
            // 
            // tsmiDelete
            // 
            this.tsmiDelete.Name = "tsmiDelete";
            this.tsmiDelete.Size = new System.Drawing.Size(152, 22);
            this.tsmiDelete.Text = "删除(&D)";
            this.tsmiDelete.Click += new System.EventHandler(this.tsmiDelete_Click);
            // 
            // frm_ParamView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(840, 649);
            this.Controls.Add(this.dgvWeighing);
            this.Name = "frm_ParamView";
            this.Text = "参数查看";
            this.Load += new System.EventHandler(this.frm_ParamView_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvWeighing)).EndInit();
            this.cms_ParamView.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvWeighing;
        private System.Windows.Forms.DataGridViewTextBoxColumn WorkOrderNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn Batch;
        private System.Windows.Forms.DataGridViewTextBoxColumn FormulaNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn FormulaName;
        private System.Windows.Forms.DataGridViewTextBoxColumn MaterialNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn MaterialName;
        private System.Windows.Forms.DataGridViewTextBoxColumn WeighingValue;
        private System.Windows.Forms.ContextMenuStrip cms_ParamView;
        private System.Windows.Forms.ToolStripMenuItem tsmiSave;
        private System.Windows.Forms.ToolStripMenuItem tsmiDelete;
    }
}
