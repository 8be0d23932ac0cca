/*
 * A fixed window with no control box, so the user cannot close it. StartPosition is Manual, so the
 * caller places it, and the caller also sets the internal labels and bar directly.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TeltaTia.Forms
{
    /// <summary>
    /// The small window MainForm shows while a service operation runs: two lines of text and an
    /// optional progress bar.
    /// </summary>
    public class ProgressForm : Form
    {
        internal Label lblRow1;
        internal Label lblRow2;
        internal ProgressBar prbProgress;

        public ProgressForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblRow1 = new Label();
            this.lblRow2 = new Label();
            this.prbProgress = new ProgressBar();
            this.SuspendLayout();
            //
            // lblRow1
            //
            this.lblRow1.Location = new Point(12, 12);
            this.lblRow1.Name = "lblRow1";
            this.lblRow1.Size = new Size(376, 18);
            this.lblRow1.Text = "Please wait...";
            //
            // lblRow2
            //
            this.lblRow2.Location = new Point(12, 34);
            this.lblRow2.Name = "lblRow2";
            this.lblRow2.Size = new Size(376, 18);
            //
            // prbProgress
            //
            this.prbProgress.Location = new Point(12, 58);
            this.prbProgress.Name = "prbProgress";
            this.prbProgress.Size = new Size(376, 18);
            this.prbProgress.Visible = false;
            //
            // ProgressForm
            //
            this.ClientSize = new Size(400, 88);
            this.ControlBox = false;
            this.Controls.Add(this.lblRow1);
            this.Controls.Add(this.lblRow2);
            this.Controls.Add(this.prbProgress);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "AS Data Collection Service Admin";
            this.ResumeLayout(false);
        }
    }
}
