/*
 * Lists the databases on the server named in the host box, then backs up, clears and removes the
 * file data of the checked databases for one chosen month. The host text is copied into
 * SqlDatabase.DBIP and B_DBDataClear fills the grid. A click on a row's checkbox cell picks the
 * backup folder. The delete button checks the host and the selection, asks for confirmation, and
 * hands a ClearTask to a waiting box. ClearTask calls SuccessOrFail, which uses the month and
 * backup folder stored in the form's fields. Messages come from the inherited dtLang table, with
 * built-in fallback text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using FrmTemp = UserAuthority.frm_template;

namespace DBDataClear
{
    public class DBDataClear : FrmTemp
    {
        /// <summary>
        /// Business object that lists, backs up and clears databases, and deletes their files;
        /// every database call goes through this one instance.
        /// </summary>
        private B_DBDataClear m_DBDataClear = new B_DBDataClear();

        /// <summary>
        /// 数据库业务文件备份路径
        /// </summary>
        private string strBackFilePath = string.Empty;
        /// <summary>
        /// Holds the message currently being shown; SuccessOrFail also stores a caught exception's
        /// message here.
        /// </summary>
        private string strErrInfo = string.Empty;

        /// <summary>
        /// Scratch result of the latest dtLang.Select lookup; it is overwritten by every message
        /// lookup.
        /// </summary>
        private DataRow[] tempRows;
        /// <summary>
        /// Month number set by btn_Del_Click just before the clear task runs, then read by
        /// SuccessOrFail; it stays 0 until then.
        /// </summary>
        private int month=0;
        /// <summary>
        /// The lblDel text captured at load, used as a format template whose {0} receives the
        /// selected month.
        /// </summary>
        private string strDel = string.Empty;

        private System.ComponentModel.IContainer components = null;
        private GroupBox gbDBList;
        private DataGridView dgv_DBlist;
        private TextBox txtIPHost;
        private Label lblIPHost;
        private Label lblMonth;
        private ComboBox cbo_month;
        private Button btn_Del;
        private Label lblDel;
        private DataGridViewCheckBoxColumn checkBoxColumn;
        private DataGridViewTextBoxColumn DBName;
        private DataGridViewTextBoxColumn DBPath;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DBDataClear()
        {
            InitializeComponent();
        }

        public DBDataClear(string language)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the base form receives the language once the
            // controls exist.
            base.Language = language;
        }

        /// <summary>
        /// 窗口载入触发(初始化月份下拉列表和数据库列表)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DBDataClear_Load(object sender, EventArgs e)
        {
            try
            {
                // Must run before ClearDateBind: binding the combo box raises
                // SelectedIndexChanged, which formats strDel.
                strDel = lblDel.Text;
                ClearDateBind();
                LoadDataBase();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 右键单击数据库IP文本框时才允许修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                txtIPHost.ReadOnly = false;
            }
        }

        /// <summary>
        /// 修改IP后直接加载数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (!txtIPHost.ReadOnly)
                {
                    txtIPHost.ReadOnly = true;
                    // Reload happens only when the box was unlocked by a right-click, and it
                    // relocks the box first.
                    LoadDataBase();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 点击数据库行时获取备份路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_DBlist_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Header cells report index -1 and are ignored.
                if (e.RowIndex == -1 || e.ColumnIndex == -1) return;
                if (e.ColumnIndex == 0)
                {
                    // Only a click on the checkbox column sets the folder, so the value comes from
                    // the most recently clicked row and serves every checked database. For
                    // example, "D:\Data\shop.mdf" becomes "D:\Data". A path with no backslash
                    // makes LastIndexOf return -1, and Substring then throws, which the catch
                    // shows.
                    strBackFilePath = dgv_DBlist.Rows[e.RowIndex].Cells["DBPath"].Value.ToString();
                    strBackFilePath = strBackFilePath.Substring(0, strBackFilePath.LastIndexOf("\\"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 选择月份
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbo_month_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // SelectedValue is null while the data source is being attached.
                if (cbo_month.SelectedValue == null) return;
                lblDel.Text = string.Format(strDel, cbo_month.SelectedValue.ToString());
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 清除所选月份的数据（数据库中的数据和文件数据）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Del_Click(object sender, EventArgs e)
        {
            try
            {
                ClearTask clearTask = new ClearTask();
                clearTask.Owner = this;
                strErrInfo = string.Empty;

                if (!CheckIPAddress(txtIPHost.Text.Trim()))
                {
                    // Each message is looked up by ControlName in the language table, with the
                    // literal text used when no row matches. Here the label text fills the {0}.
                    tempRows = dtLang.Select("ControlName='IDS_Script_WrongFormatIP'");
                    strErrInfo = tempRows.Length > 0 ? tempRows[0]["Text"].ToString() : "IP错误,保存到“{0}”失败！请检查数据库配置文件！";
                    strErrInfo = string.Format(strErrInfo, lblIPHost.Text);
                    MessageBox.Show(strErrInfo);
                    return;
                }
                ArrayList arrDBName = GetDBNameList();
                clearTask.DataBaseNameList = arrDBName;

                if (arrDBName.Count == 0)
                {
                    tempRows = dtLang.Select("ControlName='IDS_NoDBSelect'");
                    strErrInfo = tempRows.Length > 0 ? tempRows[0]["Text"].ToString() : "没有数据库被选择！";
                    MessageBox.Show(strErrInfo);
                    return;
                }

                tempRows = dtLang.Select("ControlName='IDS_ConfirmQuestion'");
                strErrInfo = tempRows.Length > 0 ? tempRows[0]["Text"].ToString() : "确认要进行操作(该操作不可逆転)？";

                if (MessageBox.Show(strErrInfo, "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
                // The header item "年月" and the blank row are not numbers, so Convert throws and
                // the outer catch shows the error. Only "01" to "12" get past this line.
                month = Convert.ToInt32(cbo_month.SelectedValue.ToString());

                // Preset to true, then replaced by what Run assigns from SuccessOrFail. The
                // message below is chosen from the value it holds after the waiting box is built.
                clearTask.isDataSuc = true;
                frmWaitingBox waitingBox = new frmWaitingBox(new EventHandler<EventArgs>(clearTask.Run));

                if (clearTask.isDataSuc)
                {
                    tempRows = dtLang.Select("ControlName='IDS_Succeed'");
                    strErrInfo = tempRows.Length > 0 ? tempRows[0]["Text"].ToString() : "进行成功！";
                    MessageBox.Show(strErrInfo);
                }
                else
                {
                    tempRows = dtLang.Select("ControlName='IDS_Failed'");
                    strErrInfo = tempRows.Length > 0 ? tempRows[0]["Text"].ToString() : "进行失败！";
                    MessageBox.Show(strErrInfo);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 绑定月份下拉列表
        /// </summary>
        public void ClearDateBind()
        {
            try
            {
                // Rows in order: the "年月" header, a blank row, then "12" down to "01", each
                // zero-padded to two digits.
                DataTable dt = new DataTable();
                //添加带“年月”
                dt.Columns.Add("Text", typeof(string));
                DataRow dr = dt.NewRow();
                dr["Text"] = "年月";
                dt.Rows.Add(dr);
                //添加空白行
                dr = dt.NewRow();
                dr["Text"] = "";
                dt.Rows.Add(dr);
                //先添加12,再添加11,10,9,8,7,6,5,4,3,2,1
                for (int i = 12; i >0; i--)
                {
                    dr = dt.NewRow();
                    if( i<10)
                        dr["Text"] = "0"+i.ToString();
                    else
                        dr["Text"] = i.ToString();
                    dt.Rows.Add(dr);
                }

                cbo_month.ValueMember = "Text";
                cbo_month.DisplayMember = "Text";
                cbo_month.DataSource = dt;
                //设置默认值为“年月”
                cbo_month.SelectedValue = "年月";
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 加载数据库列表
        /// </summary>
        private void LoadDataBase()
        {
            try
            {
                // Nothing loads while the box is empty, so the grid keeps its previous contents.
                if (string.IsNullOrWhiteSpace(txtIPHost.Text.Trim())) return;
                // Sets a static value, so every later SqlDatabase user in the process targets this
                // host.
                SqlDatabase.DBIP = txtIPHost.Text.Trim();
                DataTable dtDBList = m_DBDataClear.GetSysDataBase();
                // With auto-generation off, only the designer columns appear; DBName and DBPath
                // bind by DataPropertyName, and the checkbox column stays unbound.
                dgv_DBlist.AutoGenerateColumns = false;
                dgv_DBlist.DataSource = dtDBList;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查IP地址是否符合规格
        /// </summary>
        /// <param name="ipString"></param>
        /// <returns></returns>
        private bool CheckIPAddress(string ipString)
        {
            bool result = false;
            try
            {
                // The only test is whether the text contains a backslash: "server\instance"
                // passes, a plain host name does not.
                if (ipString.Contains("\\"))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch
            {
                throw;
            }

            return result;

        }

        /// <summary>
        /// 获取选择的数据库名称列表
        /// </summary>
        /// <returns></returns>
        private ArrayList GetDBNameList()
        {
            try
            {
                ArrayList aryList = new ArrayList();

                foreach (DataGridViewRow row in dgv_DBlist.Rows)
                {
                    // Checkbox cells that were never touched hold null and are skipped. Others
                    // hold a bool, whose ToString gives "True" or "False" for Convert.ToBoolean.
                    if (row.Cells["checkBoxColumn"].Value != null && Convert.ToBoolean(row.Cells["checkBoxColumn"].Value.ToString()))
                    {
                        aryList.Add(row.Cells["DBName"].Value.ToString());//只添加被选中的
                    }
                }

                return aryList;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 数据库备份 & 清除数据库和文件数据
        /// </summary>
        /// <param name="arrDBName"></param>
        /// <returns></returns>
        private bool SuccessOrFail(ArrayList arrDBName)
        {
            // Steps run in order: backup, then database clear, then file clear. The clear steps
            // run only when the backup succeeds. The result is true only when all three return
            // true, and an empty list returns false. Any exception is stored in strErrInfo and
            // yields false.
            try
            {
                bool blnBackup = false;
                bool blnDBClear = false;
                bool blnFileClear = false;
                if (arrDBName.Count > 0)
                {
                    //1数据库备份
                    // strBackFilePath is the data folder without its separator, e.g. "D:\Data".
                    string destDir = strBackFilePath + "\\RecordFile\\";
                    // For "D:\Data" this gives "D:\Data\RecordFile\", which is created if absent.
                    destDir = CreateDestDir(destDir);
                    blnBackup = m_DBDataClear.DBBackup(arrDBName, destDir);

                    if (blnBackup)
                    {
                        //2清除数据库数据
                        blnDBClear = m_DBDataClear.DBDataClear(arrDBName, month);
                        //3清除文件数据
                        blnFileClear = m_DBDataClear.DBFileClear(arrDBName);
                    }

                }

                if (blnBackup && blnDBClear != false && blnFileClear ) return true; else return false;
            }
            catch(Exception ex)
            {
                strErrInfo = ex.Message;
                return false;
                
            }
        }


        /// <summary>
        /// 返回创建好的文件路径
        /// </summary>
        /// <param name="destDir"></param>
        private string CreateDestDir(string destDir)
        {
            string newDestDir = destDir;
            try
            {
                if (!Directory.Exists(newDestDir))
                    Directory.CreateDirectory(newDestDir);

                // Appends a separator only when the path does not already end with one, so a path
                // that already ends with one is returned unchanged.
                if (newDestDir[newDestDir.Length - 1] != Path.DirectorySeparatorChar)
                    newDestDir += Path.DirectorySeparatorChar;
            }
            catch
            {
                throw;
            }

            return newDestDir;
        }

        /// <summary>
        /// 清理所使用的资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The inherited dtLang is wrapped in BeginInit/EndInit with the grid, and
        /// the handlers for load, grid click, month change, button click and the host box's mouse
        /// events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBDataClear));
            this.gbDBList = new GroupBox();
            this.dgv_DBlist = new DataGridView();
            this.checkBoxColumn = new DataGridViewCheckBoxColumn();
            this.DBName = new DataGridViewTextBoxColumn();
            this.DBPath = new DataGridViewTextBoxColumn();
            this.txtIPHost = new TextBox();
            this.lblIPHost = new Label();
            this.lblMonth = new Label();
            this.cbo_month = new ComboBox();
            this.btn_Del = new Button();
            this.lblDel = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).BeginInit();
            this.gbDBList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_DBlist)).BeginInit();
            this.SuspendLayout();
            // 
            // gbDBList
            // 
            this.gbDBList.Controls.Add(this.dgv_DBlist);
            this.gbDBList.Location = new System.Drawing.Point(12, 61);
            this.gbDBList.Name = "gbDBList";
            this.gbDBList.Size = new System.Drawing.Size(487, 150);
            this.gbDBList.TabIndex = 25;
            this.gbDBList.TabStop = false;
            this.gbDBList.Text = string.Empty;
            // 
            // dgv_DBlist
            // 
            this.dgv_DBlist.AllowUserToAddRows = false;
            this.dgv_DBlist.AllowUserToDeleteRows = false;
            this.dgv_DBlist.AllowUserToResizeRows = false;
            this.dgv_DBlist.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv_DBlist.BackgroundColor = System.Drawing.Color.White;
            this.dgv_DBlist.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_DBlist.Columns.AddRange(new DataGridViewColumn[] {
            this.checkBoxColumn,
            this.DBName,
            this.DBPath});
            this.dgv_DBlist.Dock = DockStyle.Fill;
            this.dgv_DBlist.EditMode = DataGridViewEditMode.EditOnEnter;
            this.dgv_DBlist.Location = new System.Drawing.Point(3, 17);
            this.dgv_DBlist.MultiSelect = false;
            this.dgv_DBlist.Name = "dgv_DBlist";
            this.dgv_DBlist.RowHeadersVisible = false;
            this.dgv_DBlist.RowHeadersWidth = 65;
            this.dgv_DBlist.RowTemplate.Height = 23;
            this.dgv_DBlist.Size = new System.Drawing.Size(481, 130);
            this.dgv_DBlist.TabIndex = 1;
            this.dgv_DBlist.CellClick += new DataGridViewCellEventHandler(this.dgv_DBlist_CellClick);
            // 
            // checkBoxColumn
            // 
            this.checkBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.checkBoxColumn.HeaderText = string.Empty;
            this.checkBoxColumn.Name = "checkBoxColumn";
            this.checkBoxColumn.Width = 60;
            // 
            // DBName
            // 
            this.DBName.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.DBName.DataPropertyName = "DBName";
            this.DBName.HeaderText = string.Empty;
            this.DBName.Name = "DBName";
            this.DBName.ReadOnly = true;
            this.DBName.Width = 110;
            // 
            // DBPath
            // 
            this.DBPath.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.DBPath.DataPropertyName = "DBPath";
            this.DBPath.HeaderText = string.Empty;
            this.DBPath.Name = "DBPath";
            this.DBPath.ReadOnly = true;
            this.DBPath.Width = 260;
            // 
            // txtIPHost
            // 
            this.txtIPHost.Location = new System.Drawing.Point(15, 24);
            this.txtIPHost.Name = "txtIPHost";
            this.txtIPHost.ReadOnly = true;
            this.txtIPHost.Size = new System.Drawing.Size(481, 21);
            this.txtIPHost.TabIndex = 27;
            this.txtIPHost.Text = string.Empty;
            this.txtIPHost.MouseDoubleClick += new MouseEventHandler(this.txt_MouseDoubleClick);
            this.txtIPHost.MouseDown += new MouseEventHandler(this.txt_MouseDown);
            // 
            // lblIPHost
            // 
            this.lblIPHost.AutoSize = true;
            this.lblIPHost.ImeMode = ImeMode.NoControl;
            this.lblIPHost.Location = new System.Drawing.Point(13, 9);
            this.lblIPHost.Name = "lblIPHost";
            this.lblIPHost.Size = new System.Drawing.Size(101, 12);
            this.lblIPHost.TabIndex = 26;
            this.lblIPHost.Text = string.Empty;
            // 
            // lblMonth
            // 
            this.lblMonth.AutoSize = true;
            this.lblMonth.Location = new System.Drawing.Point(13, 222);
            this.lblMonth.Name = "lblMonth";
            this.lblMonth.Size = new System.Drawing.Size(125, 12);
            this.lblMonth.TabIndex = 28;
            this.lblMonth.Text = string.Empty;
            // 
            // cbo_month
            // 
            this.cbo_month.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbo_month.FormattingEnabled = true;
            this.cbo_month.Location = new System.Drawing.Point(15, 237);
            this.cbo_month.Name = "cbo_month";
            this.cbo_month.Size = new System.Drawing.Size(74, 20);
            this.cbo_month.TabIndex = 29;
            this.cbo_month.SelectedIndexChanged += new EventHandler(this.cbo_month_SelectedIndexChanged);
            // 
            // btn_Del
            // 
            this.btn_Del.Location = new System.Drawing.Point(417, 270);
            this.btn_Del.Name = "btn_Del";
            this.btn_Del.Size = new System.Drawing.Size(75, 23);
            this.btn_Del.TabIndex = 30;
            this.btn_Del.Text = string.Empty;
            this.btn_Del.UseVisualStyleBackColor = true;
            this.btn_Del.Click += new EventHandler(this.btn_Del_Click);
            // 
            // lblDel
            // 
            this.lblDel.AutoSize = true;
            this.lblDel.Location = new System.Drawing.Point(105, 240);
            this.lblDel.Name = "lblDel";
            this.lblDel.Size = new System.Drawing.Size(167, 12);
            this.lblDel.TabIndex = 31;
            this.lblDel.Text = string.Empty;
            // 
            // DBDataClear
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(504, 322);
            this.Controls.Add(this.lblDel);
            this.Controls.Add(this.btn_Del);
            this.Controls.Add(this.cbo_month);
            this.Controls.Add(this.lblMonth);
            this.Controls.Add(this.txtIPHost);
            this.Controls.Add(this.lblIPHost);
            this.Controls.Add(this.gbDBList);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "DBDataClear";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = string.Empty;
            this.Load += new EventHandler(this.DBDataClear_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).EndInit();
            this.gbDBList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_DBlist)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 在等待窗口中执行备份和清除
        /// </summary>
        private sealed class ClearTask
        {
            /// <summary>
            /// ClearTask is nested, so Run can call the owner's private SuccessOrFail. Owner and
            /// DataBaseNameList must be set before Run; its signature matches
            /// EventHandler&lt;EventArgs&gt; so it can be passed to the waiting box.
            /// </summary>
            public ArrayList DataBaseNameList;
            public bool isDataSuc;
            public DBDataClear Owner;

            public void Run(object obj, EventArgs args)
            {
                isDataSuc = Owner.SuccessOrFail(DataBaseNameList);
            }
        }
    }
}
