using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace DataBackupRestore
{
    /// <summary>
    /// 数据备份/还原: backs the ticked databases of the server up into a chosen folder, or restores the current
    /// database from a chosen backup file (its data files go to a chosen folder), through B_PCDataBackAndRestore.
    /// </summary>
    public class PCDataBackRestore : FrmTemp
    {
        private B_PCDataBackAndRestore bll = new B_PCDataBackAndRestore();
        private DataGridView dgvDataBase;
        private DataGridViewCheckBoxColumn colCheck;
        private DataGridViewTextBoxColumn DBName;
        private TextBox txtBackupPath;
        private Button btnBackupPath;
        private Button btnBackup;
        private TextBox txtRestoreFile;
        private Button btnRestoreFile;
        private TextBox txtRestorePath;
        private Button btnRestorePath;
        private Button btnRestore;

        public PCDataBackRestore(string language)
        {
            InitializeComponent();
            base.Language = language;
        }

        private void PCDataBackRestore_Load(object sender, EventArgs e)
        {
            try
            {
                // On failure the message is shown and the grid stays empty, so neither button has
                // anything to act on.
                dgvDataBase.DataSource = bll.GetSysDataBase();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>The data layer joins file names straight onto the folder, so it ends with a separator.</summary>
        private static string Folder(string path)
        {
            // Trimming comes first so that a trailing space cannot hide a separator from EndsWith:
            // "D:\bak " becomes "D:\bak\", and "D:\bak/" is returned unchanged.
            path = path.Trim();
            return path.EndsWith("\\") || path.EndsWith("/") ? path : path + Path.DirectorySeparatorChar;
        }

        private static void Browse(TextBox txt)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                if (dlg.ShowDialog() == DialogResult.OK)
                    txt.Text = dlg.SelectedPath;
        }

        private void btnBackupPath_Click(object sender, EventArgs e)
        {
            Browse(txtBackupPath);
        }

        private void btnRestorePath_Click(object sender, EventArgs e)
        {
            Browse(txtRestorePath);
        }

        private void btnRestoreFile_Click(object sender, EventArgs e)
        {
            // The filter shows .BAK files first, with an "all files" choice second.
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "*.BAK|*.BAK|*.*|*.*" })
                if (dlg.ShowDialog() == DialogResult.OK)
                    txtRestoreFile.Text = dlg.FileName;
        }

        private void btnBackup_Click(object sender, EventArgs e)
        {
            try
            {
                // This commits a checkbox edit that is still in progress; without it, the box
                // clicked last could still read its old value.
                dgvDataBase.EndEdit();
                ArrayList names = new ArrayList();
                foreach (DataGridViewRow row in dgvDataBase.Rows)
                    if (Convert.ToBoolean(row.Cells["colCheck"].Value))
                        names.Add(row.Cells["DBName"].Value.ToString());
                // Both the selection and the folder are checked before Folder is called, so an
                // empty path never becomes a lone separator.
                if (names.Count == 0 || txtBackupPath.Text.Trim() == "")
                {
                    MessageBox.Show(GetLangName("msgSelect", "请选择数据库和路径"));
                    return;
                }
                // One DateTime.Now is passed for the whole call, so every database in one backup
                // gets the same time.
                bool ok = bll.DataBaseBackup(names, Folder(txtBackupPath.Text), DateTime.Now);
                MessageBox.Show(ok ? GetLangName("msgBackupOK", "备份成功") : GetLangName("msgBackupNG", "备份失败"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            try
            {
                // Restore uses the current row, not the ticked boxes; the checkboxes affect backup
                // only.
                if (dgvDataBase.CurrentRow == null || txtRestoreFile.Text.Trim() == "" || txtRestorePath.Text.Trim() == "")
                {
                    MessageBox.Show(GetLangName("msgSelect", "请选择数据库和路径"));
                    return;
                }
                bool ok = bll.RestoreDataBase(txtRestoreFile.Text.Trim(), dgvDataBase.CurrentRow.Cells["DBName"].Value.ToString(), Folder(txtRestorePath.Text));
                MessageBox.Show(ok ? GetLangName("msgRestoreOK", "还原成功") : GetLangName("msgRestoreNG", "还原失败"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.colCheck = new DataGridViewCheckBoxColumn { Name = "colCheck", HeaderText = "", Width = 40 };
            this.DBName = new DataGridViewTextBoxColumn { Name = "DBName", DataPropertyName = "DBName", HeaderText = "数据库", ReadOnly = true,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
            this.dgvDataBase = new DataGridView { Name = "dgvDataBase", Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false,
                AllowUserToDeleteRows = false, RowHeadersVisible = false, MultiSelect = false, BackgroundColor = System.Drawing.Color.White };
            this.dgvDataBase.Columns.AddRange(new DataGridViewColumn[] { this.colCheck, this.DBName });
            this.txtBackupPath = new TextBox { Name = "txtBackupPath", Location = new System.Drawing.Point(10, 12), Width = 280 };
            this.btnBackupPath = new Button { Name = "btnBackupPath", Text = "...", Location = new System.Drawing.Point(295, 10), Width = 30 };
            this.btnBackup = new Button { Name = "btnBackup", Text = "备份", Location = new System.Drawing.Point(335, 10), Width = 90 };
            this.txtRestoreFile = new TextBox { Name = "txtRestoreFile", Location = new System.Drawing.Point(10, 44), Width = 280 };
            this.btnRestoreFile = new Button { Name = "btnRestoreFile", Text = "...", Location = new System.Drawing.Point(295, 42), Width = 30 };
            this.txtRestorePath = new TextBox { Name = "txtRestorePath", Location = new System.Drawing.Point(10, 76), Width = 280 };
            this.btnRestorePath = new Button { Name = "btnRestorePath", Text = "...", Location = new System.Drawing.Point(295, 74), Width = 30 };
            this.btnRestore = new Button { Name = "btnRestore", Text = "还原", Location = new System.Drawing.Point(335, 58), Width = 90 };
            Panel pnl = new Panel { Dock = DockStyle.Bottom, Height = 110 };
            pnl.Controls.AddRange(new Control[] { this.txtBackupPath, this.btnBackupPath, this.btnBackup, this.txtRestoreFile, this.btnRestoreFile,
                this.txtRestorePath, this.btnRestorePath, this.btnRestore });
            this.btnBackupPath.Click += new EventHandler(this.btnBackupPath_Click);
            this.btnBackup.Click += new EventHandler(this.btnBackup_Click);
            this.btnRestoreFile.Click += new EventHandler(this.btnRestoreFile_Click);
            this.btnRestorePath.Click += new EventHandler(this.btnRestorePath_Click);
            this.btnRestore.Click += new EventHandler(this.btnRestore_Click);
            this.ClientSize = new System.Drawing.Size(440, 400);
            this.Controls.AddRange(new Control[] { this.dgvDataBase, pnl });
            this.Name = "PCDataBackRestore";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "数据备份/还原";
            this.Load += new EventHandler(this.PCDataBackRestore_Load);
        }
    }
}
