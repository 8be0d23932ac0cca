// Stand-in for the licensing library's request dialog and licence check. It cannot reach the
// licence service, so it ALWAYS refuses: CheckLicense never returns Licensed, whatever the text,
// key, date or setting, and the request dialog writes the request file and reports the refusal.

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TeltaTia.LicensingUtil;

namespace TeltaTia
{
    public class RequestLicenseDialog : Form
    {
        static readonly Dictionary<LicenseStatusEnum, string> Messages = new Dictionary<LicenseStatusEnum, string>
        {
            { LicenseStatusEnum.Unknown, "No license" },
            { LicenseStatusEnum.Success, "License accepted" },
            { LicenseStatusEnum.Licensed, "Licensed" },
            { LicenseStatusEnum.Expired, "Expired" },
            { LicenseStatusEnum.InSupport, "In support" },
            { LicenseStatusEnum.MaintenanceExceeded, "Maintenance exceeded: this version is newer than the license covers" },
            { LicenseStatusEnum.InvalidProductKey, "Refused by the license service" },
        };

        private ProductTypeEnum _product;
        private Label lblInfo;
        private Label lblResult;
        private Button btnRequest;
        private Button btnClose;

        public string ServerNetBIOSName { get; set; }
        public string LicenseFolderPath { get; set; }
        public string AssemblyPublicKey { get; set; }
        /// <summary>
        /// The licence received from the licence service; always empty here.
        /// </summary>
        public string LicenseText { get; private set; }

        public RequestLicenseDialog(ProductTypeEnum product)
        {
            _product = product;
            LicenseText = string.Empty;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.lblResult = new Label();
            this.btnRequest = new Button();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new System.Drawing.Point(12, 12);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(396, 40);
            // 
            // lblResult
            // 
            this.lblResult.Location = new System.Drawing.Point(12, 56);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new System.Drawing.Size(396, 72);
            // 
            // btnRequest
            // 
            this.btnRequest.Location = new System.Drawing.Point(226, 135);
            this.btnRequest.Name = "btnRequest";
            this.btnRequest.Size = new System.Drawing.Size(88, 23);
            this.btnRequest.Text = "Request";
            this.btnRequest.Click += new EventHandler(this.btnRequest_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(320, 135);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(88, 23);
            this.btnClose.Text = "Close";
            // 
            // RequestLicenseDialog
            // 
            this.AcceptButton = this.btnRequest;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(420, 170);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lblResult);
            this.Controls.Add(this.btnRequest);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RequestLicenseDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Request License";
            this.ResumeLayout(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            lblInfo.Text = string.Format("Request writes a license request for {0} into the license folder and sends it to the license service.", ServerNetBIOSName);
        }

        private void btnRequest_Click(object sender, EventArgs e)
        {
            string fileName = string.Format(LicensesUserControl.RequestLicenseFileNameTemplate, ServerNetBIOSName.ToUpper(), Environment.MachineName.ToUpper()).Replace("\\", "#");
            string path = Path.Combine(LicenseFolderPath, fileName);
            try
            {
                using (XmlWriter w = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
                {
                    w.WriteStartElement("LicenseRequest");
                    w.WriteAttributeString("Product", _product.ToString());
                    w.WriteAttributeString("Server", ServerNetBIOSName);
                    w.WriteAttributeString("Client", Environment.MachineName);
                    w.WriteAttributeString("OSSerialNumber", MainForm.ServerOSSerialNumber);
                    w.WriteAttributeString("AssemblyPublicKey", AssemblyPublicKey ?? string.Empty);
                    w.WriteEndElement();
                }
                FileTraceListener.WriteLineInfo("License request written to {0}; the license service refused it (stand-in).", path);
                lblResult.Text = string.Format("The request was written to {0}.{1}{1}The license service refused it: this build has a stand-in that cannot reach the service. No license was received.", path, Environment.NewLine);
                btnRequest.Enabled = false;
            }
            catch (Exception ex)
            {
                lblResult.Text = ex.Message;
            }
        }

        /// <summary>
        /// Always refuses: without the licence service no licence can be validated.
        /// </summary>
        public static LicenseStatusEnum CheckLicense(ProductTypeEnum product, string licenseText, string serverName, string osSerialNumber, object x, int revision)
        {
            FileTraceListener.WriteLineInfo("CheckLicense(): refused by the license service stand-in.");
            return LicenseStatusEnum.InvalidProductKey;
        }

        /// <summary>
        /// Plain text for a status; combined flags give their texts joined by "; ".
        /// </summary>
        public static string GetLicenseStatusMessage(LicenseStatusEnum status)
        {
            if (Messages.ContainsKey(status)) return Messages[status];
            var texts = new List<string>();
            foreach (var pair in Messages)
            {
                if (pair.Key != LicenseStatusEnum.Unknown && (status & pair.Key) == pair.Key) texts.Add(pair.Value);
            }
            return string.Join("; ", texts);
        }
    }
}
