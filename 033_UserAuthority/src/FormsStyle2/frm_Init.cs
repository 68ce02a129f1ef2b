/*
 * A small dialog whose two buttons each run one B_Auth reset on the UI thread and write its
 * outcome to a label.
 */
using System;
using System.Windows.Forms;
using UserAuthority.BLL;

namespace UserAuthority.FormsStyle2
{
    /// <summary>
    /// Initialises the rights: gives 'sa' every menu and right again, or does that and gives every group the
    /// menus of its rights (B_Auth.ResetSaAuth / Reset).
    /// </summary>
    public class frm_Init : UserAuthority.frm_template
    {
        private B_Auth ba = new B_Auth();
        /// <summary>
        /// The Name values let frm_template's OnLoad replace these button texts with word-bank
        /// texts for the form's language.
        /// </summary>
        private Button btnResetSa = new Button { Name = "btnResetSa", Text = "重置sa权限", AutoSize = true };
        private Button btnReset = new Button { Name = "btnReset", Text = "初始化权限", AutoSize = true };
        private Label lblMsg = new Label { Name = "lblMsg", AutoSize = true };

        public frm_Init()
        {
            Name = "frm_Init";
            Text = "初始化";
            Width = 320; Height = 160;
            FlowLayoutPanel p = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            p.Controls.AddRange(new Control[] { btnResetSa, btnReset, lblMsg });
            Controls.Add(p);
            btnResetSa.Click += (s, e) => Run(ba.ResetSaAuth);
            btnReset.Click += (s, e) => Run(ba.Reset);
        }

        /// <summary>
        /// Blocks until act returns. True shows OK and false shows NG. On an exception the label
        /// keeps its previous text and a message box shows the error.
        /// </summary>
        private void Run(Func<bool> act)
        {
            try
            {
                lblMsg.Text = act() ? "OK" : "NG";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
