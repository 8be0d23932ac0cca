// Stand-in for Microsoft's Data Connection Dialog library (Microsoft.Data.ConnectionUI): a plain
// form with a data source list, the chosen source's providers and a connection string box.

using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Data.ConnectionUI
{
    public class DataProvider
    {
        public static readonly DataProvider SqlDataProvider = new DataProvider(".NET Framework Data Provider for SQL Server");
        public static readonly DataProvider OracleDataProvider = new DataProvider(".NET Framework Data Provider for Oracle");
        public static readonly DataProvider OleDBDataProvider = new DataProvider(".NET Framework Data Provider for OLE DB");
        public static readonly DataProvider OdbcDataProvider = new DataProvider(".NET Framework Data Provider for ODBC");

        public DataProvider(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }

        public override string ToString() => DisplayName;
    }

    public class DataSource
    {
        public static readonly DataSource SqlDataSource = new DataSource("Microsoft SQL Server", DataProvider.SqlDataProvider);
        public static readonly DataSource SqlFileDataSource = new DataSource("Microsoft SQL Server Database File", DataProvider.SqlDataProvider);
        public static readonly DataSource OracleDataSource = new DataSource("Oracle Database", DataProvider.OracleDataProvider, DataProvider.OleDBDataProvider);
        public static readonly DataSource AccessDataSource = new DataSource("Microsoft Access Database File", DataProvider.OleDBDataProvider);
        public static readonly DataSource OdbcDataSource = new DataSource("Microsoft ODBC Data Source", DataProvider.OdbcDataProvider);

        public DataSource(string displayName, params DataProvider[] providers)
        {
            DisplayName = displayName;
            Providers = new List<DataProvider>(providers);
        }

        public string DisplayName { get; }

        public ICollection<DataProvider> Providers { get; }

        public override string ToString() => DisplayName;
    }

    public class DataConnectionDialog : Form
    {
        private ComboBox cmbDataSource;
        private ComboBox cmbDataProvider;
        private TextBox txtConnectionString;
        private Button btnOK;
        private Button btnCancel;

        public DataConnectionDialog()
        {
            InitializeComponent();
        }

        public ICollection<DataSource> DataSources { get; } = new List<DataSource>();

        /// <summary>
        /// The "Other" source of this dialog; its providers start empty.
        /// </summary>
        public DataSource UnspecifiedDataSource { get; } = new DataSource("<other>");

        public DataSource SelectedDataSource { get; set; }

        public DataProvider SelectedDataProvider { get; set; }

        public string ConnectionString { get; set; } = string.Empty;

        public static DialogResult Show(DataConnectionDialog dialog)
        {
            return dialog.ShowDialog();
        }

        /// <summary>
        /// This stub takes the connection string as typed text and does not check it. The library's
        /// dialog builds the string from per-provider property fields instead, and can test the
        /// connection.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmbDataSource = new ComboBox();
            this.cmbDataProvider = new ComboBox();
            this.txtConnectionString = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            int row = 0;
            foreach (var text in new[] { "Data source:", "Data provider:", "Connection string:" })
                this.Controls.Add(new Label { Text = text, AutoSize = true, Location = new System.Drawing.Point(12, 15 + 30 * row++) });
            this.cmbDataSource.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDataSource.SetBounds(120, 12, 400, 21);
            this.cmbDataSource.SelectedIndexChanged += (s, e) => FillProviders();
            this.cmbDataProvider.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDataProvider.SetBounds(120, 42, 400, 21);
            this.txtConnectionString.SetBounds(120, 72, 400, 20);
            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.SetBounds(364, 104, 75, 23);
            this.btnOK.Click += (s, e) => Accept();
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.SetBounds(445, 104, 75, 23);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(532, 139);
            this.Controls.AddRange(new Control[] { this.cmbDataSource, this.cmbDataProvider, this.txtConnectionString, this.btnOK, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Connection Properties";
            this.Load += (s, e) => FillSources();
            this.ResumeLayout(false);
        }

        private void FillSources()
        {
            cmbDataSource.Items.AddRange(DataSources.ToArray());
            cmbDataSource.SelectedItem = SelectedDataSource != null && DataSources.Contains(SelectedDataSource) ? SelectedDataSource : DataSources.FirstOrDefault();
            txtConnectionString.Text = ConnectionString;
        }

        private void FillProviders()
        {
            var source = (DataSource)cmbDataSource.SelectedItem;
            cmbDataProvider.Items.Clear();
            cmbDataProvider.Items.AddRange(source.Providers.ToArray());
            cmbDataProvider.SelectedItem = SelectedDataProvider != null && source.Providers.Contains(SelectedDataProvider) ? SelectedDataProvider : source.Providers.FirstOrDefault();
        }

        private void Accept()
        {
            SelectedDataSource = (DataSource)cmbDataSource.SelectedItem;
            SelectedDataProvider = (DataProvider)cmbDataProvider.SelectedItem;
            ConnectionString = txtConnectionString.Text;
        }
    }
}
