using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DBDataClear
{
    /// <summary>
    /// 等待窗口: shown modally while the handler it is given runs on a worker thread; closes when the handler returns.
    /// </summary>
    public class frmWaitingBox : Form
    {
        public frmWaitingBox(EventHandler<EventArgs> method)
        {
            Controls.Add(new Label { Text = "正在执行，请稍候……", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
            ClientSize = new System.Drawing.Size(240, 60);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Shown += async (s, e) =>
            {
                await Task.Run(() => method(this, EventArgs.Empty));
                Close();
            };
            ShowDialog();
        }
    }
}
