/*
 * A dialog that lists a service item's values as name and value rows in a two-column list, titled
 * with the service name. It only reads the item, and the Close button dismisses it as Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TeltaTia.Forms
{
    /// <summary>
    /// Read-only view of one service item's values.
    /// </summary>
    public class ServicePropertiesDialog : Form
    {
        private ListView lvwProperties;
        private Button btnClose;

        public ServicePropertiesDialog(MainForm mainForm, ServiceItem serviceItem)
        {
            InitializeComponent();

            // The title is set after InitializeComponent, which leaves Text unset for this form.
            this.Text = string.Format("{0} Properties", serviceItem.ServiceName);
            AddProperty("Analysis Server Instance", serviceItem.ASServerFullName);
            AddProperty("Service Name", serviceItem.ServiceName);
            AddProperty("Description", serviceItem.ServiceDescription);
            AddProperty("Status", serviceItem.ServiceStatus);
            AddProperty("State", serviceItem.ServiceStateText);
            AddProperty("Startup Type", serviceItem.ServiceStartupType);
            AddProperty("Logon Account", serviceItem.ServiceLogonAccount);
            AddProperty("Running Folder", serviceItem.ServiceFolder);
            AddProperty("Path", serviceItem.ServicePath);
            AddProperty("Version", serviceItem.ServiceVersion);
            AddProperty("Port", serviceItem.ServicePort);
            // ServerID is not a string, so it is converted here; the other values are passed as
            // they are.
            AddProperty("Server ID", serviceItem.ServerID.ToString());
            AddProperty("OS Serial Number", serviceItem.ServerOSSerialNumber);
            AddProperty("Cluster Group", serviceItem.ClusterGroup);
            AddProperty("Cluster Owner", serviceItem.ClusterOwner);
            AddProperty("AS Cluster Resource", serviceItem.ASClusterResource);
            AddProperty("Service Cluster Resource", serviceItem.ServiceClusterResource);
        }

        private void AddProperty(string name, string value)
        {
            // The first string fills the Property column and the second becomes the subitem under
            // Value; rows appear in the order of the AddProperty calls.
            this.lvwProperties.Items.Add(new ListViewItem(new[] { name, value }));
        }

        /// <summary>
        /// Anchoring lets the list grow with the window while Close stays at the bottom right.
        /// </summary>
        private void InitializeComponent()
        {
            this.lvwProperties = new ListView();
            this.btnClose = new Button();
            this.SuspendLayout();
            //
            // lvwProperties
            //
            this.lvwProperties.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvwProperties.Columns.Add("Property", 160);
            this.lvwProperties.Columns.Add("Value", 300);
            this.lvwProperties.FullRowSelect = true;
            this.lvwProperties.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvwProperties.Location = new Point(12, 12);
            this.lvwProperties.Name = "lvwProperties";
            this.lvwProperties.Size = new Size(476, 330);
            this.lvwProperties.View = View.Details;
            //
            // btnClose
            //
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(413, 352);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.Text = "Close";
            //
            // ServicePropertiesDialog
            //
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(500, 387);
            this.Controls.Add(this.lvwProperties);
            this.Controls.Add(this.btnClose);
            this.MinimizeBox = false;
            this.Name = "ServicePropertiesDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
