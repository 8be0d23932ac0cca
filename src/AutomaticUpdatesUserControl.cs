/*
 * Lets a user view and change the automatic update settings and run a manual check, download and
 * install. On load it reads the update URL, the enabled flag and the check hour from the database
 * into MainForm, fills the controls, and may start an asynchronous check. Save writes those three
 * values back through a stored procedure and starts a new check. The control handles
 * MainForm.Updater events only while it has a parent, and the check button's Tag decides whether a
 * click checks for an update or downloads one. After a confirmed download the archive is unpacked
 * and copied over the install folder, a new process is started, and the application exits.
 */
using Ionic.Zip;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml.XPath;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.ServiceProcess;
using System.Security.Principal;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Management;
using System.Data.SqlClient;
using TeltaTia.BitsUpdate;
using System.Runtime.ExceptionServices;
using System.Data;
using TeltaTia.Extensions;

namespace TeltaTia
{
    /// <summary>
    /// MainForm is passed to the base constructor and read through this.MainForm. It holds the
    /// shared settings and the Updater that every handler here uses.
    /// </summary>
    public class AutomaticUpdatesUserControl : UserControlEx
    {
        /// <summary>
        /// Always the first item in cmbUpdateURL. A saved URL equal to this string adds no second
        /// item.
        /// </summary>
        public const string DefaultUpdateUrl = "http://www.teltatia.com/downloads/CompanionForMSAnalysisServer";

        private IContainer components;
        private SplitContainer splitContainer;
        private Panel pnlContent;
        private Panel pnlUpdateSettingsHeader;
        private PictureBox pictureBox3;
        private Label label14;
        private Button btnSaveUpdateSettings;
        /// <summary>
        /// Enables or disables pnlAutomaticUpdateTime through chkAutomaticUpdate_CheckedChanged and
        /// when the control loads.
        /// </summary>
        private CheckBox chkAutomaticUpdate;
        private Label label11;
        private ProgressBar prbDownloadStatus;
        /// <summary>
        /// Occupies the same spot as pnlDownload. ShowCheckForUpdatePanel and ShowDownloadPanel
        /// show one of the two and hide the other.
        /// </summary>
        private TextBox txtUpdateAvailability;
        /// <summary>
        /// The Tag is "CheckForUpdate" or "DownloadAndInstall" and tells btnCheckForUpdate_Click
        /// what to do. A null Tag, which is the state before any handler sets it, counts as a
        /// check.
        /// </summary>
        private Button btnCheckForUpdate;
        private Button btnOpenLogFile;
        private PictureBox pictureBox2;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Panel pnlDownload;
        private PictureBox pictureBox4;
        private Label label6;
        private Panel pnlAutomaticUpdateTime;
        private ComboBox cmbAutomaticUpdateTime;
        /// <summary>
        /// Editable combo box. Its Text, not its selected item, is what Save stores, so a URL the
        /// user typed is saved as well.
        /// </summary>
        private ComboBox cmbUpdateURL;

        public AutomaticUpdatesUserControl(MainForm mainForm)
            : base(mainForm)
        {
            InitializeComponent();
            // MainForm_PropertyChanged has an empty body, so this subscription has no effect.
            this.MainForm.PropertyChanged += new PropertyChangedEventHandler(MainForm_PropertyChanged);
        }

