/*
 * A multiline dialog for pasting licence text, which LicenseText returns trimmed. No AcceptButton
 * is set and the box accepts Return, so Enter adds a line and OK must be clicked.
 */
using System;
using System.Windows.Forms;

namespace TeltaTia.Forms
{
    /// <summary>
    /// Lets the user paste a licence text.
    /// </summary>
    public class PasteLicenseDialog : Form
    {
        private Label lblPrompt;
        private TextBox txtLicense;
        private Button btnOK;
        private Button btnCancel;

        public string LicenseText
        {
            get { return txtLicense.Text.Trim(); }
        }

        public PasteLicenseDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblPrompt = new Label();
            this.txtLicense = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblPrompt
            // 
            this.lblPrompt.AutoSize = true;
            this.lblPrompt.Location = new System.Drawing.Point(12, 9);
            this.lblPrompt.Name = "lblPrompt";
            this.lblPrompt.Text = "Paste the license text:";
            // 
            // txtLicense
            // 
            this.txtLicense.AcceptsReturn = true;
            this.txtLicense.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtLicense.Location = new System.Drawing.Point(12, 28);
            this.txtLicense.Multiline = true;
            this.txtLicense.Name = "txtLicense";
            this.txtLicense.ScrollBars = ScrollBars.Both;
            this.txtLicense.Size = new System.Drawing.Size(456, 241);
            this.txtLicense.TabIndex = 0;
            this.txtLicense.WordWrap = false;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(312, 277);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(393, 277);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // PasteLicenseDialog
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(480, 312);
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.txtLicense);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MinimizeBox = false;
            this.Name = "PasteLicenseDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Paste License";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
