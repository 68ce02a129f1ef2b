using System.Data;

namespace AutoScale.Forms.frmTemplates
{
    /// <summary>
    /// The station program's names for the one base form of the WinForms dialogs, UserAuthority.frm_template.
    /// </summary>
    public class FrmTemp : UserAuthority.frm_template
    {
        /// <summary>
        /// The form's word-bank text for name in its language (dtLang, filled before Load); defaultText when it has none.
        /// </summary>
        protected string GetLangName(string name, string defaultText)
        {
            foreach (DataRow dr in dtLang.Select("ControlName = '" + name.Replace("'", "''") + "'"))
                if (!string.IsNullOrEmpty(dr["ControlText"].ToString()))
                    return dr["ControlText"].ToString();
            return defaultText;
        }
    }

    public class FrmTemp1 : FrmTemp
    {
    }
}