        private void AutomaticUpdatesUserControl_Load(object sender, EventArgs e)
        {
            // Any failure while reading the settings is swallowed. MainForm then keeps its earlier
            // UpdateUrl, AutomaticUpdateEnabled and AutomaticUpdateTime, and the controls below
            // are filled from those values.
            try
            {
                var appSettings = new ServerAppSettings();
                appSettings.SQLConnectionString = this.MainForm.ConnectionString;
                appSettings.ReadAppSettingsFromDatabase(0);
                this.MainForm.UpdateUrl = appSettings.ServiceAutomaticUpdateURL;
                // The database stores the flag as an integer. Only 1 means enabled.
                this.MainForm.AutomaticUpdateEnabled = appSettings.ServiceAutomaticUpdateEnabled == 1;
                this.MainForm.AutomaticUpdateTime = appSettings.ServiceAutomaticUpdateCheckTime;
            }
            catch
            {
            }

            cmbUpdateURL.Items.Add(DefaultUpdateUrl);
            cmbUpdateURL.SelectedItem = DefaultUpdateUrl;

            // When the saved URL equals the default, the list keeps a single entry. Otherwise the
            // saved URL is added as a second entry and selected, so the user can still switch back
            // to the default.
            if (!string.Equals(this.MainForm.UpdateUrl, DefaultUpdateUrl))
            {
                cmbUpdateURL.Items.Add(this.MainForm.UpdateUrl);
                cmbUpdateURL.SelectedItem = this.MainForm.UpdateUrl;
            }

            chkAutomaticUpdate.Checked = this.MainForm.AutomaticUpdateEnabled;
            pnlAutomaticUpdateTime.Enabled = chkAutomaticUpdate.Checked;

            // Twenty-four entries, one per hour. Value is the hour from 0 to 23 and Text is a
            // 12-hour label; for example, Value 12 shows "12 pm" and Value 13 shows "01 pm".
            this.cmbAutomaticUpdateTime.DataSource = new[]
            {
                  new { Value = 0, Text = "00 am",}
                , new { Value = 1, Text = "01 am",}
                , new { Value = 2, Text = "02 am",}
                , new { Value = 3, Text = "03 am",}
                , new { Value = 4, Text = "04 am",}
                , new { Value = 5, Text = "05 am",}
                , new { Value = 6, Text = "06 am",}
                , new { Value = 7, Text = "07 am",}
                , new { Value = 8, Text = "08 am",}
                , new { Value = 9, Text = "09 am",}
                , new { Value = 10, Text = "10 am",}
                , new { Value = 11, Text = "11 am",}
                , new { Value = 12, Text = "12 pm",}
                , new { Value = 13, Text = "01 pm",}
                , new { Value = 14, Text = "02 pm",}
                , new { Value = 15, Text = "03 pm",}
                , new { Value = 16, Text = "04 pm",}
                , new { Value = 17, Text = "05 pm",}
                , new { Value = 18, Text = "06 pm",}
                , new { Value = 19, Text = "07 pm",}
                , new { Value = 20, Text = "08 pm",}
                , new { Value = 21, Text = "09 pm",}
                , new { Value = 22, Text = "10 pm",}
                , new { Value = 23, Text = "11 pm",}
            };

            this.cmbAutomaticUpdateTime.ValueMember = "Value";
            this.cmbAutomaticUpdateTime.DisplayMember = "Text";

            // Set after ValueMember so the stored hour is matched against Value. For example, a
            // stored hour of 3 selects "03 am".
            this.cmbAutomaticUpdateTime.SelectedValue = this.MainForm.AutomaticUpdateTime;

            // A check starts automatically only when a manifest URL is set and an updater exists.
            // The result comes back through Updater_UpdateChecked.
            if (!string.IsNullOrEmpty(this.MainForm.UpdateManifestUrl) && this.MainForm.Updater != null)
            {
                this.MainForm.Updater.CheckForUpdatesAsync();
            }
        }

        private void AutomaticUpdatesUserControl_ParentChanged(object sender, EventArgs e)
        {
            // Without an updater there is nothing to subscribe to, and the click handlers also
            // return early.
            if (this.MainForm.Updater == null)
                return;

            if (this.Parent != null)
            {
                // Subscribes when the control is placed in a parent and unsubscribes when it is
                // removed. Removing with a new delegate works because delegates for the same
                // method and target compare equal.
                this.MainForm.Updater.UpdateChecked += new EventHandler<UpdateCheckedEventArgs>(Updater_UpdateChecked);
                this.MainForm.Updater.UpdateDownloaded += new EventHandler<UpdateDownloadedEventArgs>(Updater_UpdateDownloaded);
                this.MainForm.Updater.UpdateDownloadError += new EventHandler<UpdateErrorEventArgs>(Updater_UpdateDownloadError);
                this.MainForm.Updater.UpdateDownloadProgressChanged += new EventHandler<UpdateProgressEventArgs>(Updater_UpdateDownloadProgressChanged);
            }
            else
            {
                this.MainForm.Updater.UpdateChecked -= new EventHandler<UpdateCheckedEventArgs>(Updater_UpdateChecked);
                this.MainForm.Updater.UpdateDownloaded -= new EventHandler<UpdateDownloadedEventArgs>(Updater_UpdateDownloaded);
                this.MainForm.Updater.UpdateDownloadError -= new EventHandler<UpdateErrorEventArgs>(Updater_UpdateDownloadError);
                this.MainForm.Updater.UpdateDownloadProgressChanged -= new EventHandler<UpdateProgressEventArgs>(Updater_UpdateDownloadProgressChanged);
            }
        }

