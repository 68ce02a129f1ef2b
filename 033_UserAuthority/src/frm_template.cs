using System;
using System.Data;
using System.Windows.Forms;
using UserAuthority.Common;
using UserAuthority.DAL;

namespace UserAuthority
{
    /// <summary>
    /// Base of the WinForms dialogs: dtLang holds the form's texts (ControlName, ControlText; Text is the same) in
    /// Language, read from the word bank when the form loads and put on the controls of those names.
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

        protected override void OnLoad(EventArgs e)
        {
            new D_Common().ReadLangWords(Name, Language, dtLang);
            foreach (DataRow dr in dtLang.Rows)
                foreach (Control c in Controls.Find(dr["ControlName"].ToString(), true))
                    c.Text = dr["ControlText"].ToString();
            base.OnLoad(e);
        }
    }
}
