using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using UserAuthority.Common;
using UserAuthority.DAL;

namespace UserAuthority
{
    /// <summary>
    /// Base of the WinForms dialogs: dtLang holds the form's texts (ControlName, ControlText; Text is the same) in
    /// Language, read from the word bank when the form loads and put on the form, controls and grid columns of those names.
    /// </summary>
    public class frm_template : Form
    {
        public delegate void DelegCommon(string[] strs);
        /// <summary>Set by the opener, called by the form when the opener must refresh.</summary>
        public DelegCommon doDelegCommon;

        public DataTable dtLang = new DataTable("dtLang");

        private string _Language;
        /// <summary>The form's language; UserAuthority.Common.Mtd.Language unless set.</summary>
        public string Language
        {
            get { return _Language ?? Mtd.Language; }
            set { _Language = value; }
        }

        public frm_template()
        {
            dtLang.Columns.Add("ControlName");
            dtLang.Columns.Add("ControlText");
            dtLang.Columns.Add("Text", typeof(string), "ControlText");
        }

        /// <summary>
        /// A row names the form itself (its title), a control, or a grid column (its header). The title and the
        /// controls get their texts before Load, whose handlers read them (a report's title, a label's template);
        /// the grid columns get theirs once the form has loaded, as the Load handlers bind the grids.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            new D_Common().ReadLangWords(Name, Language, dtLang);
            foreach (DataRow dr in dtLang.Rows)
            {
                string name = dr["ControlName"].ToString(), text = dr["ControlText"].ToString();
                if (name == Name)
                    Text = text;
                foreach (Control c in Controls.Find(name, true))
                    c.Text = text;
            }
            base.OnLoad(e);
            foreach (DataRow dr in dtLang.Rows)
            {
                string name = dr["ControlName"].ToString();
                foreach (DataGridView dgv in AllControls(this).OfType<DataGridView>().Where(g => g.Columns.Contains(name)))
                    dgv.Columns[name].HeaderText = dr["ControlText"].ToString();
            }
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }
    }
}
