using AutoScale.BLL.Forms;
using AutoScale.Forms.frmTemplates;
using AutoScale.Model;
using AutoScale.Model.XML;
using Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.Forms
{
    /// <summary>
    /// 系统参数设定. Without setting groups: the machine parameters of the channels (t_BAS_MachineParameter, g).
    /// With the groups a scale gives: one page a group, its items' values asked of the scale when the page is
    /// chosen (TagSelected), shown when the scale answers (RefreshDoubleValue) and written back through
    /// SaveDoubleValue. Each save raises ModifySystemConfig.
    /// </summary>
    public class frm_SystemConfig : FrmTemp
    {
        public delegate void delModifyFactoryConfig();
        public event delModifyFactoryConfig ModifySystemConfig;
        public delegate void SaveDoubleValueEventArgs(SystemSettingTypeEnum SystemSettingType, Dictionary<int, double> dicValue);
        public event SaveDoubleValueEventArgs SaveDoubleValue;
        public delegate void TagSelectedEventArgs(SystemSettingTypeEnum systemSettingType);
        public event TagSelectedEventArgs TagSelected;

        private B_SystemConfig bll = new B_SystemConfig();
        private List<SystemSettingGroup> systemSettingGroups;
        private string sLanguage;
        private List<WordCodeGroupModel> listWordCodeGroupModels;
        private TabControl tabGroups;
        private Button btnSave;

        /// <summary>
        /// Without setting groups, the form shows and saves the machine parameters.
        /// </summary>
        public frm_SystemConfig() : this(null, null, null)
        {
        }

        public frm_SystemConfig(List<SystemSettingGroup> _systemSettingGroups, string _Language, List<WordCodeGroupModel> _listWordCodeGroupModels)
        {
            systemSettingGroups = _systemSettingGroups;
            sLanguage = _Language;
            listWordCodeGroupModels = _listWordCodeGroupModels;
            InitializeComponent();
        }

        private static DataGridView Grid(string name)
        {
            return new DataGridView { Name = name, Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = System.Drawing.Color.White };
        }

        /// <summary>The item's text in the form's language from the word bank; its name when there is none.</summary>
        private string WordText(SystemSettingItem item)
        {
            // The first word bank entry with the item's word code, the form's language and
            // non-empty text wins.
            if (listWordCodeGroupModels != null)
                foreach (WordCodeGroupModel g in listWordCodeGroupModels)
                    if (g.WordCodes != null)
                        foreach (WordCodeModel w in g.WordCodes)
                            if (w.WordCode == item.WordCode && w.LanguageCode == sLanguage && !string.IsNullOrEmpty(w.LanguageText))
                                return w.LanguageText;
            return item.Name;
        }

        private void frm_SystemConfig_Load(object sender, EventArgs e)
        {
            try
            {
                // The machine parameter page has no Tag and the tab event is never hooked, so
                // TagSelected is never raised here.
                if (systemSettingGroups == null)
                {
                    DataGridView dgv = Grid("dgvMachineParameter");
                    dgv.DataSource = bll.GetMachineParameter();
                    TabPage page = new TabPage { Name = "tabMachineParameter", Text = "机台参数" };
                    page.Controls.Add(dgv);
                    tabGroups.TabPages.Add(page);
                    // The columns are set only after the grid is placed on a page in the form.
                    // Hiding pid keeps the key out of sight while btnSave_Click still reads it.
                    dgv.Columns["pid"].Visible = false;
                    dgv.Columns["ChannelNo"].ReadOnly = true;
                    return;
                }
                foreach (SystemSettingGroup g in systemSettingGroups)
                {
                    SystemSettingTypeEnum type;
                    DataTable dt = new DataTable(g.Name);
                    // ClientHandle is typed int because RefreshDoubleValue and btnSave_Click unbox
                    // it with (int).
                    dt.Columns.Add("ClientHandle", typeof(int));
                    dt.Columns.Add("Name");
                    dt.Columns.Add("Value");
                    if (g.ListItems != null)
                        foreach (SystemSettingItem item in g.ListItems)
                            dt.Rows.Add(item.ClientHandle, WordText(item), item.Value);
                    DataGridView dgv = Grid("dgv" + g.Name);
                    dgv.DataSource = dt;
                    TabPage page = new TabPage { Name = "tab" + g.Name, Text = g.Name };
                    // Only a group whose name parses as a SystemSettingTypeEnum gets a Tag. A page
                    // without one is never asked and never saved.
                    if (Enum.TryParse(g.Name, out type))
                        page.Tag = type;
                    page.Controls.Add(dgv);
                    tabGroups.TabPages.Add(page);
                    dgv.Columns["ClientHandle"].Visible = false;
                    dgv.Columns["Name"].ReadOnly = true;
                }
                // the pages' own selection while they are added asks nothing; the first page is asked here
                this.tabGroups.SelectedIndexChanged += new EventHandler(this.tabGroups_SelectedIndexChanged);
                tabGroups_SelectedIndexChanged(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void tabGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Nothing is asked when the page has no setting type or nobody listens.
            if (tabGroups.SelectedTab != null && tabGroups.SelectedTab.Tag != null && TagSelected != null)
                TagSelected((SystemSettingTypeEnum)tabGroups.SelectedTab.Tag);
        }

        /// <summary>
        /// Shows the values the scale gave for the page of that setting type (called from the scale's thread).
        /// </summary>
        public void RefreshDoubleValue(SystemSettingTypeEnum systemSettingType, Dictionary<int, double> dicValue)
        {
            // BeginInvoke does not wait. The dictionary is read later on the UI thread, so the
            // caller must not change it afterwards.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => RefreshDoubleValue(systemSettingType, dicValue)));
                return;
            }
            // Each page holds its grid as Controls[0]. Rows whose handle is missing from dicValue
            // keep their value.
            foreach (TabPage page in tabGroups.TabPages)
                if (page.Tag != null && (SystemSettingTypeEnum)page.Tag == systemSettingType)
                    foreach (DataRow dr in ((DataTable)((DataGridView)page.Controls[0]).DataSource).Rows)
                        if (dicValue.ContainsKey((int)dr["ClientHandle"]))
                            dr["Value"] = dicValue[(int)dr["ClientHandle"]];
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                TabPage page = tabGroups.SelectedTab;
                if (page == null)
                    return;
                DataGridView dgv = (DataGridView)page.Controls[0];
                // This commits the cell being edited so that its value reaches the DataTable
                // before it is read.
                dgv.EndEdit();
                if (systemSettingGroups == null)
                {
                    List<MachineParametersModel> ltMpm = new List<MachineParametersModel>();
                    // Only modified rows are sent. AcceptChanges resets them so the next save
                    // sends only new edits. If the save throws, the rows stay modified.
                    foreach (DataRow dr in ((DataTable)dgv.DataSource).Rows)
                        if (dr.RowState == DataRowState.Modified)
                            ltMpm.Add(new MachineParametersModel
                            {
                                id = Convert.ToInt32(dr["pid"]),
                                Speed2 = Convert.ToDecimal(dr["Speed2"]),
                                Speed3 = Convert.ToDecimal(dr["Speed3"]),
                                Inching = Convert.ToDecimal(dr["Inching"]),
                                DropDiff = Convert.ToDecimal(dr["DropDiff"]),
                                Tolerance = Convert.ToDecimal(dr["Tolerance"])
                            });
                    bll.SaveMachineParameter(ltMpm);
                    ((DataTable)dgv.DataSource).AcceptChanges();
                }
                else
                {
                    // A page without a setting type returns before ModifySystemConfig is raised.
                    if (page.Tag == null)
                        return;
                    Dictionary<int, double> dicValue = new Dictionary<int, double>();
                    double d;
                    // Every row whose Value parses as a double is sent, changed or not. Text such
                    // as "abc" is skipped; "1.5" becomes 1.5.
                    foreach (DataRow dr in ((DataTable)dgv.DataSource).Rows)
                        if (double.TryParse(dr["Value"].ToString(), out d))
                            dicValue[(int)dr["ClientHandle"]] = d;
                    if (SaveDoubleValue != null)
                        SaveDoubleValue((SystemSettingTypeEnum)page.Tag, dicValue);
                }
                // This is raised after either kind of save, but not when the save throws.
                if (ModifySystemConfig != null)
                    ModifySystemConfig();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.tabGroups = new TabControl { Dock = DockStyle.Fill };
            this.btnSave = new Button { Name = "btnSave", Text = "保存", Dock = DockStyle.Bottom };
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.ClientSize = new System.Drawing.Size(700, 480);
            this.Controls.AddRange(new Control[] { this.tabGroups, this.btnSave });
            this.Name = "frm_SystemConfig";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "系统参数设定";
            this.Load += new EventHandler(this.frm_SystemConfig_Load);
        }
    }
}