        private void Updater_UpdateChecked(object sender, UpdateCheckedEventArgs e)
        {
            // Taken outside BeginInvoke and captured by the lambda, which reads its
            // _updateManifest once it runs on the UI thread.
            var updater = sender as BitsUpdater;

            this.BeginInvoke(new MethodInvoker(() =>
            {
                var sMessage = string.Empty;

                if (e.UpdatesAvailable)
                {
                    var version = new Version(updater._updateManifest.Version);
                    MainForm.UpdateVersionRevision = version.Revision;

                    // Licenses are reloaded before the loop so each LicenseStatus is current.
                    MainForm.LoadLicenses(this.MainForm.ServiceItems);
                    foreach (var serviceItem in this.MainForm.ServiceItems)
                    {
                        // Only an item whose status has both the Expired and the InSupport flags
                        // blocks the update.
                        var bExpired = serviceItem.LicenseStatus.HasFlag<LicenseStatusEnum>(LicenseStatusEnum.Expired)
                            && serviceItem.LicenseStatus.HasFlag<LicenseStatusEnum>(LicenseStatusEnum.InSupport);

                        // The first blocking item ends the handler. The button is left labelled
                        // "Download and Install" but disabled, so the user cannot start the
                        // download.
                        if (bExpired)
                        {
                            sMessage = String.Format("New update (version {0}) found however self updating is turned off due to at least one expired support license.", updater._updateManifest.Version);
                            FileTraceListener.WriteLineInfo("CheckForUpdate: " + sMessage);

                            this.txtUpdateAvailability.Text = sMessage;
                            this.btnCheckForUpdate.Text = "Download and Install";
                            this.btnCheckForUpdate.Tag = "DownloadAndInstall";
                            this.btnCheckForUpdate.Enabled = false;
                            return;
                        }
                    }

                    sMessage = String.Format("New update (version {0}) is ready to download and install.", updater._updateManifest.Version);
                    FileTraceListener.WriteLineInfo("CheckForUpdate: " + sMessage);

                    this.txtUpdateAvailability.Text = sMessage;
                    this.btnCheckForUpdate.Text = "Download and Install";
                    this.btnCheckForUpdate.Tag = "DownloadAndInstall";
                }
                else
                {
                    // With no update, the button goes back to a plain check.
                    sMessage = "There are no new updates.";
                    FileTraceListener.WriteLineInfo("CheckForUpdate: " + sMessage);

                    this.txtUpdateAvailability.Text = sMessage;
                    this.btnCheckForUpdate.Text = "Check For Update";
                    this.btnCheckForUpdate.Tag = "CheckForUpdate";
                }
            }));
        }

