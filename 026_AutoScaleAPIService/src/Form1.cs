/*
 * Shows one button; each click creates a new ScaleDataAutoUpload and calls
 * ScaleDataAutoUploadStart with both arguments null.
 */
using System;
using System.Windows.Forms;

namespace AutoScale.APIService
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            ScaleDataAutoUpload scaleDataAutoUpload = new ScaleDataAutoUpload();
            scaleDataAutoUpload.ScaleDataAutoUploadStart(null,null);
        }
    }
}
