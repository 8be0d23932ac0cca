/*
 * The main admin window. A toolstrip switches a fill-docked panel between the services, licenses
 * and automatic-updates screens, and the panel holds one UserControlEx at a time. On load, the SQL
 * connection string comes from the app config. When none is set, the connection dialog asks for
 * one and saves it to the exe's config file, before StartCheckServicesTimer runs and the services
 * screen appears. Static helpers turn a "MACHINE\INSTANCE" server name into that instance's
 * service folder, exe path and Windows service name under BaseFolder. ExceptionHandler writes
 * every error to the trace log and shows it while the window is alive.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Data.ConnectionUI;

namespace TeltaTia
{
    /// <summary>
    /// The main window: a navigation strip and a content panel that shows one screen at a time.
    /// </summary>
    public partial class MainForm : Form, INotifyPropertyChanged
    {
        /// <summary>
        /// Name of the connectionStrings entry that ReadConnectionString looks up and
        /// AskConnectionString replaces.
        /// </summary>
        private const string ConnectionStringName = "TeltaTia";

        /// <summary>
        /// Data folder of licenses, service folders and logs.
        /// </summary>
        public static readonly string BaseFolder = Environment.GetEnvironmentVariable("TELTATIA_BASE_FOLDER")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TeltaTia", "ASDataCollectionService");

        /// <summary>
        /// Program.Main sets this before the form is created, except on the self-update path;
        /// OpenLogFile still checks it for null.
        /// </summary>
        public static FileTraceListener fileTraceListener;

        /// <summary>
        /// Starts at this assembly's revision; the update check sets the revision it found.
        /// </summary>
        public static int UpdateVersionRevision = typeof(MainForm).Assembly.GetName().Version.Revision;

        /// <summary>
        /// Read once when the form is constructed. It is null when the config has no such entry,
        /// and OnLoad then asks the user for one.
        /// </summary>
        public string ConnectionString { get; set; } = ReadConnectionString();

        private ToolStrip tsNavigation;
        private Panel pnlContent;
        /// <summary>
        /// The screen now inside pnlContent, null until the first ShowUserControl. The form owns it
        /// and disposes it when it is replaced.
        /// </summary>
        private UserControlEx _currentUserControl;

        public event PropertyChangedEventHandler PropertyChanged;

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each navigation click builds a new screen, so returning to a page starts it afresh.
        /// pnlContent is added before tsNavigation so that the toolstrip, docked to the top by
        /// default, is laid out first and the Fill panel takes the space left.
        /// </summary>
        private void InitializeComponent()
        {
            this.tsNavigation = new ToolStrip();
            this.pnlContent = new Panel();
            this.SuspendLayout();
            //
            // tsNavigation
            //
            this.tsNavigation.GripStyle = ToolStripGripStyle.Hidden;
            this.tsNavigation.Items.Add("Services", SharedResourcesAdmin.AsService16x16, (sender, e) => ShowUserControl(new ServicesUserControl(this)));
            this.tsNavigation.Items.Add("Licenses", SharedResourcesAdmin.License16x16, (sender, e) => ShowUserControl(new LicensesUserControl(this)));
            this.tsNavigation.Items.Add("Automatic Updates", SharedResourcesAdmin.DownloadArrow16x16, (sender, e) => ShowUserControl(new AutomaticUpdatesUserControl(this)));
            this.tsNavigation.Name = "tsNavigation";
            //
            // pnlContent
            //
            this.pnlContent.Dock = DockStyle.Fill;
            this.pnlContent.Name = "pnlContent";
            //
            // MainForm
            //
            this.ClientSize = new Size(800, 480);
            this.Controls.Add(this.pnlContent);
            this.Controls.Add(this.tsNavigation);
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "AS Data Collection Service Admin";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // If the user cancels the dialog, ConnectionString stays null or empty and the screens
            // are still loaded.
            if (string.IsNullOrEmpty(ConnectionString))
            {
                AskConnectionString();
            }

            StartCheckServicesTimer();
            ShowUserControl(new ServicesUserControl(this));
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (_currentUserControl != null)
            {
                var args = new CancelEventArgs();
                _currentUserControl.OnUserControlClosing(args);
                // Closing the window asks the current screen just as switching screens does, so a
                // screen that cancels keeps the whole window open.
                e.Cancel = args.Cancel;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Replaces the shown screen, unless it cancels its closing.
        /// </summary>
        private void ShowUserControl(UserControlEx userControl)
        {
            if (_currentUserControl != null)
            {
                var e = new CancelEventArgs();
                _currentUserControl.OnUserControlClosing(e);
                if (e.Cancel)
                {
                    // On cancel, the new screen has already been built and is thrown away, while
                    // the old one stays shown.
                    userControl.Dispose();
                    return;
                }
                // Removed from the panel before it is disposed, so the panel never holds a
                // disposed control.
                this.pnlContent.Controls.Remove(_currentUserControl);
                _currentUserControl.Dispose();
            }

            _currentUserControl = userControl;
            userControl.Dock = DockStyle.Fill;
            this.pnlContent.Controls.Add(userControl);
        }

        #region Connection string
        /// <summary>
        /// Returns null instead of throwing when the entry is missing.
        /// </summary>
        private static string ReadConnectionString()
        {
            var setting = ConfigurationManager.ConnectionStrings[ConnectionStringName];
            return setting == null ? null : setting.ConnectionString;
        }

        /// <summary>
        /// Asks for the database through the connection dialog and stores the answer in the
        /// exe's config file.
        /// </summary>
        private void AskConnectionString()
        {
            using (var dialog = DataConnectionDialogHelper.SqlDataConnectionDialog())
            {
                // Cancelling leaves both ConnectionString and the config file unchanged.
                if (DataConnectionDialog.Show(dialog) != DialogResult.OK)
                    return;

                ConnectionString = dialog.ConnectionString;
            }

            try
            {
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Removing first replaces an entry of the same name instead of adding a second
                // one.
                config.ConnectionStrings.ConnectionStrings.Remove(ConnectionStringName);
                config.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings(ConnectionStringName, ConnectionString, "System.Data.SqlClient"));
                // A failed save, for example with no write access to the exe's folder, goes to
                // ExceptionHandler. The new ConnectionString is still used for this run.
                config.Save(ConfigurationSaveMode.Modified);
            }
            catch (Exception ex)
            {
                ExceptionHandler(this, ex);
            }
        }
        #endregion

        #region Service naming
        /// <summary>
        /// "MACHINE\NAME" gives MACHINE and NAME; "MACHINE" alone is the default instance MSSQLSERVER.
        /// </summary>
        public static void ParseServerFullName(string fullName, out string machineName, out string instanceName)
        {
            // "SRV01\SQL2019" gives "SRV01" and "SQL2019", and "SRV01" gives "SRV01" and
            // "MSSQLSERVER". Any part after the second is ignored: "A\B\C" gives "A" and "B".
            var parts = fullName.Split('\\');
            machineName = parts[0];
            instanceName = parts.Length > 1 ? parts[1] : "MSSQLSERVER";
        }

        public static string GetServiceFolder(string instanceName)
        {
            // For example, "SQL2019" gives BaseFolder\Services\SQL2019.
            return Path.Combine(BaseFolder, "Services", instanceName);
        }

        public static string GetServicePath(string instanceName)
        {
            return Path.Combine(GetServiceFolder(instanceName), "ASDataCollectionService.exe");
        }

        public static string GetServiceName(string instanceName)
        {
            // "MSSQLSERVER" gives "ASDataCollectionService", and "SQL2019" gives
            // "ASDataCollectionService$SQL2019".
            return instanceName == "MSSQLSERVER" ? "ASDataCollectionService" : "ASDataCollectionService$" + instanceName;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Logs the exception and, once the window exists, shows it.
        /// </summary>
        public void ExceptionHandler(object sender, Exception exception)
        {
            // Written to the log even when no box can be shown: before the handle exists, after
            // disposal, or when called from Program's ThreadException hook.
            FileTraceListener.WriteLineException(exception.ToString());
            if (IsHandleCreated && !IsDisposed)
            {
                ControlHelper.InvokeMessageBox(this, exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void OpenFolder(string folder)
        {
            Process.Start("explorer", folder);
        }

        public void OpenLogFile()
        {
            // The log name carries the start date, so the file may not exist yet if nothing has
            // been written today.
            if (fileTraceListener == null || !File.Exists(fileTraceListener.LogFileName))
            {
                using (new CenterDialog(this))
                {
                    MessageBox.Show("The log file does not exist.", "Open Log File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return;
            }
            Process.Start("notepad", fileTraceListener.LogFileName);
        }
        #endregion
    }
}