        private void Updater_UpdateDownloaded(object sender, UpdateDownloadedEventArgs e)
        {
            var updater = sender as BitsUpdater;

            // Uses ControlHelper instead of BeginInvoke to hide the progress panel and to show the
            // question box below.
            ControlHelper.SetProperty(this.pnlDownload, "Visible", false);

            System.Windows.Forms.DialogResult oDialogResult
                = ControlHelper.InvokeMessageBox(this.MainForm, String.Format(@"Update package is downloaded.{0}In order to install the update you have to close the application.{0}Do you want to proceed?",
                    System.Environment.NewLine), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            // Install order: delete old .tmp files, clear and refill a temp folder from the
            // archive, strip the .deploy extensions, copy over the install folder, start the new
            // executable, then exit.
            if (oDialogResult == DialogResult.Yes)
            {
                // Delete any stale *.tmp files in the install folder from past updates
                FileTraceListener.WriteLineInfo("UpdateDownloaded: Deleting all *.tmp files.");
                // Only the top level of the install folder is searched. A file that cannot be
                // deleted throws out of this handler before anything is extracted.
                var files = Directory.GetFiles(MainForm.InstallFolder, "*.tmp");
                foreach (var file in files)
                {
                    File.Delete(file);
                }
                FileTraceListener.WriteLineInfo("UpdateDownloaded: All *.tmp files have been deleted.");

                // Unzip the update archive in a temp folder
                var tempFolder = Path.Combine(Path.GetTempPath(), "ASDataCollectionServiceAdmin");
                // A failure to delete the old temp folder is reported and then ignored. Extraction
                // overwrites any leftover files anyway.
                try
                {
                    if (Directory.Exists(tempFolder))
                    {
                        Directory.Delete(tempFolder, true);
                    }
                }
                catch (Exception ex)
                {
                    MainForm.ExceptionHandler(null, ex);
                }

                FileTraceListener.WriteLineInfo("UpdateDownloaded: Extracting all files from the archive into a temp folder {0}.", tempFolder);

                using (var zip = new ZipFile(updater.GetUpdateArchiveLocation()))
                {
                    if (!Directory.Exists(tempFolder))
                    {
                        Directory.CreateDirectory(tempFolder);
                    }

                    zip.ExtractAll(tempFolder, ExtractExistingFileAction.OverwriteSilently);
                }

                FileTraceListener.WriteLineInfo("UpdateDownloaded: All files from the archive have been extracted to the temp folder {0}.", tempFolder);

                FileTraceListener.WriteLineInfo("UpdateDownloaded: Renaming extracted files in the temp folder {0}.", tempFolder);
                var newFolder = new DirectoryInfo(tempFolder);
                // Searches subfolders too. For example, "Setup.exe.deploy" becomes "Setup.exe", so
                // the copied files carry their real names.
                var deployFiles = newFolder.GetFiles("*.deploy", SearchOption.AllDirectories);
                foreach (var file in deployFiles)
                {
                    File.Move(file.FullName, file.FullName.Replace(".deploy", ""));
                }
                FileTraceListener.WriteLineInfo("UpdateDownloaded: All extracted files have been renamed in the temp folder {0}.", tempFolder);

                FileTraceListener.WriteLineInfo("UpdateDownloaded: Copying updated files to the Install folder.");
                // The last argument is true, and the copy reads from the renamed files in the temp
                // folder.
                MainForm.DirectoryCopy(tempFolder, MainForm.InstallFolder, true);
                FileTraceListener.WriteLineInfo("UpdateDownloaded: All updated files have been copied to the Install folder.");

                FileTraceListener.WriteLineInfo("UpdateDownloaded: Starting newly downloaded ASDataCollectionAdmin.exe from InstallFolder as a background process.");
                var exePath = Path.Combine(MainForm.InstallFolder, "ASDataCollectionServiceAdmin.exe");
                var waitfor = Process.GetCurrentProcess().Id;
                // Passes this process's id as waitfor, and passes the current log file name so the
                // new process is given the same log.
                var arguments = String.Format(@"/ui:no /action:selfupdate /waitfor:{0} /logfile:{1}", waitfor, MainForm.fileTraceListener.LogFileName);

                Process.Start(exePath, arguments);
                FileTraceListener.WriteLineInfo("UpdateDownloaded: ASDataCollectionAdmin.exe has been started with following command line parameters: " + arguments);

                FileTraceListener.WriteLineInfo("UpdateDownloaded: Application exited.");

                // Runs right after Process.Start. No check is made that the started process is
                // still running.
                Application.Exit();
            }
            else
            {
                // The user declined the install. The button stays on "Download and Install" so the
                // download can be run again.
                this.ShowCheckForUpdatePanel(false);
            }
        }

        private void Updater_UpdateDownloadError(object sender, UpdateErrorEventArgs e)
        {
            this.BeginInvoke(new MethodInvoker(() =>
            {
                var sMessage = @"UpdateDownloadError occured: " + e.Description;
                FileTraceListener.WriteLineInfo(sMessage);

                this.txtUpdateAvailability.Text = sMessage;
                this.ShowCheckForUpdatePanel();
            }));
        }

        private void Updater_UpdateDownloadProgressChanged(object sender, UpdateProgressEventArgs e)
        {
            try
            {
                // Reading Handle forces the window handle to exist. BeginInvoke throws when the
                // control has no handle, and the surrounding catch discards that error and any
                // other.
                var h = base.Handle; // http://msdn.microsoft.com/en-us/library/dd460344(v=vs.110).aspx#Anchor_1

                this.BeginInvoke(new MethodInvoker(() =>
                {
                    // Integer percent. For example, 512 of 2048 bytes gives 25.
                    this.prbDownloadStatus.Value = (int)((double)e.BytesTransferred / (double)e.BytesTotal * 100);
                }));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handler for MainForm.PropertyChanged. It is empty, so property changes on MainForm do
        /// not update this control.
        /// </summary>
        private void MainForm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void btnSaveUpdateSettings_Click(object sender, EventArgs e)
        {
            try
            {
                // All three settings are written through one open connection, in order: URL,
                // enabled flag, check hour. If one call fails, the later ones are skipped and the
                // error goes to ExceptionHandler.
                using (var conn = new SqlConnection(this.MainForm.ConnectionString))
                {
                    conn.Open();

                    using (var cmd = new SqlCommand("sp_SetConfigSetting", conn))
                    {
                        // MainForm.UpdateUrl is assigned before the procedure runs, so it holds
                        // the new text even if the call throws.
                        this.MainForm.UpdateUrl = this.cmbUpdateURL.Text;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@ConfigName", @"Service Automatic Update URL");
                        cmd.Parameters.AddWithValue("@ConfigValue2", this.MainForm.UpdateUrl);
                        cmd.Parameters.AddWithValue("@ServerID", 0);
                        cmd.ExecuteNonQuery();
                    }
                    // The URL list is rebuilt in the same way as on load: the default first, then
                    // the saved URL if it differs.
                    this.cmbUpdateURL.Items.Clear();
                    this.cmbUpdateURL.Items.Add(DefaultUpdateUrl);
                    this.cmbUpdateURL.SelectedItem = DefaultUpdateUrl;

                    if (!string.Equals(this.MainForm.UpdateUrl, DefaultUpdateUrl))
                    {
                        cmbUpdateURL.Items.Add(this.MainForm.UpdateUrl);
                        cmbUpdateURL.SelectedItem = this.MainForm.UpdateUrl;
                    }

                    using (var cmd = new SqlCommand("sp_SetConfigSetting", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@ConfigName", @"Service Automatic Update Enabled");
                        cmd.Parameters.AddWithValue("@ConfigValue2", this.chkAutomaticUpdate.Checked ? "1" : "0");
                        cmd.Parameters.AddWithValue("@ServerID", 0);
                        cmd.ExecuteNonQuery();

                        this.MainForm.AutomaticUpdateEnabled = chkAutomaticUpdate.Checked;
                    }

                    using (var cmd = new SqlCommand("sp_SetConfigSetting", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@ConfigName", @"Service Automatic Update Check Time [enum]");
                        cmd.Parameters.AddWithValue("@ConfigValue2", this.cmbAutomaticUpdateTime.SelectedValue);
                        cmd.Parameters.AddWithValue("@ServerID", 0);

                        cmd.ExecuteNonQuery();

                        // The cast holds because every Value in the hour data source is an int.
                        this.MainForm.AutomaticUpdateTime = (int)cmbAutomaticUpdateTime.SelectedValue;
                    }

                    // Saving ends by rechecking with the new settings, provided an updater exists.
                    if (this.MainForm.Updater != null)
                    {
                        ShowCheckForUpdatePanel();
                        this.MainForm.Updater.CheckForUpdatesAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MainForm.ExceptionHandler(null, ex);
            }
        }

        private void btnCheckForUpdate_Click(object sender, EventArgs e)
        {
            if (this.MainForm.Updater == null)
                return;

            var action = this.btnCheckForUpdate.Tag as string;
            // The comparison ignores case. Any Tag other than "CheckForUpdate" or empty starts a
            // download, whose progress and completion arrive through the updater events.
            if (String.IsNullOrEmpty(action) || String.Equals(action, "CheckForUpdate", StringComparison.OrdinalIgnoreCase))
            {
                ShowCheckForUpdatePanel();
                this.MainForm.Updater.CheckForUpdatesAsync();
            }
            else
            {
                this.ShowDownloadPanel();
                this.MainForm.Updater.Download();
            }
        }

        private void btnOpenLogFile_Click(object sender, EventArgs e)
        {
            this.MainForm.OpenLogFile();
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it queues itself with BeginInvoke and
        /// returns, then runs again on the UI thread. Passing false leaves the button offering
        /// download and install.
        /// </summary>
        private void ShowCheckForUpdatePanel(bool bShowCheckForUpdateButton = true)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(this.ShowCheckForUpdatePanel), new object[] { bShowCheckForUpdateButton });
                return;
            }

            this.txtUpdateAvailability.Visible = true;
            this.pnlDownload.Visible = false;

            if (bShowCheckForUpdateButton)
            {
                this.btnCheckForUpdate.Text = "Check For Update";
                this.btnCheckForUpdate.Tag = "CheckForUpdate";
            }
            else
            {
                this.btnCheckForUpdate.Text = "Download and Install";
                this.btnCheckForUpdate.Tag = "DownloadAndInstall";
            }
        }

        /// <summary>
        /// Marshals to the UI thread in the same way. It resets the progress bar to 0 so a new
        /// download starts from an empty bar.
        /// </summary>
        private void ShowDownloadPanel(bool bShowDownloadButton = true)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(this.ShowDownloadPanel), new object[] { bShowDownloadButton });
                return;
            }

            this.txtUpdateAvailability.Visible = false;
            this.pnlDownload.Visible = true;

            this.prbDownloadStatus.Value = 0;

            if (bShowDownloadButton)
            {
                this.btnCheckForUpdate.Text = "Download and Install";
                this.btnCheckForUpdate.Tag = "DownloadAndInstall";
            }
        }

        private void chkAutomaticUpdate_CheckedChanged(object sender, EventArgs e)
        {
            pnlAutomaticUpdateTime.Enabled = chkAutomaticUpdate.Checked;
        }

        /// <summary>
        /// Disposes the components container only when called from Dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. Panel2 of splitContainer is collapsed, so only pnlContent shows.
        /// pnlDownload starts hidden at the same location as txtUpdateAvailability, and
        /// btnCheckForUpdate starts with no Tag.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(AutomaticUpdatesUserControl));
            this.splitContainer = new SplitContainer();
            this.pnlContent = new Panel();
            this.label6 = new Label();
            this.groupBox2 = new GroupBox();
            this.pnlDownload = new Panel();
            this.pictureBox4 = new PictureBox();
            this.prbDownloadStatus = new ProgressBar();
            this.btnCheckForUpdate = new Button();
            this.btnOpenLogFile = new Button();
            this.txtUpdateAvailability = new TextBox();
            this.label11 = new Label();
            this.groupBox1 = new GroupBox();
            this.cmbUpdateURL = new ComboBox();
            this.pnlAutomaticUpdateTime = new Panel();
            this.cmbAutomaticUpdateTime = new ComboBox();
            this.chkAutomaticUpdate = new CheckBox();
            this.btnSaveUpdateSettings = new Button();
            this.pictureBox2 = new PictureBox();
            this.pnlUpdateSettingsHeader = new Panel();
            this.pictureBox3 = new PictureBox();
            this.label14 = new Label();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.pnlDownload.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.pnlAutomaticUpdateTime.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.pnlUpdateSettingsHeader.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            //
            // splitContainer
            //
            this.splitContainer.Dock = DockStyle.Fill;
            this.splitContainer.IsSplitterFixed = true;
            this.splitContainer.Location = new Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = Orientation.Horizontal;
            this.splitContainer.Panel1.Controls.Add(this.pnlContent);
            this.splitContainer.Panel2Collapsed = true;
            this.splitContainer.Size = new Size(700, 350);
            this.splitContainer.SplitterDistance = 325;
            this.splitContainer.TabIndex = 1;
            //
            // pnlContent
            //
            this.pnlContent.AutoScroll = true;
            this.pnlContent.BackColor = Color.White;
            this.pnlContent.BorderStyle = BorderStyle.FixedSingle;
            this.pnlContent.Controls.Add(this.label6);
            this.pnlContent.Controls.Add(this.groupBox2);
            this.pnlContent.Controls.Add(this.label11);
            this.pnlContent.Controls.Add(this.groupBox1);
            this.pnlContent.Controls.Add(this.pictureBox2);
            this.pnlContent.Controls.Add(this.pnlUpdateSettingsHeader);
            this.pnlContent.Dock = DockStyle.Fill;
            this.pnlContent.Location = new Point(0, 0);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new Size(700, 350);
            this.pnlContent.TabIndex = 0;
            //
            // label6
            //
            this.label6.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label6.Location = new Point(70, 40);
            this.label6.Name = "label6";
            this.label6.Size = new Size(596, 47);
            this.label6.TabIndex = 1;
            this.label6.Text = resources.GetString("label6.Text");
            //
            // groupBox2
            //
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.pnlDownload);
            this.groupBox2.Controls.Add(this.btnCheckForUpdate);
            this.groupBox2.Controls.Add(this.btnOpenLogFile);
            this.groupBox2.Controls.Add(this.txtUpdateAvailability);
            this.groupBox2.Location = new Point(14, 210);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(670, 102);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Check for New Update Availability";
            //
            // pnlDownload
            //
            this.pnlDownload.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlDownload.Controls.Add(this.pictureBox4);
            this.pnlDownload.Controls.Add(this.prbDownloadStatus);
            this.pnlDownload.Location = new Point(151, 19);
            this.pnlDownload.Name = "pnlDownload";
            this.pnlDownload.Size = new Size(501, 25);
            this.pnlDownload.TabIndex = 13;
            this.pnlDownload.Visible = false;
            //
            // pictureBox4
            //
            this.pictureBox4.Image = SharedResourcesAdmin.ProgressWait;
            this.pictureBox4.Location = new Point(4, 4);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new Size(16, 16);
            this.pictureBox4.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox4.TabIndex = 0;
            this.pictureBox4.TabStop = false;
            //
            // prbDownloadStatus
            //
            this.prbDownloadStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.prbDownloadStatus.Location = new Point(25, 1);
            this.prbDownloadStatus.Name = "prbDownloadStatus";
            this.prbDownloadStatus.Size = new Size(473, 23);
            this.prbDownloadStatus.TabIndex = 12;
            //
            // btnCheckForUpdate
            //
            this.btnCheckForUpdate.Location = new Point(15, 19);
            this.btnCheckForUpdate.Name = "btnCheckForUpdate";
            this.btnCheckForUpdate.Size = new Size(120, 23);
            this.btnCheckForUpdate.TabIndex = 0;
            this.btnCheckForUpdate.Text = "Check For Update";
            this.btnCheckForUpdate.UseVisualStyleBackColor = true;
            this.btnCheckForUpdate.Click += new EventHandler(this.btnCheckForUpdate_Click);
            //
            // btnOpenLogFile
            //
            this.btnOpenLogFile.Location = new Point(15, 48);
            this.btnOpenLogFile.Name = "btnOpenLogFile";
            this.btnOpenLogFile.Size = new Size(120, 23);
            this.btnOpenLogFile.TabIndex = 1;
            this.btnOpenLogFile.Text = "Open Log File";
            this.btnOpenLogFile.UseVisualStyleBackColor = true;
            this.btnOpenLogFile.Click += new EventHandler(this.btnOpenLogFile_Click);
            //
            // txtUpdateAvailability
            //
            this.txtUpdateAvailability.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtUpdateAvailability.Location = new Point(151, 19);
            this.txtUpdateAvailability.Multiline = true;
            this.txtUpdateAvailability.Name = "txtUpdateAvailability";
            this.txtUpdateAvailability.ReadOnly = true;
            this.txtUpdateAvailability.Size = new Size(501, 66);
            this.txtUpdateAvailability.TabIndex = 11;
            //
            // label11
            //
            this.label11.AutoSize = true;
            this.label11.Location = new Point(26, 112);
            this.label11.Name = "label11";
            this.label11.Size = new Size(70, 13);
            this.label11.TabIndex = 3;
            this.label11.Text = "Update URL:";
            //
            // groupBox1
            //
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.cmbUpdateURL);
            this.groupBox1.Controls.Add(this.pnlAutomaticUpdateTime);
            this.groupBox1.Controls.Add(this.chkAutomaticUpdate);
            this.groupBox1.Controls.Add(this.btnSaveUpdateSettings);
            this.groupBox1.Location = new Point(14, 90);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(670, 103);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Automatic Update Settings";
            //
            // cmbUpdateURL
            //
            this.cmbUpdateURL.FormattingEnabled = true;
            this.cmbUpdateURL.Location = new Point(88, 19);
            this.cmbUpdateURL.Name = "cmbUpdateURL";
            this.cmbUpdateURL.Size = new Size(564, 21);
            this.cmbUpdateURL.TabIndex = 0;
            //
            // pnlAutomaticUpdateTime
            //
            this.pnlAutomaticUpdateTime.Controls.Add(this.cmbAutomaticUpdateTime);
            this.pnlAutomaticUpdateTime.Location = new Point(310, 35);
            this.pnlAutomaticUpdateTime.Name = "pnlAutomaticUpdateTime";
            this.pnlAutomaticUpdateTime.Size = new Size(117, 39);
            this.pnlAutomaticUpdateTime.TabIndex = 2;
            //
            // cmbAutomaticUpdateTime
            //
            this.cmbAutomaticUpdateTime.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbAutomaticUpdateTime.FormattingEnabled = true;
            this.cmbAutomaticUpdateTime.Location = new Point(3, 8);
            this.cmbAutomaticUpdateTime.Name = "cmbAutomaticUpdateTime";
            this.cmbAutomaticUpdateTime.Size = new Size(67, 21);
            this.cmbAutomaticUpdateTime.TabIndex = 0;
            //
            // chkAutomaticUpdate
            //
            this.chkAutomaticUpdate.AutoSize = true;
            this.chkAutomaticUpdate.Location = new Point(88, 45);
            this.chkAutomaticUpdate.Name = "chkAutomaticUpdate";
            this.chkAutomaticUpdate.Size = new Size(226, 17);
            this.chkAutomaticUpdate.TabIndex = 1;
            this.chkAutomaticUpdate.Text = "Check for Update and Automatic Install at ";
            this.chkAutomaticUpdate.UseVisualStyleBackColor = true;
            this.chkAutomaticUpdate.CheckedChanged += new EventHandler(this.chkAutomaticUpdate_CheckedChanged);
            //
            // btnSaveUpdateSettings
            //
            this.btnSaveUpdateSettings.Location = new Point(88, 68);
            this.btnSaveUpdateSettings.Name = "btnSaveUpdateSettings";
            this.btnSaveUpdateSettings.Size = new Size(100, 23);
            this.btnSaveUpdateSettings.TabIndex = 2;
            this.btnSaveUpdateSettings.Text = "Save";
            this.btnSaveUpdateSettings.UseVisualStyleBackColor = true;
            this.btnSaveUpdateSettings.Click += new EventHandler(this.btnSaveUpdateSettings_Click);
            //
            // pictureBox2
            //
            this.pictureBox2.Image = SharedResourcesAdmin.DownloadArrow32x32;
            this.pictureBox2.Location = new Point(14, 40);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(32, 32);
            this.pictureBox2.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 13;
            this.pictureBox2.TabStop = false;
            //
            // pnlUpdateSettingsHeader
            //
            this.pnlUpdateSettingsHeader.BackColor = Color.LightGray;
            this.pnlUpdateSettingsHeader.Controls.Add(this.pictureBox3);
            this.pnlUpdateSettingsHeader.Controls.Add(this.label14);
            this.pnlUpdateSettingsHeader.Dock = DockStyle.Top;
            this.pnlUpdateSettingsHeader.Location = new Point(0, 0);
            this.pnlUpdateSettingsHeader.Name = "pnlUpdateSettingsHeader";
            this.pnlUpdateSettingsHeader.Size = new Size(698, 25);
            this.pnlUpdateSettingsHeader.TabIndex = 0;
            //
            // pictureBox3
            //
            this.pictureBox3.BackColor = Color.Transparent;
            this.pictureBox3.Image = SharedResourcesAdmin.DownloadArrow16x16;
            this.pictureBox3.Location = new Point(6, 5);
            this.pictureBox3.Margin = new Padding(0);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new Size(16, 16);
            this.pictureBox3.TabIndex = 1;
            this.pictureBox3.TabStop = false;
            //
            // label14
            //
            this.label14.AutoSize = true;
            this.label14.BackColor = Color.Transparent;
            this.label14.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label14.Location = new Point(26, 5);
            this.label14.Name = "label14";
            this.label14.Size = new Size(126, 14);
            this.label14.TabIndex = 0;
            this.label14.Text = "Automatic Updates";
            //
            // AutomaticUpdatesUserControl
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Name = "AutomaticUpdatesUserControl";
            this.Size = new Size(700, 350);
            this.Load += new EventHandler(this.AutomaticUpdatesUserControl_Load);
            this.ParentChanged += new EventHandler(this.AutomaticUpdatesUserControl_ParentChanged);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.pnlDownload.ResumeLayout(false);
            this.pnlDownload.PerformLayout();
            ((ISupportInitialize)(this.pictureBox4)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.pnlAutomaticUpdateTime.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBox2)).EndInit();
            this.pnlUpdateSettingsHeader.ResumeLayout(false);
            this.pnlUpdateSettingsHeader.PerformLayout();
            ((ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
